using Microsoft.Identity.Client;

namespace BackupDownloader
{
    /// <summary>
    /// Values shared across the library; set by the program that uses it.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Key handed to StaticHelpers.DecryptString for the application settings.
        /// </summary>
        public static string AESKey { get; set; }

        /// <summary>
        /// Base address of the sign-in proxy, ending in a slash.
        /// </summary>
        public static string SignInProxy { get; set; }

        public static string IntegrationId { get; set; }

        /// <summary>
        /// MSAL client app, built on the first SigninWithOffice and kept for Logout.
        /// </summary>
        public static IPublicClientApplication PublicClientApp { get; set; }
    }
}
