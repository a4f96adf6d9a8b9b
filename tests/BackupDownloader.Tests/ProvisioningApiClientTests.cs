using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace BackupDownloader.Tests
{
    [Collection("Stand-in")]
    public class ProvisioningApiClientTests
    {
        [Fact]
        public async Task ExportRequestShowsInThatTenantsHistoryOnly()
        {
            var tenantId = Guid.NewGuid().ToString();
            var client = new ProvisioningApiClient(new HttpClient());

            Assert.StartsWith("OK, Response = ", await client.RequestBacPac(tenantId, "ann@example.com"));

            var item = Assert.Single(await client.GetServiceHistory(tenantId));
            Assert.Equal((tenantId, "ann@example.com", "User Requested"), (item.TenantId, item.RunBy, item.ReasonCode));
            Assert.Empty(await client.GetServiceHistory(Guid.NewGuid().ToString()));
        }

        [Fact]
        public async Task RefusedCredentialsGiveReasonAndEmptyHistory()
        {
            var tenantId = Guid.NewGuid().ToString();
            var client = new ProvisioningApiClient(new HttpClient());
            await client.RequestBacPac(tenantId, "ann@example.com");
            AzureConfigManager.Config["ProxyAdminAuth"] = "wrong";

            Assert.Equal("Unauthorized", await client.RequestBacPac(tenantId, "ann@example.com"));
            // The export made before the key changed is not listed: the history read is refused as
            // well, and the client gives an empty list rather than throwing.
            Assert.Empty(await client.GetServiceHistory(tenantId));
        }
    }
}
