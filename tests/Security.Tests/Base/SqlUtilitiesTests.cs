/*
 * Checks which exceptions SqlUtilities retries and how it recognises system databases.
 */
using System;
using MivaVex.SecurityManager.Base.Utilities;
using Xunit;

namespace Security.Tests.Base
{
    public class SqlUtilitiesTests
    {
        [Fact]
        public void OnlyTimeoutsAndListedSqlErrorsAreRetried()
        {
            // A TimeoutException is retried; an InvalidOperationException is not.
            Assert.True(SqlUtilities.ShouldRetryOnException(new TimeoutException()));
            Assert.False(SqlUtilities.ShouldRetryOnException(new InvalidOperationException()));
        }

        [Theory]
        [InlineData("MASTER", true)]
        [InlineData("tempdb", true)]
        [InlineData("TenantDb", false)]
        public void SystemDatabasesAreRecognisedIgnoringCase(string name, bool expected)
        {
            // The name is compared without regard to case, so "MASTER" matches while "TenantDb"
            // does not.
            Assert.Equal(expected, SqlUtilities.IsSystemDatabase(name));
        }
    }
}
