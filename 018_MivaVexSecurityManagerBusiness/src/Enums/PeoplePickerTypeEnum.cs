using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Enums
{
    /// <summary>
    /// TypeScript-generated; the numeric values are shared with the client and must stay in sync.
    /// </summary>
    [TypeScript]
    public enum PeoplePickerTypeEnum
    {
        /// <summary>
        /// People Picker that resolves principals according to Client Side Object Model search.
        /// </summary>
        CSOMPeoplePicker = 0,

        /// <summary>
        /// People Picker that resolves principals according to Graph API.
        /// </summary>
        GraphPeoplePicker = 1,

        /// <summary>
        /// CompositePeoplePicker (2) is the one picker here without its own comment.
        /// </summary>
        CompositePeoplePicker = 2
    }
}
