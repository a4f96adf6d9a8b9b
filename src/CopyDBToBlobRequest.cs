/*
 * Request body for a tenant database export. RequestBacPac fills every field except
 * NotifyCustomerEmail and sends it serialized as JSON.
 */
namespace BackupDownloader
{
    public class CopyDBToBlobRequest
    {
        public string RequestId { get; set; }
        public string TenantId { get; set; }
        public string Container { get; set; }
        public string ReasonCode { get; set; }
        public string NotifyCustomerEmail { get; set; }
        public string RequestedBy { get; set; }
    }
}
