using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels {
    /// <summary>
    /// ViewModel class for general information for a List resource
    /// </summary>
    [TypeScript]
    public class ListGeneralInfoViewModel : BaseSharePointObjectGeneralInfoViewModel {
        /// <summary>
        /// Gets or sets the type of template used from the enum <see cref="BaseTemplateTypeEnum" /> TemplateType
        /// </summary>
        public BaseTemplateTypeEnum TemplateType { get; set; }

        /// <summary>
        /// Gets the display name of this template from the enum <see cref="BaseTemplateTypeEnum" />
        /// </summary>
        [ColumnDefinition]
        public string Template {
            // A template with no description falls back to the generic list name, so the column is
            // never empty.
            get {
                return (string.IsNullOrEmpty(this.TemplateType.GetDescription()))
                    ? BaseTemplateTypeEnum.GenericList.GetDescription()
                    : this.TemplateType.GetDescription();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListGeneralInfoViewModel"/> class
        /// </summary>
        public ListGeneralInfoViewModel() : base() {
        }
    }
}
