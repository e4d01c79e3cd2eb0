/*
 * Tests TenantOptionsService over an in-memory repository and a settable clock. Unset options read
 * as type defaults, and objects are stored as JSON with null members left out. Reads are cached
 * until the clock passes the cache period, after which the store is read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Implementations.MivaVex.SecurityManager.Business.Data;
using Xunit;

namespace Security.Tests.Business
{
    public class TenantOptionsServiceTests
    {
        /// <summary>
        /// Keeps one row per option and tenant pair; a lookup by pair returns null when no row
        /// exists.
        /// </summary>
        private class Repository : ITenantOptionsRepository
        {
            public readonly List<TenantOptionDTO> Values = new List<TenantOptionDTO>();

            public Task<string> GetTenantOptionValue(int tenantOptionID, int tenantID) =>
                Task.FromResult(Values.FirstOrDefault(v => v.TenantOptionID == tenantOptionID && v.TenantID == tenantID)?.OptionValue);

            public Task<IEnumerable<TenantOptionDTO>> GetAllTenantOptionValues() => Task.FromResult<IEnumerable<TenantOptionDTO>>(Values.ToList());

            public Task UpdateTenantOptionValue(int tenantOptionID, int tenantID, string optionValue)
            {
                // Removing before adding keeps a single row per pair, so Values.Single() below
                // holds after one update.
                Values.RemoveAll(v => v.TenantOptionID == tenantOptionID && v.TenantID == tenantID);
                Values.Add(new TenantOptionDTO { TenantOptionID = tenantOptionID, TenantID = tenantID, OptionValue = optionValue });
                return Task.CompletedTask;
            }
        }

        private class Clock : IDateTimeProvider
        {
            /// <summary>
            /// UtcNow and Today both derive from Now, so moving Now advances every clock reading
            /// the service may use.
            /// </summary>
            public DateTime Now { get; set; } = new DateTime(2026, 1, 1, 12, 0, 0);
            public DateTime UtcNow => Now;
            public DateTime Today => Now.Date;
        }

        private class Smtp
        {
            public string Host { get; set; }
            /// <summary>
            /// Port is left null in the tests, which shows that null members are dropped from the
            /// stored JSON.
            /// </summary>
            public int? Port { get; set; }
        }

        [Fact]
        public async Task UnsetOptionsReadAsTheirDefaults()
        {
            var service = new TenantOptionsService(new Repository(), new Clock());

            // An option with no stored value reads as DateTimeUtils.NeverValue for dates and as
            // null for objects.
            Assert.Equal(DateTimeUtils.NeverValue, await service.GetOption_DateTime(TenantOptionIDEnum.LastSyncNotWorkingEmailSentTime, 1));
            Assert.Null(await service.GetOption<Smtp>(TenantOptionIDEnum.EmailSettings, 1));
        }

        [Fact]
        public async Task UpdatedObjectIsStoredAsJsonWithoutNullsAndReadBack()
        {
            var repository = new Repository();
            var service = new TenantOptionsService(repository, new Clock());

            await service.UpdateOption(TenantOptionIDEnum.EmailSettings, 3, (object)new Smtp { Host = "mail.example" });

            // Only Host appears, because the null Port is omitted from the JSON.
            Assert.Equal("{\"Host\":\"mail.example\"}", repository.Values.Single().OptionValue);
            Assert.Equal("mail.example", (await service.GetOption<Smtp>(TenantOptionIDEnum.EmailSettings, 3)).Host);
            // Tenant 4 has no value, so options are kept apart per tenant.
            Assert.Null(await service.GetOption<Smtp>(TenantOptionIDEnum.EmailSettings, 4));
        }

        [Fact]
        public async Task StoreIsReadAgainOnlyAfterTheCachePeriod()
        {
            var repository = new Repository();
            var clock = new Clock();
            var service = new TenantOptionsService(repository, clock);
            // Writing straight to the repository bypasses the service, so the first read below
            // must load the value from the store.
            await repository.UpdateTenantOptionValue((int)TenantOptionIDEnum.EmailSettings, 1, "{\"Host\":\"a\"}");
            Assert.Equal("a", (await service.GetOption<Smtp>(TenantOptionIDEnum.EmailSettings, 1)).Host);

            await repository.UpdateTenantOptionValue((int)TenantOptionIDEnum.EmailSettings, 1, "{\"Host\":\"b\"}");
            clock.Now = clock.Now.AddSeconds(300);
            // 300 seconds after the first read the cached a is still served, though the store now
            // holds b.
            Assert.Equal("a", (await service.GetOption<Smtp>(TenantOptionIDEnum.EmailSettings, 1)).Host);

            clock.Now = clock.Now.AddSeconds(1);
            // One second more passes the cache period, so the store is read again and b appears.
            Assert.Equal("b", (await service.GetOption<Smtp>(TenantOptionIDEnum.EmailSettings, 1)).Host);
        }
    }
}
