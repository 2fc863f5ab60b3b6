using System;

namespace WebConfig
{
    /// <summary>
    /// Where a config comes from: a web URL, a file, or an asset in Resources.
    /// </summary>
    public class Options
    {
        private Options()
        {
        }

        public string Url { get; private set; }

        public string FilePath { get; private set; }

        public string AssetPath { get; private set; }

        public TimeSpan Timeout { get; private set; }

        /// <summary>
        /// The encrypted form: CryptStream over GZip of the JSON.
        /// </summary>
        public bool IsCrypted { get; private set; }

        public static Options FromWebUrl(string url, TimeSpan timeout, bool isCrypted)
        {
            return new Options { Url = url, Timeout = timeout, IsCrypted = isCrypted };
        }

        public static Options FromFilePath(string path, bool isCrypted)
        {
            return new Options { FilePath = path, IsCrypted = isCrypted };
        }

        public static Options FromAssetPath(string path)
        {
            return new Options { AssetPath = path };
        }
    }
}
