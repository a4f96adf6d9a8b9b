/*
 * Client for the scheduled jobs API that reads, upserts and deletes a tenant's scheduled backup
 * job. Like the provisioning client, its constructor builds an Azure App Configuration root from a
 * decrypted connection string and replaces the shared static root with it. Each public method
 * first checks that the ScheduledJobApi setting is present and, if not, returns a fallback value
 * without any HTTP call. Only then does it set Basic credentials on the given HttpClient and send
 * the request.
 */
using BackupDownloader.Properties;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BackupDownloader
{
    public class ScheduledJobsApiClient
    {
        private readonly HttpClient _client;
        public ScheduledJobsApiClient(HttpClient client)
        {
            _client = client;

            // Configuration Manager is not playing nice with .NET Framework need to
            // wory around to the extnesions AddAzureAppConfiguration does not present issues
            var credentials = StaticHelpers.DecryptString(Common.AESKey, Settings.Default.Config1);
            var connectionString = StaticHelpers.DecryptString(Common.AESKey, Settings.Default.Config3);
            var builder = new ConfigurationBuilder();
            builder.AddAzureAppConfiguration(connectionString);
            builder.Build();
            // Replaces the root that every client reads, including one that a
            // ProvisioningApiClient set earlier.
            AzureConfigManager.Config = builder.Build();
        }

        private bool IsScheduledJobsConfigured
        {
            get
            {
                // The null-conditional makes an unset root count as not configured, as does a
                // missing or empty ScheduledJobApi value.
                return !string.IsNullOrEmpty(AzureConfigManager.Config?["ScheduledJobApi"]);
            }
        }

        private T Deserialize<T>(string jsonString)
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        /// <summary>
        /// Delete the backup job
        /// </summary>
        public async Task<bool> DeleteBackupJob(string tenantId)
        {
            // False comes back both when the API is unconfigured and when the API answers with a
            // non-success status, so callers cannot tell the two apart.
            if (!IsScheduledJobsConfigured)
            {
                return false;
            }

            SetBasicAuth();

            var api = AzureConfigManager.Config["ScheduledJobApi"];
            // For tenant t1 this sends DELETE {ScheduledJobApi}/ScheduledJobs/t1/scheduledbackup.
            // GetBackupJob uses the same path with GET.
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, api + "/ScheduledJobs/" + tenantId + "/scheduledbackup");
            var result = await _client.SendAsync(requestMessage);
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Get the current backup job
        /// </summary>
        public async Task<ScheduledJob> GetBackupJob(string tenantId)
        {
            // Null comes from three cases: no configuration, a non-success status, or a body that
            // deserializes to null.
            if (!IsScheduledJobsConfigured)
            {
                return null;
            }

            SetBasicAuth();

            var api = AzureConfigManager.Config["ScheduledJobApi"];
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, api + "/ScheduledJobs/" + tenantId + "/scheduledbackup");
            var result = await _client.SendAsync(requestMessage);
            if (result.IsSuccessStatusCode)
            {
                var jsonString = await result.Content.ReadAsStringAsync();
                return Deserialize<ScheduledJob>(jsonString);
            }

            return null;
        }

        //Given a request message and JSON to post, execute the post against the API.  Include basic authentication credential.
        private async Task<string> PostToAPI(HttpRequestMessage requestMessage, string json)
        {
            using (var postBody = new StringContent(json, Encoding.UTF8, "application/json"))
            {
                // The content is disposed when the using block ends, after the response has
                // already been read into the returned string.
                requestMessage.Content = postBody;
                //make the call to the rest API
                var result = await _client.SendAsync(requestMessage);
                if (result.IsSuccessStatusCode)
                {
                    return string.Format("{0}, Response = {1}", result.StatusCode, await result.Content.ReadAsStringAsync());
                }

                return result.ReasonPhrase;
            }
        }

        /// <summary>
        /// Upsert a scheduled job.
        /// </summary>
        /// <param name="job"></param>
        public async Task<string> UpsertBackupjob(ScheduledJob job)
        {
            if (!IsScheduledJobsConfigured)
            {
                // Returned as an ordinary string, like the reason phrases from PostToAPI, so
                // callers must inspect the text to tell outcomes apart.
                return "Scheduled jobs API is not configured";
            }

            SetBasicAuth();

            var api = AzureConfigManager.Config["ScheduledJobApi"];
            // Inserts and updates both go through this one POST. The code has no separate update
            // path.
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, api + "/ScheduledJobs/recurring");


            return await PostToAPI(requestMessage, JsonConvert.SerializeObject(job));
        }

        //Set basic user and API key auth into the client
        private void SetBasicAuth()
        {
            // Uses the scheduled-job user and key, not the proxy admin pair that
            // ProvisioningApiClient uses. Both clients write the same header on whatever
            // HttpClient they were given, so if they share one client, the last caller's
            // credentials apply.
            var user = AzureConfigManager.Config["ScheduledJobUser"];
            var key = AzureConfigManager.Config["ScheduledJobKey"];
            var authString = System.Text.Encoding.ASCII.GetBytes($"{user}:{key}");

            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authString));
        }
    }
}
