/*
 * A DailySchedule goes through an XmlSerializer round trip via the Schedule base type. It must
 * come back as a DailySchedule with its start time and days intact, which needs the serializer to
 * know the derived type from the base.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using MivaVex.Standard.Scheduling;
using MivaVex.Standard.Time.Enums;
using Xunit;

namespace Security.Tests.Standard
{
    public class ScheduleTests
    {
        [Fact]
        public void XmlRoundTrip_KeepsTheKindAndItsDays()
        {
            // Scheduled report subscriptions are stored as Schedule XML.
            var serializer = new XmlSerializer(typeof(Schedule));
            var writer = new StringWriter();
            serializer.Serialize(writer, new DailySchedule(new DateTime(2024, 1, 1, 8, 0, 0), 1, DaysOfWeekEnum.WorkingDays));

            var read = Assert.IsType<DailySchedule>(serializer.Deserialize(new StringReader(writer.ToString())));

            // The assertion needs WorkingDays and WorkDays to compare equal, so the two names must
            // hold the same value.
            Assert.Equal(DaysOfWeekEnum.WorkDays, read.DaysOfWeek);
            Assert.Equal(new DateTime(2024, 1, 1, 8, 0, 0), read.StartTime);
        }
    }
}
