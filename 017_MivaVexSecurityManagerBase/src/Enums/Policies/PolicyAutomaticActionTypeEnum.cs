namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// None is 1 here, not 0, so a default value of 0 is not a named action.
    /// </summary>
    [TypeScript]
    public enum PolicyAutomaticActionTypeEnum
    {
        [Description("No Change")]
        None = 1,

        [Description("Reassign Task")]
        ReassignTask = 2,

        [Description("Automatically Remove Owners")]
        RemoveOwners = 3,

        [Description("Automatically Archive")]
        ArchiveResource = 4,

        [Description("Automatically Delete")]
        DeleteResource = 5
    }
}
