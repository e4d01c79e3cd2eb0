/*
 * Turns an AlertTeamSettingsFilterEnum flags value into the set of descriptions of the individual
 * flags it has set.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    public static class AlertTeamSettingsFilterEnumExtensions
    {
        public static HashSet<string> GetSelectedFlagDescriptions(this AlertTeamSettingsFilterEnum filterValues)
        {
            // The set ignores case, so descriptions that repeat or differ only by case are stored
            // once.
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Walks every declared enum value; HasFlag is true only when all bits of that value
            // are also set in filterValues.
            foreach (AlertTeamSettingsFilterEnum teamSetting in Enum.GetValues(typeof(AlertTeamSettingsFilterEnum)))
            {
                if (!filterValues.HasFlag(teamSetting))
                {
                    continue;
                }

                //skip setting 'None'
                if ((int)teamSetting == 0)
                {
                    continue;
                }

                //skip setting 'All' since its not a flag.
                if (teamSetting == AlertTeamSettingsFilterEnum.All)
                {
                    continue;
                }
                
                result.Add(teamSetting.GetDescription());
            }

            return result;
        }
    }
}
