using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    /// <summary>
    /// Values serialize by position, so new kinds go at the end; inserting one shifts every stored
    /// log type after it.
    /// </summary>
    [TypeScript]
    public enum PolicyLogTypeEnum
    {
        Action,
        Vote,
        TaskAssigned,
        TaskReassigned,
        PolicyResolved,
        PolicyDetected,
        PolicyIgnored,
        WantToStayGroupOwner,
    }
}
