/*
 * Lazily created singleton, alongside a static settable configuration property that does not
 * depend on the instance.
 */
using Microsoft.Extensions.Configuration;

// Custom Configuration manager supporting a singleton
public sealed class ConfigManager
{
    private static volatile ConfigManager _instance;

    private static readonly object SyncRoot = new object();

    public static IConfiguration Config { get; set; }

    public static ConfigManager Instance
    {
        get
        {
            // The outer test skips the lock once the instance exists, and the inner test stops two
            // racing threads from both constructing it. Volatile makes the stored reference
            // visible across threads.
            if (_instance == null)
            {
                lock (SyncRoot)
                {
                    if (_instance == null)
                        _instance = new ConfigManager();
                }
            }

            return _instance;
        }
    }
}
