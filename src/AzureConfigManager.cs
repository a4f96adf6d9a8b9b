/*
 * Static holder for the configuration root that each API client's constructor replaces.
 */
using Microsoft.Extensions.Configuration;

namespace BackupDownloader
{
    public static class AzureConfigManager
    {
        public static IConfigurationRoot Config { get; internal set; }
    }
}
