/*
 * Data shapes for a multi-step sign-in. A sign-in status carries a deadline and fragments. Three
 * requests each send a token, firm id and integration id, together with a fragment, a mobile
 * contact or a one-time code. A response bundles the access token with the sign-in status and a
 * client key.
 */
using System.Collections.Generic;

namespace BackupDownloader
{
    public class MdlSigninRequest
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public string Deadline { get; set; }
        public List<string> Fragments { get; set; }
    }

    public class MdlTwoFactorRq
    {
        public string Token { get; set; }
        public string FirmId { get; set; }
        public string Fragment { get; set; }
        public string IntegrationId { get; set; }
    }

    public class MdlTwoFactorContactRq
    {
        public string Token { get; set; }
        public string FirmId { get; set; }
        public string Mobile { get; set; }
        public string IntegrationId { get; set; }
    }

    public class MdlTwoFactorVerificationRq
    {
        public string Token { get; set; }
        public string FirmId { get; set; }
        public string Otp { get; set; }
        public bool Otp30 { get; set; }
        public string IntegrationId { get; set; }
    }
    public class MdlAuthorizationResponse
    {
        public string AccessToken { get; set; }
        public string UserEmail { get; set; }
        public MdlSigninRequest SigninRequest { get; set; }
        public string ClientKey { get; set; }
    }
}
