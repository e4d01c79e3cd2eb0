/*
 * Exposes the current local time, UTC time and today's date as properties.
 */
using System;

namespace MivaVex.SecurityManager.Base
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }
        DateTime UtcNow { get; }
        DateTime Today { get; }
    }
}
