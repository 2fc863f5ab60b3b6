/*
 * Sends dataset reads and writes to Servers.CognitoService under the identity id held by the
 * credentials. Each call asks the credentials for that id, which is fetched from the service when
 * none is cached. ListUpdates passes the caller's last sync count along unchanged.
 */
using System.Collections.Generic;
using Amazon.CognitoIdentity;

namespace Amazon.CognitoSync.SyncManager.Internal
{
    /// <summary>
    /// The service's side of the datasets, for the identity the credentials hold.
    /// </summary>
    public class MyCognitoSyncStorage
    {
        private readonly MyCognitoAWSCredentials credentials;

        public MyCognitoSyncStorage(MyCognitoAWSCredentials credentials, AmazonCognitoSyncConfig config)
        {
            this.credentials = credentials;
        }

        public DatasetUpdates ListUpdates(string datasetName, long lastSyncCount)
        {
            return Servers.CognitoService.ListRecords(credentials.GetIdentityId(), datasetName, lastSyncCount);
        }

        public List<Record> PutRecords(string datasetName, List<Record> records)
        {
            return Servers.CognitoService.UpdateRecords(credentials.GetIdentityId(), datasetName, records, credentials.GetIdentityId());
        }
    }
}
