/*
 * Plain settable record for one configured audit operation, with no logic of its own.
 */
using MivaVex.SecurityManager.Business.Audit.Enum;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    public class ManagementConfigurationOperation
    {
        public string Name { get; set; }
         
        public string DisplayName { get; set; }

        public ManagementConfigurationOperationTypeEnum OperationType { get; set; }

        public int Id { get; set; }

        public bool Collect { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// ReportType is a plain int here, while OperationType uses an enum.
        /// </summary>
        public int ReportType { get; set; }

        public string DetailsPlaceHolder { get; set; }
    }
}
