// Stand-in for the four outside servers that the library calls, on this machine: Azure App
// Configuration (GET /kv), the operations service (tenant history and database exports), the
// scheduled-jobs service (one recurring backup job per tenant) and the sign-in proxy. Key-values,
// integrations and tenant server metadata come from appsettings.json; what it is given stays in
// memory.
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Text.Json.Nodes;

namespace ServiceStubs
{
    public static class StubServer
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// Builds the server with its routes; settings are read beside the built program.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var app = builder.Build();
            var config = app.Configuration;
            var history = new ConcurrentDictionary<string, List<HistoryItem>>();
            var jobs = new ConcurrentDictionary<string, JsonObject>();

            // Azure App Configuration: every key-value, without label.
            app.MapGet("/kv", () => Results.Json(new
            {
                items = config.GetSection("AppConfiguration").GetChildren().Select(kv => new { key = kv.Key, value = kv.Value, label = (string)null })
            }));

            // Operations service, under the ProxyAdmin credentials.
            app.MapGet("/api/Services/TenantCDSHistory/{tenantId}", (HttpContext http, string tenantId) =>
            {
                if (!IsAuthorized(http, config, "ProxyAdminId", "ProxyAdminAuth"))
                {
                    return Results.Unauthorized();
                }
                var items = history.GetOrAdd(tenantId, _ => new List<HistoryItem>());
                lock (items)
                {
                    return Results.Json(items.ToList());
                }
            });

            app.MapPost("/api/Services/RequestTenantDBExport", (HttpContext http, JsonObject request) =>
            {
                if (!IsAuthorized(http, config, "ProxyAdminId", "ProxyAdminAuth"))
                {
                    return Results.Unauthorized();
                }
                var tenantId = (string)request["TenantId"];
                var item = new HistoryItem(tenantId, "Database Export", (string)request["RequestedBy"], DateTime.UtcNow,
                    (string)request["ReasonCode"], (string)request["RequestId"], null);
                var items = history.GetOrAdd(tenantId, _ => new List<HistoryItem>());
                lock (items)
                {
                    items.Add(item);
                }
                return Results.Json(item);
            });

            // Scheduled-jobs service, under the ScheduledJob credentials.
            app.MapGet("/ScheduledJobs/{tenantId}/scheduledbackup", (HttpContext http, string tenantId) =>
                !IsAuthorized(http, config, "ScheduledJobUser", "ScheduledJobKey") ? Results.Unauthorized()
                : jobs.TryGetValue(tenantId, out var job) ? Results.Json(job) : Results.NotFound());

            app.MapPost("/ScheduledJobs/recurring", (HttpContext http, JsonObject job) =>
            {
                if (!IsAuthorized(http, config, "ScheduledJobUser", "ScheduledJobKey"))
                {
                    return Results.Unauthorized();
                }
                jobs[(string)job["TenantId"]] = job;
                return Results.Json(job);
            });

            app.MapDelete("/ScheduledJobs/{tenantId}/scheduledbackup", (HttpContext http, string tenantId) =>
                !IsAuthorized(http, config, "ScheduledJobUser", "ScheduledJobKey") ? Results.Unauthorized()
                : jobs.TryRemove(tenantId, out _) ? Results.Ok() : Results.NotFound());

            // Sign-in proxy.
            app.MapGet("/users/o365connectiondetails/{integrationId}", (string integrationId) =>
                config["Integrations:" + integrationId] is string clientId ? Results.Json(new { ClientId = clientId }) : Results.NotFound());

            app.MapPost("/users/signinwitho365token", (JsonObject request) =>
            {
                var handler = new JwtSecurityTokenHandler();
                var o365Token = (string)request["O365Token"];
                if (config["Integrations:" + (string)request["IntegrationId"]] == null || !handler.CanReadToken(o365Token))
                {
                    return Results.Unauthorized();
                }
                var posted = handler.ReadJwtToken(o365Token);
                var claims = new List<Claim> { new Claim("FirmId", (string)request["CompanyId"]) };
                claims.AddRange(posted.Claims.Where(c => c.Type == "oid").Select(c => new Claim(ClaimTypes.Sid, c.Value)));
                claims.AddRange(posted.Claims.Where(c => c.Type == "upn").Select(c => new Claim("unique_name", c.Value)));
                return Results.Json(new
                {
                    result = new { AccessToken = handler.WriteToken(new JwtSecurityToken(claims: claims)) },
                    metadata = new
                    {
                        ip_address = config["TenantServer:ip_address"],
                        is_https = config.GetValue<bool>("TenantServer:is_https"),
                        port = config.GetValue<int>("TenantServer:port")
                    }
                });
            });

            return app;
        }

        /// <summary>
        /// True when the Basic credentials are the two named key-values.
        /// </summary>
        private static bool IsAuthorized(HttpContext http, IConfiguration config, string userKey, string secretKey)
        {
            var expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(
                config["AppConfiguration:" + userKey] + ":" + config["AppConfiguration:" + secretKey]));
            return http.Request.Headers.Authorization.ToString() == expected;
        }

        private record HistoryItem(string TenantId, string JobType, string RunBy, DateTime RunDate, string ReasonCode, string DetailName, string TenantApprove);
    }
}
