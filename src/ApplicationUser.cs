/*
 * Plain user identity record. SetApplicationUser copies all five identity fields from any
 * IApplicationUser, so a derived login object can take on another user's identity.
 */
namespace BackupDownloader
{
    public class ApplicationUser : IApplicationUser
    {
        public string UserId { get; set; }
        public string FirmId { get; set; }
        public string FirstName { get; set; }
        public string UserName { get; set; }
        public string CompanyId { get; set; }

        public void SetApplicationUser(IApplicationUser user)
        {
            this.UserId = user.UserId;
            this.FirmId = user.FirmId;
            this.FirstName = user.FirstName;
            this.UserName = user.UserName;
            this.CompanyId = user.CompanyId;
        }
    }
}
