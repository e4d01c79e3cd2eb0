using System;
using System.Collections.Generic;

namespace MivaVex.SPDocKit.Business.DescriptionFiles
{
    /// <summary>
    /// A snapshot of a farm: which farm, when, and what was loaded.
    /// </summary>
    public class FarmDescription
    {
        public Guid FarmId { get; set; }

        public DateTime CreatedOn { get; set; }

        public bool IsManual { get; set; }

        public bool FarmSettings { get; set; }

        public List<string> SiteUrls { get; set; } = new List<string>();
    }
}
