using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Threading.Tasks;
using Xunit;

namespace BackupDownloader.Tests
{
    [Collection("Stand-in")]
    public class ValravikLoginTests
    {
        [Fact]
        public async Task O365TokenSignInGivesUserAndTenantServer()
        {
            var o365Token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[]
            {
                new Claim("oid", "user-oid-7"), new Claim("upn", "ann@example.com")
            }));

            var login = await new ValravikLogin().LoginWithO365Token("firm-42", o365Token);

            Assert.Equal(("firm-42", "user-oid-7", "ann@example.com"), (login.FirmId, login.UserId, login.UserName));
            Assert.Equal(("127.0.0.1", 8443, false, true), (login.IPAddress, login.Port, login.Ishttps, login.IsAuthenticated));
            Assert.Equal(login.AccessToken, login.Token);
            Assert.NotEqual(o365Token, login.Token);
        }

        [Fact]
        public async Task RefusedTokenThrowsUnableToLogin()
        {
            var error = await Assert.ThrowsAsync<Exception>(() => new ValravikLogin().LoginWithO365Token("firm-42", "not-a-jwt"));

            Assert.Equal("Unable to login", error.Message);
        }
    }
}
