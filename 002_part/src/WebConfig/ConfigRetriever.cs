/*
 * Loads a config from one of three sources and turns it into both a JObject and plain .NET values.
 * Create picks the subclass from the Options, the subclass fetches bytes and calls Parse, and
 * Parse fills Json and Dictionary before the subclass reports a RetrieveResult to its callback.
 * Json and Dictionary are meaningful only after a Success result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crypt;
using ICSharpCode.SharpZipLib.GZip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace WebConfig
{
    /// <summary>
    /// Gets a config and parses it into Json and the flat Dictionary the readers take (integers as
    /// long, numbers with a fraction as double, objects as Dictionary&lt;string, object&gt;, arrays as
    /// List&lt;object&gt;).
    /// </summary>
    public abstract class ConfigRetriever
    {
        public enum RetrieveResult
        {
            Success,
            Failed,
            NotFound
        }

        protected ConfigRetriever(Options options)
        {
            CurrentOptions = options;
        }

        public Options CurrentOptions { get; private set; }

        public JObject Json { get; private set; }

        public Dictionary<string, object> Dictionary { get; private set; }

        public virtual float Progress
        {
            get { return 0f; }
        }

        /// <summary>
        /// Url is checked first, so options with both a URL and a file path download from the web;
        /// with neither, the Resources asset is used.
        /// </summary>
        public static ConfigRetriever Create(Options options)
        {
            if (options.Url != null)
            {
                return new ConfigRetrieverWeb(options);
            }
            if (options.FilePath != null)
            {
                return new ConfigRetrieverFile(options);
            }
            return new ConfigRetrieverAsset(options);
        }

        public abstract void Retrieve(Action<RetrieveResult> onComplete);

        /// <summary>
        /// Decrypts (when the options say so) and parses the bytes; Failed when they aren't a config.
        /// </summary>
        protected RetrieveResult Parse(byte[] bytes)
        {
            try
            {
                Stream stream = new MemoryStream(bytes);
                if (CurrentOptions.IsCrypted)
                {
                    // The decryption stream is read through the GZip stream, so bytes are
                    // decrypted first and then decompressed.
                    stream = new GZipInputStream(new CryptStream(stream, CryptMode.Decrypt, WebConfigLoader.XorKey));
                }
                // DateParseHandling.None keeps date-like strings as strings instead of turning
                // them into DateTime values.
                using (var reader = new JsonTextReader(new StreamReader(stream, WebConfigLoader.UTF8NoBOM)) { DateParseHandling = DateParseHandling.None })
                {
                    Json = JObject.Load(reader);
                }
                // JObject.Load always yields an object, so the root converts to a Dictionary and
                // the cast holds.
                Dictionary = (Dictionary<string, object>)ToPlain(Json);
                return RetrieveResult.Success;
            }
            catch (Exception e)
            {
                Debug.LogWarning("ConfigRetriever, can't parse the config: " + e.Message);
                // A failed parse clears both results, so data from an earlier successful parse
                // never survives a failure.
                Json = null;
                Dictionary = null;
                return RetrieveResult.Failed;
            }
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    // For example, {"a":[1,2.5],"b":null} becomes a Dictionary where "a" maps to a
                    // List holding 1 as long and 2.5 as double, and "b" maps to null.
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                case JTokenType.Null:
                    return null;
                default:
                    // Strings, booleans and numbers come out as the underlying value the JValue
                    // holds.
                    return ((JValue)token).Value;
            }
        }
    }
}
