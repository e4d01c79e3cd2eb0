/*
 * Checks IpRangeFilterHandler on single-event and mixed batches: an event is kept or dropped by
 * whether its address falls in a wildcard range such as "10.0.*.*", under AnyOfSelected or
 * NoneOfSelected. The tests also cover events that carry their address in a different field, an
 * IPv6 address, and a selection object of the wrong type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Alerts.Filters;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;
using MivaVex.SecurityManager.Business.Alerts.Filters.Handlers;
using Xunit;

namespace Security.Tests.Business
{
    public class IpRangeFilterHandlerTests
    {
        /// <summary>
        /// Builds an event whose actor address is the given one.
        /// </summary>
        private static AuditData fromIp(string ip) => new AzureActiveDirectoryAuditData { ActorIpAddress = ip };

        [Theory]
        [InlineData(IpRangeSelectionFilterEnum.AnyOfSelected, "10.0.3.4", true)]
        [InlineData(IpRangeSelectionFilterEnum.AnyOfSelected, "192.168.1.1", false)]
        [InlineData(IpRangeSelectionFilterEnum.NoneOfSelected, "10.0.3.4", false)]
        public void Filter_KeepsAnEventOnlyWhenItsAddressMatchesTheSelection(IpRangeSelectionFilterEnum selection, string ip, bool kept)
        {
            var filterSelection = new IpRangeSelectionDTO { Selection = selection, IpRanges = new List<string> { "10.0.*.*" } };

            // The selection is passed as object, the form the handler receives it in.
            var result = new IpRangeFilterHandler().Filter(new List<AuditData> { fromIp(ip) }, (object)filterSelection).ToList();

            // One event goes in, so a count of 1 means kept and 0 means dropped.
            Assert.Equal(kept, result.Count == 1);
        }

        // A Teams event is filtered by the client address it was logged with.
        [Fact]
        public void Filter_LeavesOutATeamsEventFromAnAddressOutsideTheSelection()
        {
            var filterSelection = new IpRangeSelectionDTO { Selection = IpRangeSelectionFilterEnum.AnyOfSelected, IpRanges = new List<string> { "10.0.*.*" } };
            var teamsEvent = new ChannelAuditData { ClientIp = "192.168.1.1" };

            var result = new IpRangeFilterHandler().Filter(new List<AuditData> { teamsEvent }, (object)filterSelection).ToList();

            Assert.Empty(result);
        }

        // An IPv6 event lies in no IPv4 range instead of failing the whole batch.
        [Fact]
        public void Filter_LeavesOutAnIPv6EventAndKeepsTheInRangeOneUnderAnyOfSelected()
        {
            var filterSelection = new IpRangeSelectionDTO { Selection = IpRangeSelectionFilterEnum.AnyOfSelected, IpRanges = new List<string> { "127.0.*.*" } };
            var inRange = fromIp("127.0.0.1");

            // The IPv6 loopback comes first, so a throw on it would also lose the later in-range
            // event.
            var result = new IpRangeFilterHandler().Filter(new List<AuditData> { fromIp("::1"), inRange }, (object)filterSelection).ToList();

            // The one survivor must be the very same in-range instance.
            Assert.Same(inRange, Assert.Single(result));
        }

        [Fact]
        public void Filter_ThrowsForASelectionOfAnotherType()
        {
            // A plain string in place of an IpRangeSelectionDTO must be rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new IpRangeFilterHandler().Filter(new List<AuditData> { fromIp("10.0.3.4") }, (object)"10.0.*.*"));
        }
    }
}
