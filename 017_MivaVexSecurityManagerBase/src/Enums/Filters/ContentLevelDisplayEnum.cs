/*
 * Names four content levels, 0 to 3, each with a lower-case plural label.
 */
namespace MivaVex.SecurityManager.Base.Enums.Filters
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum ContentLevelDisplayEnum
    {
        /// <summary>
        /// Site is 0, so an unset level is Site and reads as "subsites".
        /// </summary>
        [Description("subsites")]
        Site = 0,

        [Description("document libraries & lists")]
        List = 1,

        [Description("folders")]
        Folder = 2,

        [Description("files & folders")]
        ListItem = 3,

        // Names other parts use for the members above: each stands for the same value.
        [Description("files & folders")] AllObjects = ListItem,
        /// <summary>
        /// The extra names map onto Site, Folder and ListItem, and each repeats its target's label,
        /// so the text is the same whichever name ToString picks.
        /// </summary>
        [Description("files & folders")] ItemFolderFile = ListItem,
        [Description("files & folders")] FileLevel = ListItem,
        [Description("files & folders")] Files = ListItem,
        [Description("files & folders")] Item = ListItem,
        [Description("folders")] FoldersOnly = Folder,
        [Description("folders")] WithoutFiles = Folder,
        [Description("subsites")] Sites = Site,
        [Description("subsites")] CurrentSelection = Site
    }
}
