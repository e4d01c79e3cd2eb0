/*
 * Checks two mappings from the application's AutoMapper configuration. Policy options are rebuilt
 * from the JSON stored on a policy. A violation with nothing stored maps to null options and a
 * null completer name.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.DataLayer;
using Xunit;

namespace Security.Tests.Business
{
    public class AutoMapperConfigTests
    {
        /// <summary>
        /// Built once and shared by both tests, since ConfigureMapper takes no per-test input.
        /// </summary>
        private static readonly IMapper Mapper = AutoMapperConfig.ConfigureMapper();

        [Fact]
        public void PolicyOptionsAreReadFromTheStoredJson()
        {
            // The options go in through ConvertOptionsToJson, so the test covers the round trip
            // from options to stored JSON and back.
            var policy = new Policy { Id = 4, Name = "Owners", OptionsJson = PolicyOptions.ConvertOptionsToJson(new PolicyOptions { PolicyName = "Owners", DaysToResolvePolicy = 9 }) };

            PolicyInfo info = Mapper.Map<PolicyInfo>(policy);

            Assert.Equal("Owners", info.Options.PolicyName);
            Assert.Equal(9, info.Options.DaysToResolvePolicy);
        }

        [Fact]
        public void ViolationWithoutStoredOptionsMapsToNoOptions()
        {
            PolicyViolationInfo info = Mapper.Map<PolicyViolationInfo>(new PolicyViolation { Id = 2 });

            Assert.Null(info.PolicyOptions);
            Assert.Null(info.CompletedByDisplayName);
        }
    }
}
