/*
 * One row of a review summary, giving a name and a count. It also carries the site type and
 * principal fields required by the two icon formatter interfaces it implements, which are used to
 * pick the row's icon.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsReviewSummaryRowData: ISiteIconFormatter,
                                                   IUserIconFormatter
    {
        //SiteIcon
        public SiteTypeEnum SiteType { get; set; }

        //UserIcon
        public PrincipalTypeEnum PrincipalType { get; set; }
        /// <summary>
        /// IsExternalUser is always set, while the sign-in, deletion and artificial group fields
        /// below are nullable.
        /// </summary>
        public bool IsExternalUser { get; set; }
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }
        [TypeScriptIsNullable] public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }
    }
}
