/*
 * Task-status column attribute that must be given two member names, one for a date and one for a
 * user, which it stores next to its format. It has no parameterless form.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class SitePermissionsReviewTaskStatusColumnDefinition : ColumnDefinition
    {
        public string NameOfDateDataMember { get; set; }

        public string NameOfUserDataMember { get; set; }

        public SitePermissionsReviewTaskStatusColumnDefinition(string nameOfDateDataMember, string nameOfUserDataMember) : base()
        {
            FormatType = FormatTypeEnum.SitePermissionsReviewTaskStatus;

            this.NameOfDateDataMember = nameOfDateDataMember;
            this.NameOfUserDataMember = nameOfUserDataMember;
        }
    }
}
