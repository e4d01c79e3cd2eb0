using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels
{
    /// <summary>
    /// This interface is used in the InactiveContent
    /// </summary>
    [TypeScript]
    public interface IContentActivity
    {
        /// <summary>
        /// ActivityDateTime is kept separately for each service: SharePoint, Exchange and Yammer.
        /// </summary>
        ActivityDateTime SharePointActivity { get; set; }

        ActivityDateTime ExchangeActivity { get; set; }

        ActivityDateTime YammerActivity { get; set; }
    }
}
