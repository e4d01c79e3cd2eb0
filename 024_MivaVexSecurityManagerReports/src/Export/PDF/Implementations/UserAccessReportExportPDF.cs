/*
 * Builds PDF table cells for the user access report. The Details column holds a list of access
 * sources, which becomes a details cell of text-and-icon entries; other columns go to the
 * ExportPDF base. getContentAndIcon turns each entry into one display item: an empty item for a
 * direct grant, the name with a sharing-link icon for a sharing link, and otherwise the name with
 * an icon picked by principal type.
 */
namespace MivaVex.SecurityManager.Reports.Export.PDF.Implementations
{
    using System.Collections.Generic;
    using System.Linq;
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
    using MivaVex.SecurityManager.Reports.Export.PDF.HtmlHelpers;
    using MivaVex.SecurityManager.Reports.Export.Utils;

    public class UserAccessReportExportPDF : ExportPDF
    {
        public UserAccessReportExportPDF(ExportDataSet exportData, int maxRowCount) : base(exportData, maxRowCount)
        {
        }

        protected override void addCell(HtmlRow row, SecurityManager.Base.Reports.ColumnDefinition column, SecurityManager.Base.BaseModels.BaseGridModels.GridRowData rowData)
        {
            // DataField is compared ignoring case, so "details" also takes this path. The value is
            // then looked up by DisplayValue.
            if (string.Compare(column.DataField, "Details", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                var val = this.getValue(column.DisplayValue, rowData);
                if (val != null)
                {
                    var complex = val as List<DetailsComplex>;
                    row.AddDetailsCell(complex.Select(this.getContentAndIcon).ToList());
                }
                else
                {
                    // A null value still adds an empty details cell, so the row keeps one cell for
                    // this column.
                    row.AddDetailsCell(new List<HtmlRowContentWithIcon>());
                }
            }
            else
            {
                base.addCell(row, column, rowData);
            }
        }

        private HtmlRowContentWithIcon getContentAndIcon(DetailsComplex details)
        {
            // The checks run in order, so a direct grant wins over a sharing link. A false or
            // missing flag moves on to the next check.
            if (details.IsDirectlyGiven.HasValue)
            {
                if (details.IsDirectlyGiven.Value)
                    return new HtmlRowContentWithIcon();
            }

            if (details.IsSharingLink.HasValue)
            {
                if (details.IsSharingLink.Value)
                    return new HtmlRowContentWithIcon()
                    {
                        Content = details.Name,
                        Icon = HtmlIconsEnum.SharingLinks,
                    };

            }

            // These defaults, the generic icon and no class name, stay for any principal type not
            // listed in the switch. Only security groups get a class name.
            var icon = HtmlIconsEnum.Icon;
            var className = "";
            switch (details.PrincipalType)
            {
                case PrincipalTypeEnum.Team:
                    icon = HtmlIconsEnum.TeamGroup;
                    break;

                case PrincipalTypeEnum.Group:
                    icon = HtmlIconsEnum.O365Group;
                    break;

                case PrincipalTypeEnum.SecurityGroup:
                    icon = HtmlIconsEnum.SecurityGroup;
                    className = "security-group";
                    break;

                case PrincipalTypeEnum.SharePointGroup:
                    icon = HtmlIconsEnum.SharePointGroup;
                    break;
                case PrincipalTypeEnum.AdminRole:
                    icon = HtmlIconsEnum.AdminRole;
                    break;
            }

            return new HtmlRowContentWithIcon()
            {
                Content = details.Name,
                Icon = icon,
                IconClassName = className,
            };
        }
    }
}
