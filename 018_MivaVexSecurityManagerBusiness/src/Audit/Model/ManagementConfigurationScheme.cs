/*
 * Plain record for one configuration scheme; Parameters, Operations and ParentIds hold integer ids
 * and stay null unless assigned.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    public class ManagementConfigurationScheme
    {
        public string Name { get; set; }

        public int Id { get; set; }

        public int ReportType { get; set; }

        public List<int> Parameters { get; set; }

        public List<int> Operations { get; set; }

        public List<int> ParentIds { get; set; }
    }
}
