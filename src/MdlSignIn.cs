/*
 * Generic sign-in response holding loosely typed result and metadata dictionaries.
 */
using System.Collections.Generic;

namespace BackupDownloader
{
    public class MdlSignIn
    {
        public Dictionary<string, object> result { get; set; }
        public Dictionary<string, object> metadata { get; set; }
    }
}
