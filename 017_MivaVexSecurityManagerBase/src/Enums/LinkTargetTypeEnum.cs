using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// The Description holds the HTML target attribute value to emit, not display text.
    /// </summary>
    public enum LinkTargetTypeEnum
    {
        [Description("_blank")] NewTab = 0,
        [Description("_self")] CurrentTab = 1,
        Blade = 2,
        DetailsView = 3,
        Dialog = 4,
        Drilldown = 5,
        None = 6,
        ObjectDetail = 7,
        SelectView = 8,
        SharePointObject = 9,
        User = 10,

        // Names other parts use for the members above: each stands for the same value.
        [Description("_blank")] BlankPage = NewTab,
        [Description("_blank")] NewPage = NewTab,
        [Description("_self")] Internal = CurrentTab,
        Modal = Dialog
    }
}
