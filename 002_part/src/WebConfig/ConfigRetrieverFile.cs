using System;
using System.IO;

namespace WebConfig
{
    /// <summary>
    /// A config saved in a file (the backup); answers at once.
    /// </summary>
    public class ConfigRetrieverFile : ConfigRetriever
    {
        public ConfigRetrieverFile(Options options) : base(options)
        {
        }

        public override void Retrieve(Action<RetrieveResult> onComplete)
        {
            if (!File.Exists(CurrentOptions.FilePath))
            {
                onComplete(RetrieveResult.NotFound);
                return;
            }
            onComplete(Parse(File.ReadAllBytes(CurrentOptions.FilePath)));
        }
    }
}
