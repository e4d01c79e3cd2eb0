/*
 * Contract that merges a header string and a content string into one string.
 */
namespace MivaVex.SecurityManager.Reports.Export.PDF.TemplateProvider
{
    public interface ITemplateProvider
    {
        string ApplyTemplate(string header, string content);
    }
}
