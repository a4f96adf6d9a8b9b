using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using ServiceStubs;
using Xunit;

namespace BackupDownloader.Tests
{
    /// <summary>
    /// Runs the stand-in server for the tests that call it and points the sign-in at it; these
    /// tests share the library's statics, so they run one at a time.
    /// </summary>
    public sealed class StandInServer : IAsyncLifetime
    {
        private WebApplication _app;

        public async Task InitializeAsync()
        {
            _app = StubServer.Create(new string[0]);
            await _app.StartAsync();
            Common.SignInProxy = "http://127.0.0.1:5080/";
            Common.IntegrationId = "integration-1";
        }

        public async Task DisposeAsync()
        {
            await _app.DisposeAsync();
        }
    }

    [CollectionDefinition("Stand-in")]
    public class StandInCollection : ICollectionFixture<StandInServer>
    {
    }
}
