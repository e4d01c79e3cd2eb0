/*
 * Tests the static DatabaseManager: how it sets a per-attempt connection timeout in the configured
 * connection string, and how ExecuteCommand refuses to run without one. The connection string is
 * static state shared by all tests, so each test sets it first.
 */
using System;
using System.Reflection;
using MivaVex.SecurityManager.WorkerUtils.Database;
using Xunit;

namespace Security.Tests.WorkerUtils
{
    public class DatabaseManagerTests
    {
        [Theory]
        [InlineData("Data Source=db;Initial Catalog=SSM", "Data Source=db;Initial Catalog=SSM;Connection Timeout=25")]
        [InlineData("Data Source=db;", "Data Source=db;Connection Timeout=25")]
        [InlineData("Data Source=db;connection timeout = 90;Encrypt=True", "Data Source=db;connection timeout =25;Encrypt=True")]
        [InlineData("Data Source=db;Connection Timeout=90", "Data Source=db;Connection Timeout=25")]
        public void ConnectionTimeoutOfEachAttemptIsAppendedOrReplaced(string configured, string expected)
        {
            DatabaseManager.SetConnectionString(configured);
            // The private helper is looked up by name, so renaming it leaves method null and fails
            // the test.
            var method = typeof(DatabaseManager).GetMethod("getConnectionStringWithCustomTimeout", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.Equal(expected, method.Invoke(null, new object[] { 25 }));
        }

        [Fact]
        public void ExecuteCommandRefusesToRunWithoutConnectionString()
        {
            DatabaseManager.SetConnectionString(null);
            bool ran = false;

            // Besides throwing with this exact message, the callback must never be invoked.
            var ex = Assert.Throws<ArgumentException>(() => DatabaseManager.ExecuteCommand(30, "SELECT 1", _ => ran = true));

            Assert.Equal("Connection string is not set", ex.Message);
            Assert.False(ran);
        }
    }
}
