/*
 * Two alert states; Active is 0, so an unset status reads as Active.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    [TypeScript]
    public enum AlertStatusEnum
    {
        Active = 0,
        Resolved = 1
    }
}
