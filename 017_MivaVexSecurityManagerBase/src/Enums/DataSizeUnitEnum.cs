using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Starts at 1 for Bytes, so a zero value does not name a unit.
    /// </summary>
    public enum DataSizeUnitEnum
    {
        [Description("Bytes")]      Bytes = 1,
        [Description("KB")]         KB = 2,
        [Description("MB")]         MB = 3,
        [Description("GB")]         GB = 4,
        [Description("TB")]         TB = 5,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Bytes")] Byte = Bytes,
        [Description("KB")] KiloByte = KB,
        [Description("KB")] Kilobyte = KB,
        [Description("MB")] MegaByte = MB,
        [Description("GB")] GigaByte = GB
    }
}
