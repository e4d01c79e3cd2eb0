/*
 * Exposes report settings to API clients, copying only ControlType from a ReportBaseSettings.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TransferObjects;
using MivaVex.SecurityManager.Base.Reports;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using RichTextEditorFormatEnum = MivaVex.SecurityManager.Base.Enums.RichTextEditorFormatEnum;

namespace MivaVex.SecurityManager.Application.DTOs.Report
{
    // APIexport
    // TSexport:default
    public class ReportBaseSettingsDTO
    {
        // TSemit
        public ReportControlTypeEnum ControlType { get; set; }

        /// <summary>
        /// There is no parameterless constructor, and a null argument throws as soon as ControlType
        /// is read.
        /// </summary>
        public ReportBaseSettingsDTO(ReportBaseSettings reportBaseSettings)
        {
            ControlType = reportBaseSettings.ControlType;
        }
    }
}
