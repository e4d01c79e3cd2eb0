/*
 * Settable user fields (numeric Id, Username, DisplayName and Photo string), tagged with the
 * TypeScript attribute.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public interface IUserEntityViewModel
    {
        string Username { get; set; }

        string Photo { get; set; }

        int Id { get; set; }

        string DisplayName { get; set; }
    }
}
