/*
 * User entry for a team's most-active list, holding the user entity's identity fields together
 * with message and active-user counts.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsActivityTopActiveUserViewModel : IUserEntityViewModel
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public string Photo { get; set; }
        public int TotalMessages { get; set; }
        public int ActiveUsers { get; set; }
    }
}
