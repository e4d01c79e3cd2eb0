namespace MivaVex.SecurityManager.Base.Enums.Filters
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Labels are lowercase words used inside sentences.
    /// </summary>
    [TypeScript]
    public enum ContentLevelDisplayEnum
    {
        [Description("subsites")]
        Site = 0,

        [Description("document libraries & lists")]
        List = 1,

        [Description("folders")]
        Folder = 2,

        [Description("files & folders")]
        ListItem = 3
    }
}
