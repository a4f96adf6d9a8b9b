using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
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

        [Fact]
        public async Task OfficeSignInWithUnknownIntegrationThrowsUnableToLogin()
        {
            // The connection-details lookup gives 404 for this id. The finally block restores the
            // shared value because the other tests rely on it.
            Common.IntegrationId = "unknown-integration";
            try
            {
                var error = await Assert.ThrowsAsync<Exception>(() => new ValravikLogin().SigninWithOffice());

                Assert.Equal("Unable to login", error.Message);
            }
            finally
            {
                Common.IntegrationId = "integration-1";
            }
        }

        [Fact]
        public async Task OfficeSignInBuildsClientAppAndLogoutRemovesItsAccounts()
        {
            // Clearing the app makes SigninWithOffice build a new one. The first Logout shows that
            // logging out with no app does not throw.
            Common.PublicClientApp = null;
            var login = new ValravikLogin();
            await login.Logout();

            // Microsoft's interactive sign-in is not to be had here; MSAL refuses it at once.
            await Assert.ThrowsAsync<MsalClientException>(() => login.SigninWithOffice());
            var app = Common.PublicClientApp;
            Assert.Equal("6a1f0c52-3b8e-4d7a-9c21-5e4f8b7d2a10", app.AppConfig.ClientId);

            var seeded = false;
            // The flag makes the cache load the account only on its first access, so the later
            // reads see what Logout left instead of a fresh copy.
            app.UserTokenCache.SetBeforeAccess(args =>
            {
                if (!seeded)
                {
                    args.TokenCache.DeserializeMsalV3(Encoding.UTF8.GetBytes(CachedAccount(app.AppConfig.ClientId)));
                    seeded = true;
                }
            });
            Assert.Single(await app.GetAccountsAsync());

            await login.Logout();

            Assert.Empty(await app.GetAccountsAsync());
        }

        /// <summary>
        /// One account with its refresh token, in MSAL's own cache format.
        /// </summary>
        private static string CachedAccount(string clientId)
        {
            return @"{
  ""Account"": { ""a"": { ""home_account_id"": ""uid.utid"", ""environment"": ""login.microsoftonline.com"", ""realm"": ""utid"",
    ""local_account_id"": ""uid"", ""username"": ""ann@example.com"", ""authority_type"": ""MSSTS"" } },
  ""RefreshToken"": { ""r"": { ""home_account_id"": ""uid.utid"", ""environment"": ""login.microsoftonline.com"",
    ""client_id"": """ + clientId + @""", ""credential_type"": ""RefreshToken"", ""secret"": ""refresh-secret"" } }
}";
        }
    }
}
