/*
 * Per-user public and private message counts, with the total derived from both.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsUserMessageCountsViewModel : BaseUserViewModel
    {
        [ColumnDefinition(HeaderText = "Public Messages")]
        public int PublicMessages { get; set; }
        [ColumnDefinition(HeaderText = "Private Messages")]
        public int PrivateMessages { get; set; }
        [ColumnDefinition(HeaderText = "Total Messages")]
        public int MessagesTotal => PublicMessages + PrivateMessages;
    }
}
