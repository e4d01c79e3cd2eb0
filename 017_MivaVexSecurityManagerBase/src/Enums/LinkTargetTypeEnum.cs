using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// The Description holds the HTML target attribute value to emit, not display text.
    /// </summary>
    public enum LinkTargetTypeEnum
    {
        [Description("_blank")] NewTab = 0,
        [Description("_self")] CurrentTab = 1
    }
}
