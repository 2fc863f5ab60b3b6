using System;
using System.Collections.Generic;
using SaveGame;

namespace Amazon.CognitoIdentity
{
    /// <summary>
    /// The player's Cognito identity: the logins it is found by and the identity id, fetched when
    /// none is cached and kept in the local save. Changes of the id raise the two events.
    /// </summary>
    public class MyCognitoAWSCredentials : ISaveable
    {
        public class IdentityChangingArgs : EventArgs
        {
            public IdentityChangingArgs(string oldIdentityId, string newIdentityId)
            {
                OldIdentityId = oldIdentityId;
                NewIdentityId = newIdentityId;
            }

            public string OldIdentityId { get; private set; }
            public string NewIdentityId { get; private set; }
        }

        public class IdentityChangedArgs : EventArgs
        {
            public IdentityChangedArgs(string oldIdentityId, string newIdentityId)
            {
                OldIdentityId = oldIdentityId;
                NewIdentityId = newIdentityId;
            }

            public string OldIdentityId { get; private set; }
            public string NewIdentityId { get; private set; }
        }

        private readonly Dictionary<string, string> logins = new Dictionary<string, string>();
        private string identityId;

        public event EventHandler<IdentityChangingArgs> IdentityChangingEvent = delegate { };
        public event EventHandler<IdentityChangedArgs> IdentityChangedEvent = delegate { };

        public MyCognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
        }

        public string IdentityPoolId { get; private set; }

        public Dictionary<string, string> CloneLogins
        {
            get { return new Dictionary<string, string>(logins); }
        }

        public void AddLogin(string providerName, string token)
        {
            logins[providerName] = token;
        }

        /// <summary>
        /// Drops the logins and the cached id, so the next fetch finds the identity anew.
        /// </summary>
        public void Clear()
        {
            logins.Clear();
            identityId = null;
        }

        public string GetCachedIdentityId()
        {
            return identityId;
        }

        /// <summary>
        /// The cached id, else the one the service gives for the logins.
        /// </summary>
        public string GetIdentityId()
        {
            if (string.IsNullOrEmpty(identityId))
            {
                UpdateIdentity(RefreshIdentity());
            }
            return identityId;
        }

        /// <summary>
        /// Answers in a later frame on the main thread, with the cached id or the one the service
        /// gives for the logins.
        /// </summary>
        public void GetIdentityIdAsync(Action<AmazonCognitoIdentityResult<string>> callback, object state)
        {
            Runtime.Internal.UnityRequestQueue.Instance.ExecuteOnMainThread(() =>
            {
                Exception exception = null;
                try
                {
                    GetIdentityId();
                }
                catch (Exception e)
                {
                    exception = e;
                }
                callback(new AmazonCognitoIdentityResult<string>(identityId, exception, state));
            });
        }

        protected virtual string RefreshIdentity()
        {
            return Servers.CognitoService.GetId(IdentityPoolId, logins);
        }

        private void UpdateIdentity(string newIdentityId)
        {
            if (string.Equals(identityId, newIdentityId, StringComparison.Ordinal))
            {
                return;
            }
            var oldIdentityId = identityId;
            IdentityChangingEvent(this, new IdentityChangingArgs(oldIdentityId, newIdentityId));
            identityId = newIdentityId;
            IdentityChangedEvent(this, new IdentityChangedArgs(oldIdentityId, newIdentityId));
        }

        void ISaveable.CleanupBeforeOnLoad()
        {
            identityId = null;
        }

        void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
        {
            identityId = loaderLocal.LoadItem("MyCognitoAWSCredentials.identityId", string.Empty);
        }

        void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
        {
            saverLocal.SaveItem("MyCognitoAWSCredentials.identityId", identityId ?? string.Empty);
        }
    }
}
