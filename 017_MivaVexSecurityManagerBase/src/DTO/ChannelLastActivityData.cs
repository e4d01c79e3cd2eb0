/*
 * Last-activity record for one channel, linking its integer and string ids to the owning group's
 * Guid; ChannelLastActivity is nullable, so it can hold no time.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class ChannelLastActivityData
    {
        public int ChannelId { get; set; }

        public string ChannelSpId { get; set; }

        public string LastActiveMessageSpId { get; set; }

        public DateTime? ChannelLastActivity { get; set; }

        public Guid GroupSpId { get; set; }
    }
}
