/*
 * Implements IDateTimeProvider by passing through the system clock's local time, UTC time and
 * local date.
 */
using System;
namespace MivaVex.SecurityManager.Base
{
    public class DefaultDateTimeProvider : IDateTimeProvider
    {
        public DateTime Now => DateTime.Now;

        public DateTime UtcNow  => DateTime.UtcNow;
        public DateTime Today => DateTime.Today;
    }
}
