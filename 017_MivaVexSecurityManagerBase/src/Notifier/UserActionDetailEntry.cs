/*
 * Pairs an action log id with its details text for generated TypeScript.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier
{
    [TypeScript]
    public class UserActionDetailEntry
    {
        public int ActionLogId { get; set; }
        public string Details { get; set; }
    }
}
