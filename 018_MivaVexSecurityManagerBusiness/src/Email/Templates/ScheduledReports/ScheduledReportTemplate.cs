/*
 * Renders the scheduled report email by filling the template's placeholders from a subscription, a
 * logo URL and a list of exported report sets. Reports are split by export status into usable ones
 * and expired or failed ones, and each list is rendered as HTML table rows with a format icon.
 * Hide flags are set so that empty sections, a missing logo or a missing custom message drop out
 * when the base class processes HIDEIF blocks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;

namespace MivaVex.SecurityManager.Business.Email.Templates.ScheduledReports
{
  public class ScheduledReportTemplate : BaseEmailTemplate
  {
    public ScheduledReportTemplateData Data { get; }

    public ScheduledReportTemplate(ScheduledReportTemplateData data)
    {
      this.Data = data;
    }

    public override string TemplateName
    {
      get { return "ScheduledReportsTemplate.html"; }
    }

        /// <summary>
        /// Both icon URLs are built per instance from the application's major version.
        /// </summary>
        readonly string pdfImageURL = $"https://downloads.example/point/email/v{AppProperties.ApplicationVersion.Major}/reportPDF.png";
        readonly string xlsxImageURL = $"https://downloads.example/point/email/v{AppProperties.ApplicationVersion.Major}/reportXLSX.png";
    protected override string templateToString(IEmailTemplateProvider templateProvider)
    {
      StringBuilder test = GetTemplateTextFromFile(templateProvider);

      // The logo URL is inserted as given, while the subscription name and custom message are
      // HTML-encoded.
      test.Replace("{logoUrl}", this.Data.LogoUrl);
      test.Replace("{emailTitle}", HttpUtility.HtmlEncode(this.Data.Subscription.Name));
      test.Replace("{customMessage}", HttpUtility.HtmlEncode(this.Data.Subscription.EmailCustomMessage));

      // Reports that are neither Expired nor Failed go to the main list, and the next query takes
      // exactly the complementary set, so every report lands in one list. For example, three
      // reports with one Failed give two rows here and one in the empty list.
      var reports = this.Data.ReportSetData.Where(x => x.ExportStatus != Base.Enums.Reports.ReportStateEnum.Expired && x.ExportStatus != Base.Enums.Reports.ReportStateEnum.Failed)
          .ToList();
      test.Replace("{reportSetList}", this.generateReportHtml(reports));

      var emptyReports = this.Data.ReportSetData.Where(x => x.ExportStatus == Base.Enums.Reports.ReportStateEnum.Expired || x.ExportStatus == Base.Enums.Reports.ReportStateEnum.Failed)
          .ToList();
      test.Replace("{emptyReportSetList}", this.generateReportHtml(emptyReports));

      // Each flag becomes True or False; with no expired or failed reports, for instance,
      // hideEmptyReports is True and that section is removed.
      test.Replace(@"{hideLogo}", string.IsNullOrEmpty(this.Data.LogoUrl).ToString());
      test.Replace(@"{hideCustomMessage}", string.IsNullOrEmpty(this.Data.Subscription.EmailCustomMessage).ToString());
      test.Replace(@"{hideReports}", (reports.Count() <= 0).ToString());
      test.Replace(@"{hideEmptyReports}", (emptyReports.Count() <= 0).ToString());

      return test.ToString();
    }

    private string generateReportHtml(List<ExportedReportSetDTO> reportDataSet)
    {
          var ret = new StringBuilder();
          foreach (var rowData in reportDataSet)
          {
              ret.AppendLine(this.generateReportRow(rowData));
          }

          return ret.ToString();
    }

    private string generateReportRow(ExportedReportSetDTO rowData)
    {
          // PDF exports get the PDF icon, and every other format falls back to the spreadsheet
          // icon.
          var imgUrl = (rowData.ExportFormat == Base.Enums.Reports.ExportFormatTypeEnum.Pdf) ? this.pdfImageURL :
                                  this.xlsxImageURL;
          var ret = new StringBuilder();
          ret.AppendLine("<tr style=\"vertical-align: middle; \" >");
          ret.AppendLine("<td style=\"width: 25px; padding-top: 3px;\" >");
          ret.AppendLine("<img src=\"" + imgUrl + "\" width=\"14\" height=\"14\" style=\"vertical-align: middle;\"  />");
          ret.AppendLine("</td>");
          ret.AppendLine("<td style=\"font-weight: 300; padding-top: 3px; vertical-align: middle;\" >");
          // A null report name renders as an empty cell instead of throwing.
          ret.AppendLine(HttpUtility.HtmlEncode(rowData.ReportName ?? ""));
          ret.AppendLine("</td>");
          ret.AppendLine("</tr>");
          return ret.ToString();
    }
  }

  public class ScheduledReportTemplateData
  {
    public SubscriptionInfo Subscription { get; set; }

    public List<ExportedReportSetDTO> ReportSetData { get; set; }

    public string LogoUrl { get; set; }
  }

}
