/*
 * Round-trips a value through ProtectData at machine scope via a temporary deviceId.txt. It also
 * checks that text Protect never produced unprotects to an empty string instead of failing.
 */
using System;
using System.IO;
using MivaVex.SecurityManager.Business.Security;
using Xunit;

namespace Security.Tests.MigrationTool
{
    /// <summary>
    /// The migration tool's operation 1 reads deviceId.txt, a file ProtectData protected at machine
    /// scope, and unprotects its text.
    /// </summary>
    public class ProtectDataTests : IDisposable
    {
        /// <summary>
        /// The GUID prefix keeps each run's file distinct, and Dispose deletes it.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-deviceId.txt");

        public void Dispose() => File.Delete(_file);

        [Fact]
        public void Unprotect_ReadsBackTheFileItProtected()
        {
            var protectData = new ProtectData(DataProtectionScopeEnum.LocalMachine);
            File.WriteAllText(_file, protectData.Protect("device-0042"));

            // The file holds protected text, never the plain value.
            Assert.NotEqual("device-0042", File.ReadAllText(_file));
            Assert.Equal("device-0042", protectData.Unprotect(File.ReadAllText(_file)));
        }

        [Fact]
        public void Unprotect_GivesEmptyTextForDataItDidNotProtect()
        {
            // Valid Base64 that Protect did not produce.
            File.WriteAllText(_file, Convert.ToBase64String(new byte[64]));

            Assert.Equal(string.Empty, new ProtectData(DataProtectionScopeEnum.LocalMachine).Unprotect(File.ReadAllText(_file)));
        }
    }
}
