/*
 * Extends the site icon contract with a SharePoint object type and a list template type, both
 * nullable. It also adds two non-nullable flags, one for root web and one for unique.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface ISpObjectIconFormatter : ISiteIconFormatter
    {
        [TypeScriptIsNullable]
        SharePointObjectTypeEnum? SharePointObjectType { get; set; }

        [TypeScriptIsNullable]
        SharePointListTemplateTypeEnum? ListTemplateType { get; set; }

        bool IsRootWeb { get; set; }

        bool IsUnique { get; set; }
    }
}
