/*
 * Text with non-ASCII letters is encrypted by SymmetricAlgorithms.EncryptAES and decrypted by both
 * SymmetricAlgorithms.DecryptAES and CryptographyUtils.DecryptAES. Both decrypt calls get the same
 * pass phrase, salt, hash name, iteration count, IV and key size, so the two helpers must derive
 * the same key and text encoding.
 */
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.Standard.Security;
using Xunit;

namespace Security.Tests.Standard
{
    public class SymmetricAlgorithmsTests
    {
        [Fact]
        public void EncryptedText_DecryptsBack_AlsoWithTheProductsOtherAesHelper()
        {
            const string pass = "pass phrase", salt = "salt value", iv = "0123456789abcdef";

            string cipher = SymmetricAlgorithms.EncryptAES("key-1234 čć", pass, salt, "SHA1", 1, iv, 256);

            Assert.NotEqual("key-1234 čć", cipher);
            Assert.Equal("key-1234 čć", SymmetricAlgorithms.DecryptAES(cipher, pass, salt, "SHA1", 1, iv, 256));
            Assert.Equal("key-1234 čć", CryptographyUtils.DecryptAES(cipher, pass, salt, "SHA1", 1, iv, 256));
        }
    }
}
