/*
 * Sends a Graph Message from a given address, optionally keeping a copy in Sent Items.
 */
using Microsoft.Graph;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    public interface IEmailGraphLoader
    {
        Task SendMailAsync(Message message, string sendFromMail, bool saveToSentItemsFolder);
    }
}
