using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using BackupDownloader;
using Newtonsoft.Json;

namespace BackupExample
{
    /// <summary>
    /// Signs in against the stand-in server, then for the tenant id on the command line reads,
    /// creates or updates its backup job, requests an export and prints its service history.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var tenantId = args[0];
            Common.SignInProxy = "http://127.0.0.1:5080/";
            Common.IntegrationId = "integration-1";

            // Stands in for the token that Microsoft's sign-in gives; the stand-in reads, not checks, it.
            var o365Token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[]
            {
                new Claim("oid", "example-user"), new Claim("upn", "support@example.com")
            }));
            var login = await new ValravikLogin().LoginWithO365Token("example-firm", o365Token);
            Console.WriteLine($"Signed in: {login.UserName} ({login.UserId}) of {login.FirmId}, server {login.IPAddress}:{login.Port}");

            var jobs = new ScheduledJobsApiClient(new HttpClient());
            Console.WriteLine("Backup job: " + JsonConvert.SerializeObject(await jobs.GetBackupJob(tenantId)));
            var job = new ScheduledJob { TenantId = tenantId, Description = "Daily backup", DatePart = "day", Interval = 1, Active = true, RequestedBy = login.UserName };
            Console.WriteLine("Upsert: " + await jobs.UpsertBackupjob(job));

            var provisioning = new ProvisioningApiClient(new HttpClient());
            Console.WriteLine("Export: " + await provisioning.RequestBacPac(tenantId, login.UserName));
            foreach (var item in await provisioning.GetServiceHistory(tenantId))
            {
                Console.WriteLine($"History: {item.RunDate:u} {item.JobType} by {item.RunBy} ({item.ReasonCode})");
            }
        }
    }
}
