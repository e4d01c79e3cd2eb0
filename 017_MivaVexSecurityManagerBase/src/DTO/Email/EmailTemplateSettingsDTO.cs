/*
 * Optional email template overrides: a sender address and a custom subject, either of which may be
 * null.
 */
using System.ComponentModel.DataAnnotations;

namespace MivaVex.SecurityManager.Base.DTO.Email
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class EmailTemplateSettingsDTO
    {
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public string SendFrom { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public string CustomSubject { get; set; }
    }
}
