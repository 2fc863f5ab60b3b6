using System;
using UnityEngine;

namespace WebConfig
{
    /// <summary>
    /// The config shipped with the game in Resources; answers at once.
    /// </summary>
    public class ConfigRetrieverAsset : ConfigRetriever
    {
        public ConfigRetrieverAsset(Options options) : base(options)
        {
        }

        public override void Retrieve(Action<RetrieveResult> onComplete)
        {
            var asset = Resources.Load<TextAsset>(CurrentOptions.AssetPath);
            onComplete(asset == null ? RetrieveResult.NotFound : Parse(asset.bytes));
        }
    }
}
