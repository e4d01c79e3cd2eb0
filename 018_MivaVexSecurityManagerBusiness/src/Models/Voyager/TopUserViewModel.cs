/*
 * A user with a hit count, carrying the id, display name, username and photo of the user entity
 * contract.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TopUserViewModel : IUserEntityViewModel
    {
        public string Username { get; set; }
        public int Hits { get; set; }
        public string Photo { get; set; }
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }
}
