/*
 * Downloads a config with UnityWebRequest in a coroutine run on Game.Instance, then sorts the
 * outcome into Failed, NotFound or a parsed result before calling back. The request field lives
 * only while the download runs, which is when Progress can report it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace WebConfig
{
    /// <summary>
    /// A config downloaded from the config server; answers when the download ends.
    /// </summary>
    public class ConfigRetrieverWeb : ConfigRetriever
    {
        private UnityWebRequest request;

        public ConfigRetrieverWeb(Options options) : base(options)
        {
        }

        /// <summary>
        /// The downloaded bytes as they came, kept for the backup.
        /// </summary>
        public byte[] WWWBytes { get; private set; }

        public override float Progress
        {
            get { return request != null ? request.downloadProgress : 0f; }
        }

        public override void Retrieve(Action<RetrieveResult> onComplete)
        {
            Game.Instance.StartCoroutine(CoRetrieve(onComplete));
        }

        private IEnumerator CoRetrieve(Action<RetrieveResult> onComplete)
        {
            RetrieveResult result;
            using (request = UnityWebRequest.Get(CurrentOptions.Url))
            {
                // Truncated to whole seconds: 2.9 seconds becomes 2, and anything under one second
                // becomes 0, which UnityWebRequest treats as no timeout.
                request.timeout = (int)CurrentOptions.Timeout.TotalSeconds;
                yield return request.SendWebRequest();
                if (request.isNetworkError)
                {
                    Debug.LogWarning("ConfigRetrieverWeb, " + CurrentOptions.Url + ": " + request.error);
                    result = RetrieveResult.Failed;
                }
                else if (request.responseCode == 404)
                {
                    result = RetrieveResult.NotFound;
                }
                else if (request.isHttpError)
                {
                    result = RetrieveResult.Failed;
                }
                else
                {
                    // The raw bytes are kept before decryption or parsing.
                    WWWBytes = request.downloadHandler.data;
                    result = Parse(WWWBytes);
                }
            }
            // Cleared after disposal, so Progress returns 0 once the callback runs.
            request = null;
            onComplete(result);
        }
    }
}
