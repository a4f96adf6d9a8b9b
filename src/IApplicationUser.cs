namespace BackupDownloader
{
    /// <summary>
    /// Identity fields of a signed-in user, copied by ApplicationUser.SetApplicationUser.
    /// </summary>
    public interface IApplicationUser
    {
        string UserId { get; set; }
        string FirmId { get; set; }
        string FirstName { get; set; }
        string UserName { get; set; }
        string CompanyId { get; set; }
    }
}
