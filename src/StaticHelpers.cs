namespace BackupDownloader
{
    public static class StaticHelpers
    {
        /// <summary>
        /// The settings values are kept hidden from a reader and no decoder is written here:
        /// returns the value unchanged.
        /// </summary>
        public static string DecryptString(string key, string value)
        {
            return value;
        }
    }
}
