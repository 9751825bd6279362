using Xunit;

namespace Tests
{
    /// <summary>
    /// Security.Crypto.Decrypt, which LoadPlayDesignerConfig uses on the config's SFTP values,
    /// undoes PlayDesigner.Utilities.Security.Encrypt.
    /// </summary>
    public class ColorDataCryptoTests
    {
        private const string TestSalt = "a salt for tests only";

        [Fact]
        public void Decrypt_UndoesEncrypt_WithTheSameSalt()
        {
            string cipher = PlayDesigner.Utilities.Security.Encrypt("sftp-user", TestSalt);

            Assert.Equal("sftp-user", Security.Crypto.Decrypt(cipher, TestSalt));
        }

        [Fact]
        public void Decrypt_WithAnotherSaltOrNoText_GivesNoPlainText()
        {
            string cipher = PlayDesigner.Utilities.Security.Encrypt("sftp-user", TestSalt);

            Assert.NotEqual("sftp-user", Security.Crypto.Decrypt(cipher, "another salt here"));
            Assert.Equal(string.Empty, Security.Crypto.Decrypt(string.Empty, TestSalt));
        }
    }
}
