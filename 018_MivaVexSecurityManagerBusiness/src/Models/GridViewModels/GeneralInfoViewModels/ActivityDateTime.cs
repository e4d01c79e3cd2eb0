using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Business.Enums;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels {
    /// <summary>
    /// Wraps a last-activity date and works out whether it still counts as active. The implicit
    /// conversions let it be used where a nullable DateTime is expected.
    /// </summary>
    [TypeScript]
    public class ActivityDateTime {
        /// <summary>
        /// Gets or sets a value indicating whether is there a workload (Teams, Yammer, Exchange) or not.
        /// Returns true for all resources other than Users
        /// </summary>
        public bool? HasWorkload { get; set; }

        /// <summary>
        /// Gets the date of last activity on this item
        /// </summary>
        [TypeScriptIsNullable]
        public DateTime? LastActivity { get; set; }

        /// <summary>
        /// Gets a value indicating whether returns true if this activity is not older than InactiveContentDays from site settings.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? IsActive { get => isActive(LastActivity); }

        /// <summary>
        /// Gets the number of days passed since last activity
        /// </summary>
        [TypeScriptIsNullable]
        public int? Days { get => DateTimeUtils.GetDaysSinceDate(LastActivity); }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityDateTime"/> class.
        /// </summary>
        /// <param name="date">Date of last activity</param>
        /// <param name="hasWorkload">
        /// Indicator for resources with workload is this user active on Teams, Yammer, Exchange etc.
        /// Should be set to false for UnifiedGroupSites.
        /// Can be null for resources outside Users
        /// </param>
        public ActivityDateTime(DateTime? date, bool? hasWorkload) {
            this.LastActivity = date;
            this.HasWorkload = hasWorkload;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityDateTime"/> class.
        /// This constructor is used for resources outside users so hasWorkload is
        /// set to true.
        /// </summary>
        /// <param name="date">Date of last activity</param>
        public ActivityDateTime(DateTime? date) {
            this.LastActivity = date;
            this.HasWorkload = true;
        }

        /// <summary>
        /// Returns null for a missing date, so callers can tell "never active" apart from
        /// "inactive".
        /// </summary>
        private bool? isActive(DateTime? date) {
            if (!date.HasValue) {
                return null;
            }

            // The threshold is read from the options store on every call, so each read of IsActive
            // hits that lookup.
            var inactiveContentDays = OptionsRepositoryObsolete.GetOption_Integer(OptionIDEnum.InactiveContentDays);
            // The comparison is strict: with a threshold of 30 days, a date exactly 30 days before
            // today counts as inactive, and one 29 days before counts as active.
            return (DateTime.Today - date.Value).TotalDays < inactiveContentDays;
        }

        /// <summary>
        /// A null wrapper converts to a null date instead of throwing.
        /// </summary>
        public static implicit operator DateTime?(ActivityDateTime date) {
            return date?.LastActivity;
        }

        /// <summary>
        /// Converting from a date goes through the single-argument constructor, so HasWorkload is
        /// always true on the result.
        /// </summary>
        public static implicit operator ActivityDateTime(DateTime? date) {
            return new ActivityDateTime(date);
        }
    }
}
