using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace BackupDownloader.Tests
{
    [Collection("Stand-in")]
    public class ScheduledJobsApiClientTests
    {
        private static ScheduledJob NewJob(string tenantId)
        {
            return new ScheduledJob { TenantId = tenantId, Description = "Nightly backup", DatePart = "day", Interval = 1, Active = true };
        }

        [Fact]
        public void ConstructorLoadsServiceSettingsFromAppConfiguration()
        {
            new ScheduledJobsApiClient(new HttpClient());

            Assert.Equal("http://127.0.0.1:5080", AzureConfigManager.Config["OperationsAPI"]);
        }

        [Fact]
        public async Task BackupJobIsUpsertedReadAndDeleted()
        {
            var tenantId = Guid.NewGuid().ToString();
            var client = new ScheduledJobsApiClient(new HttpClient());

            Assert.Null(await client.GetBackupJob(tenantId));
            Assert.StartsWith("OK, Response = ", await client.UpsertBackupjob(NewJob(tenantId)));
            var job = await client.GetBackupJob(tenantId);
            Assert.Equal(("Nightly backup", "day", 1), (job.Description, job.DatePart, job.Interval));

            Assert.True(await client.DeleteBackupJob(tenantId));
            Assert.Null(await client.GetBackupJob(tenantId));
            Assert.False(await client.DeleteBackupJob(tenantId));
        }

        [Fact]
        public async Task UnsetApiAddressGivesNullFalseAndMessage()
        {
            var client = new ScheduledJobsApiClient(new HttpClient());
            // The override comes after the client is built, and the client build is when the
            // settings are loaded.
            AzureConfigManager.Config["ScheduledJobApi"] = "";

            Assert.Null(await client.GetBackupJob("t1"));
            Assert.False(await client.DeleteBackupJob("t1"));
            // Only the upsert reports the missing address as text; the read and the delete just
            // give null and false.
            Assert.Equal("Scheduled jobs API is not configured", await client.UpsertBackupjob(NewJob("t1")));
        }

        [Fact]
        public async Task RefusedCredentialsGiveNullFalseAndReason()
        {
            var tenantId = Guid.NewGuid().ToString();
            var client = new ScheduledJobsApiClient(new HttpClient());
            await client.UpsertBackupjob(NewJob(tenantId));
            // The job exists at this point, so the null and false below come from the refused
            // credentials, not from a missing job.
            AzureConfigManager.Config["ScheduledJobKey"] = "wrong";

            Assert.Null(await client.GetBackupJob(tenantId));
            Assert.False(await client.DeleteBackupJob(tenantId));
            Assert.Equal("Unauthorized", await client.UpsertBackupjob(NewJob(tenantId)));
        }
    }
}
