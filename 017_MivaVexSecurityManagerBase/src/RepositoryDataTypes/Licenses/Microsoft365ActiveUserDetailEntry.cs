/*
 * Extends Microsoft365ActiveUserDetailDTO with principal columns such as display name, sign-in and
 * deletion flags, department, country and manager, so one row carries both the inherited fields
 * and the joined principal data.
 */
using MivaVex.SecurityManager.Base.DTO.Licenses;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses
{
    public class Microsoft365ActiveUserDetailEntry : Microsoft365ActiveUserDetailDTO
    {
        //for principal/AD properties (join)
        public string DisplayName { get; set; }
        public bool IsExternalUser { get; set; }
        public bool? SignInEnabled { get; set; }
        public bool? IsDeleted { get; set; }
        public string Email { get; set; }
        public string Department { get; set; }
        public string Country { get; set; }
        public int? ManagerId { get; set; }
        public string Manager { get; set; }
    }
}
