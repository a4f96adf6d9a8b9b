/*
 * Checks that SetApplicationUser copies all five identity fields from an MdlLogin into a new
 * ApplicationUser, and that ConfigManager.Instance gives the same object on each read.
 */
using BackupDownloader;
using Xunit;

namespace BackupDownloader.Tests
{
    public class ApplicationUserTests
    {
        [Fact]
        public void SetApplicationUserCopiesEveryIdentityField()
        {
            var source = new MdlLogin { UserId = "u1", FirmId = "f1", FirstName = "Ann", UserName = "ann@x", CompanyId = "c1" };
            var copy = new ApplicationUser();

            copy.SetApplicationUser(source);

            Assert.Equal(new[] { "u1", "f1", "Ann", "ann@x", "c1" },
                new[] { copy.UserId, copy.FirmId, copy.FirstName, copy.UserName, copy.CompanyId });
        }

        [Fact]
        public void ConfigManagerInstanceIsOneSingleton()
        {
            // Assert.Same compares references, so two separate but equal instances would fail.
            Assert.Same(ConfigManager.Instance, ConfigManager.Instance);
        }
    }
}
