/*
 * Turns timestamps and flags into status enums. GetActivityStatus buckets the time since the last
 * activity against the current UTC time, and GetActivityTypeEnumValue picks Active, Inactive or
 * Deleted from an active flag and a keep-until date; the two methods share no state.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class ActivityUtils
    {
        /// <summary>
        /// Gets activity status for the object.
        /// </summary>
        /// <param name="lastActivityDate">The last time the object had contact with the SharePoint site</param>
        /// <param name="createdOn">The time the object was created</param>
        public static ActivityStatusEnum GetActivityStatus(DateTime? lastActivityDate, DateTime? createdOn = null)
        {
            DateTime current = DateTime.UtcNow;

            // With a null lastActivityDate these lifted comparisons are false, so neither flag is
            // set and only the null branch decides.
            bool beforeLastYear = current.AddYears(-1) > lastActivityDate;
            // Checked after the one-year flag, since an activity 400 days ago sets both flags
            // while 100 days ago sets only this one.
            bool beforeLastThreeMonths = current.AddMonths(-3) > lastActivityDate;

            if (lastActivityDate == null)
            {
                // A null createdOn also makes this false, which returns Never; a creation within
                // the last seven days falls through to ActiveWithinLastThreeMonth.
                bool createdInLastWeek = createdOn >= current.AddDays(-7);
                if (createdOn == null || !createdInLastWeek)
                    return ActivityStatusEnum.Never;
            }
            else if (beforeLastYear)
            {
                return ActivityStatusEnum.InactiveMoreThanAYear;
            }
            else if (beforeLastThreeMonths)
            {
                return ActivityStatusEnum.InactiveMoreThanThreeMonths;
            }

            return ActivityStatusEnum.ActiveWithinLastThreeMonth;
        }


        public static ActivityTypeEnum GetActivityTypeEnumValue(bool isO365Active, DateTime? keepUntilDate)
        {
            if (isO365Active)
                return ActivityTypeEnum.Active;

            if (!isO365Active && keepUntilDate != null && DateTimeUtils.IsBeforeDate(DateTime.Today, keepUntilDate.Value))
                return ActivityTypeEnum.Inactive;

            return ActivityTypeEnum.Deleted;
        }
    }
}
