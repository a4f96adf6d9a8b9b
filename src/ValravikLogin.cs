/*
 * Signs a user in through Office 365 and exchanges an Office 365 token for a Valravik login.
 * SigninWithOffice asks the sign-in proxy for the client id tied to Common.IntegrationId, creates
 * or reuses the shared Common.PublicClientApp, and runs an interactive MSAL token request.
 * LoginWithO365Token posts a company id and an Office 365 token to the proxy and builds an
 * MdlLogin from the returned token and server details. Logout clears the accounts cached in that
 * same shared client app. Both proxy calls throw on any non-success status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Newtonsoft.Json;

namespace BackupDownloader
{
    public class ValravikLogin : IValravikLogin
    {
        IPublicClientApplication PublicClientApp;

        public async Task<AuthenticationResult> SigninWithOffice()
        {
            var clientId = await GetClientId();
            var publicClientApp = GetClientApp(clientId);
            var scopes = new List<string>();
            scopes.Add($"api://{clientId}/access_as_user");
            return await publicClientApp.AcquireTokenInteractive(scopes).ExecuteAsync();
        }

        /// <summary>
        /// Signs every cached account out of the client app, so that the next SigninWithOffice
        /// asks again; nothing to do before a client app has been made.
        /// </summary>
        public async Task Logout()
        {
            if (Common.PublicClientApp == null)
            {
                return;
            }

            foreach (var account in await Common.PublicClientApp.GetAccountsAsync())
            {
                await Common.PublicClientApp.RemoveAsync(account);
            }
        }

        /// <summary>
        /// The app is created once and cached in Common, so while it exists, a client id fetched by
        /// a later call is ignored.
        /// </summary>
        private IPublicClientApplication GetClientApp(string clientId)
        {
            // <client_creation>
            if (Common.PublicClientApp == null)
            {
                Common.PublicClientApp = PublicClientApplicationBuilder.Create(clientId)
                    .WithRedirectUri("https://login.microsoftonline.com/common/oauth2/nativeclient")
                    .Build();
            }
            return Common.PublicClientApp;
            // </client_creation>
        }

        private async Task<string> GetClientId()
        {
            var authority = Common.SignInProxy;
            // The path is relative, so it is resolved against BaseAddress by standard URI rules.
            // The proxy address needs a trailing slash, or its last path segment is replaced.
            var API = "users/o365connectiondetails/" + Common.IntegrationId;

            var authorityUri = new Uri(authority);
            // A new HttpClient is created and disposed on each call, separate from the clients
            // passed to the API classes.
            var httpClient = new HttpClient()
            {
                BaseAddress = authorityUri
            };

            using (httpClient)
            {

                using (var response = await httpClient.GetAsync(API))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync();
                        var loginResponse = JsonConvert.DeserializeObject<O365LoginDetailsResponse>(json);

                        return loginResponse.ClientId;
                    }
                }
            }
            // Reached only when the status is not a success; the response has already been
            // disposed by this point.
            throw new Exception("Unable to login");
        }

        public async Task<MdlLogin> LoginWithO365Token(string companyId, string o365Token)
        {

            var tokenParam = new O365TokenRequest()
            {
                CompanyId = companyId,
                IntegrationId = Common.IntegrationId,
                O365Token = o365Token,
            };

            var loginResponse = await GetValravikToken(tokenParam);

            // Token and AccessToken both receive the same proxy-issued token. Port, Ishttps and
            // IPAddress come from the response metadata.
            var login = new MdlLogin()
            {
                Token = loginResponse.result.AccessToken,
                IsAuthenticated = true,
                Port = loginResponse.metadata.port,
                Ishttps = loginResponse.metadata.is_https,
                AccessToken = loginResponse.result.AccessToken,
                IPAddress = loginResponse.metadata.ip_address,

            };



            // The proxy-issued token is parsed as a JWT so the identity claims below can be read
            // from it.
            var data = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadToken(loginResponse.result.AccessToken) as System.IdentityModel.Tokens.Jwt.JwtSecurityToken;
            // First throws InvalidOperationException when a claim is missing, so a token without
            // FirmId, sid or unique_name fails the whole login.
            login.FirmId = data.Claims.First(a => a.Type == "FirmId").Value;
            login.UserId = data.Claims.First(a => a.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid").Value;
            login.UserName = data.Claims.First(a => a.Type == "unique_name").Value;

            return login;
        }

        /// <summary>
        /// Posts the request as JSON to users/signinwitho365token under the sign-in proxy and
        /// returns the deserialized body. Its result holds the token, and its metadata holds the
        /// server address, scheme and port.
        /// </summary>
        async Task<O365LoginResponse> GetValravikToken(O365TokenRequest o365TokenRequest)
        {
            var authority = Common.SignInProxy;
            var API = "users/signinwitho365token";


            var authorityUri = new Uri(authority);
            var httpClient = new HttpClient()
            {
                BaseAddress = authorityUri
            };

            using (httpClient)
            {
                var json = JsonConvert.SerializeObject(o365TokenRequest);

                using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    using (var response = await httpClient.PostAsync(API, content))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var asString = await response.Content.ReadAsStringAsync();
                            return JsonConvert.DeserializeObject<O365LoginResponse>(asString);
                        }
                    }
                }
            }

            // Any non-success status ends here with the same generic exception as GetClientId, and
            // the status and body are discarded.
            throw new Exception("Unable to login");
        }

    }



    /// <summary>
    /// Shapes of the proxy's JSON for the client id lookup and for the token exchange request and
    /// its reply.
    /// </summary>
    public class O365LoginDetailsResponse
    {
        public string ClientId { get; set; }
    }

    public class O365TokenRequest
    {
        public string CompanyId { get; set; }
        public string IntegrationId { get; set; }
        public string O365Token { get; set; }
    }

    public class O365LoginResponse
    {
        public TokenContainer result { get; set; }
        public TenantServerDetails metadata { get; set; }
    }

    public class TokenContainer
    {
        public string AccessToken { get; set; }
    }

    public class ValravikTokenContainer
    {
        public string ValravikToken { get; set; }
    }

    public class TenantServerDetails
    {
        public string ip_address { get; set; }
        public bool is_https { get; set; }
        public int port { get; set; }
    }
}
