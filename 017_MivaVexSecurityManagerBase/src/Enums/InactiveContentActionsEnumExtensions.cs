/*
 * Flag tests on InactiveContentActionsEnum values, each through Enum.HasFlag, so one combined
 * value can answer true for several actions.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    public static class InactiveContentActionsEnumExtensions
    {
        public static bool ShouldKeep(this InactiveContentActionsEnum siteType)
        {
            return siteType.HasFlag(InactiveContentActionsEnum.Keep);
        }

        public static bool ShouldArchive(this InactiveContentActionsEnum siteType)
        {
            return siteType.HasFlag(InactiveContentActionsEnum.Archive);
        }

        public static bool ShouldDelete(this InactiveContentActionsEnum siteType)
        {
            return siteType.HasFlag(InactiveContentActionsEnum.Delete);
        }

        /// <summary>
        /// Generic form of the three helpers above. HasFlag is true only when every bit of action
        /// is set, so passing zero always returns true.
        /// </summary>
        public static bool Has(this InactiveContentActionsEnum siteType, InactiveContentActionsEnum action)
        {
            return siteType.HasFlag(action);
        }
    }
}
