/*
 * Client for the operations API that reads a tenant's service history and requests a database
 * export. The constructor decrypts a connection string from application settings, builds an Azure
 * App Configuration root from it and stores it in the static AzureConfigManager.Config. Every
 * later call reads its base address and credentials from that root, so a client must be
 * constructed before any call, and constructing one replaces the root another client set. Each
 * public method first writes Basic credentials into the given HttpClient's default headers, and
 * these stay for any other user of that client.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BackupDownloader
{
    public class ProvisioningApiClient
    {
        private readonly HttpClient _client;

        private T Deserialize<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        public ProvisioningApiClient(HttpClient client)
        {
            _client = client;

            // Configuration Manager is not playing nice with .NET Framework need to
            // wory around to the extnesions AddAzureAppConfiguration does not present issues
            var credentials = StaticHelpers.DecryptString(Common.AESKey, Properties.Settings.Default.Config1);
            var connectionString = StaticHelpers.DecryptString(Common.AESKey, Properties.Settings.Default.Config3);
            var builder = new ConfigurationBuilder();
            builder.AddAzureAppConfiguration(connectionString);
            builder.Build();
            // Overwrites the shared static root, so the most recently constructed client decides
            // which store all clients read.
            AzureConfigManager.Config = builder.Build();
        }

        /// <summary>
        /// Pull the history for the selected tenant.
        /// </summary>
        public async Task<List<ServiceHistoryItem>> GetServiceHistory(String tenantId)
        {
            SetBasicAuth();
            // An empty list is returned rather than null when the call fails or the body
            // deserializes to null (for example the literal JSON null), so callers can iterate
            // without a null check.
            var nullList = new List<ServiceHistoryItem>();

            // Create a request object and specify what we are doing and where we are sending it
            var api = AzureConfigManager.Config["OperationsAPI"];
            // For tenant t1 the path becomes {OperationsAPI}/api/Services/TenantCDSHistory/t1,
            // with the id appended unescaped.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, api + "/api/Services/TenantCDSHistory/" + tenantId);

            //make the call to the rest API
            var result = await _client.SendAsync(requestMessage);
            if (result.IsSuccessStatusCode)
            {
                var jsonString = await result.Content.ReadAsStringAsync();
                var retVal = Deserialize<List<ServiceHistoryItem>>(jsonString);

                if (retVal == null) { retVal = nullList; }

                return retVal;
            }

            return nullList;
        }

        /// <summary>
        /// Request the bacpack for the selected tenant.
        /// </summary>
        public async Task<string> RequestBacPac(String tenantID, string userEmail)
        {
            SetBasicAuth();
            // A fresh GUID identifies each request. Container and TenantId both carry the tenant
            // id, and NotifyCustomerEmail stays null.
            var backupRq = new CopyDBToBlobRequest
            {
                RequestId = Guid.NewGuid().ToString(),
                Container = tenantID,
                TenantId = tenantID,
                ReasonCode = "User Requested",
                RequestedBy = userEmail
            };

            var api = AzureConfigManager.Config["OperationsAPI"];
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, api + "/api/Services/RequestTenantDBExport");


            return await PostToAPI(requestMessage, JsonConvert.SerializeObject(backupRq));
        }

        private async Task<string> PostToAPI(HttpRequestMessage requestMessage, string json)
        {
            using (var postBody = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                requestMessage.Content = postBody;
                //make the call to the rest API
                var result = await _client.SendAsync(requestMessage);
                if (result.IsSuccessStatusCode)
                {
                    // Success yields the status name and the body, e.g. 200 with body x gives "OK,
                    // Response = x". Failure yields only the reason phrase, so callers get a
                    // string either way and no exception for HTTP errors.
                    return string.Format("{0}, Response = {1}", result.StatusCode, await result.Content.ReadAsStringAsync());
                }

                return result.ReasonPhrase;
            }
        }

        private void SetBasicAuth()
        {
            var user = AzureConfigManager.Config["ProxyAdminId"];
            var key = AzureConfigManager.Config["ProxyAdminAuth"];
            // Credentials are joined as user:key, ASCII-encoded, then Base64-encoded: user a with
            // key b gives "YTpi". Non-ASCII characters become question marks.
            var authString = System.Text.Encoding.ASCII.GetBytes($"{user}:{key}");
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authString));
        }
    }
}
