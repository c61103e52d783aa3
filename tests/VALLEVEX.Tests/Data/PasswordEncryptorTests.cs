using App.Encryption;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: a typed password is encrypted as the stored one was and the two are compared (CheckPasswordWindow, CheckAdminPasswordWindow, EditPasswordWindow).</summary>
    public class PasswordEncryptorTests
    {
        [Fact]
        public void PasswordSetThroughTheEncryptorIsAcceptedAndAWrongOneRefused()
        {
            string stored = new PasswordEncryptor("Dr.Who-1963").EncryptedPassword;

            Assert.NotEqual("Dr.Who-1963", stored);
            Assert.Equal(stored, new PasswordEncryptor("Dr.Who-1963").EncryptedPassword);
            Assert.NotEqual(stored, new PasswordEncryptor("Dr.Who-1964").EncryptedPassword);
            Assert.NotEqual(stored, new PasswordEncryptor(string.Empty).EncryptedPassword);
        }
    }
}
