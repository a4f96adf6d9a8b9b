/*
 * Login result that extends the user identity with tokens, roles and the tenant server's address,
 * port and scheme. LoginWithO365Token fills the token, server and identity fields.
 */
using System.Collections.Generic;

namespace BackupDownloader
{
    public class MdlLogin : ApplicationUser
    {
        public string AccessToken { get; set; }

        public string ThumbnailImage { get; set; }

        public List<string> Roles { get; set; }
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public bool Ishttps { get; set; }
        public string WebServiceVersion { get; set; }


        public string Message { get; set; }
        public bool IsAuthenticated { get; set; }
        public MdlSigninRequest SigninRequest { get; set; }
        public string Token { get; set; }
    }
}
