using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace BackupDownloader
{
    /// <summary>
    /// Sign-in with Office, with a Microsoft 365 token, and log out.
    /// </summary>
    public interface IValravikLogin
    {
        Task<AuthenticationResult> SigninWithOffice();
        Task Logout();
        Task<MdlLogin> LoginWithO365Token(string companyId, string o365Token);
    }
}
