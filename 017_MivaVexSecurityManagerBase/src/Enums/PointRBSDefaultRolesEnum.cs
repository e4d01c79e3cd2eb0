/*
 * Default roles numbered 0 to 4, each with a display name in a Description attribute; None (0) is
 * the default.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum PointRBSDefaultRolesEnum
    {
        [Description("None")]           None = 0,
        [Description("MivaVex Point Admins")]  GlobalAdmin = 1,
        [Description("MivaVex Point Global Viewers")]  GlobalViewer = 2,
        [Description("MivaVex Point Collaborators")]   Collaborator = 3,
        [Description("MivaVex Point Exchange Admins")] ExchangeLogAdmin = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("MivaVex Point Admins")] FarmAdmin = GlobalAdmin,
        /// <summary>
        /// Everyone and PointUser equal Collaborator (3) and repeat its Description.
        /// </summary>
        [Description("MivaVex Point Collaborators")] Everyone = Collaborator,
        /// <summary>
        /// SharePointRoot and PointExchangeAdmin equal ExchangeLogAdmin (4).
        /// </summary>
        [Description("MivaVex Point Exchange Admins")] SharePointRoot = ExchangeLogAdmin,
        /// <summary>
        /// PointAdministrators and FarmAdmin equal GlobalAdmin (1), and PointReader equals
        /// GlobalViewer (2).
        /// </summary>
        [Description("MivaVex Point Admins")] PointAdministrators = GlobalAdmin,
        [Description("MivaVex Point Global Viewers")] PointReader = GlobalViewer,
        [Description("MivaVex Point Collaborators")] PointUser = Collaborator,
        [Description("MivaVex Point Exchange Admins")] PointExchangeAdmin = ExchangeLogAdmin
    }
}
