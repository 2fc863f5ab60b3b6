using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoSync.SyncManager.Internal;

namespace Amazon.CognitoSync.SyncManager
{
    /// <summary>
    /// One dataset of an identity: its records on the device, and the sync with the service. A sync
    /// takes the service's changes since the last one (conflicting ones go to the conflict handler,
    /// the others to OnRemoteRecordsReceived), then sends the device's changes.
    /// </summary>
    public class MyDataset
    {
        public delegate bool SyncConflictDelegate(MyDataset dataset, List<SyncConflict> conflicts);
        public delegate bool DatasetDeletedDelegate(MyDataset dataset);
        public delegate bool DatasetMergedDelegate(MyDataset dataset, List<string> datasetNames);
        public delegate bool RemoteRecordsReceivedDelegate(List<Record> remoteRecords);

        private readonly string datasetName;
        private readonly string identityId;
        private readonly SQLiteLocalStorage local;
        private readonly MyCognitoSyncStorage remote;
        private Action<MyDataset, List<SyncConflict>, Action<bool>> delayedSyncConflictCallback;

        public event EventHandler<MySyncSuccessEventArgs> OnSyncSuccess = delegate { };
        public event EventHandler<MySyncFailureEventArgs> OnSyncFailure = delegate { };
        public SyncConflictDelegate OnSyncConflict;
        public DatasetDeletedDelegate OnDatasetDeleted;
        public DatasetMergedDelegate OnDatasetMerged;
        public RemoteRecordsReceivedDelegate OnRemoteRecordsReceived;

        public MyDataset(string datasetName, string identityId, SQLiteLocalStorage local, MyCognitoSyncStorage remote)
        {
            this.datasetName = datasetName;
            this.identityId = identityId;
            this.local = local;
            this.remote = remote;
        }

        /// <summary>
        /// With false, a key changed on both sides conflicts even when both values are equal.
        /// </summary>
        public bool CompareStringsOnConflict { get; set; }

        public DatasetMetadata Metadata
        {
            get { return local.GetDatasetMetadata(identityId).FirstOrDefault(m => m.DatasetName == datasetName); }
        }

        public IDictionary<string, string> ActiveRecords
        {
            get { return local.GetRecords(identityId, datasetName).Where(r => !r.IsDeleted).ToDictionary(r => r.Key, r => r.Value); }
        }

        public string Get(string key)
        {
            var record = local.GetRecord(identityId, datasetName, key);
            return record == null ? null : record.Value;
        }

        public void Put(string key, string value)
        {
            local.PutValue(identityId, datasetName, key, value);
        }

        public void Remove(string key)
        {
            local.PutValue(identityId, datasetName, key, null);
        }

        public void Delete()
        {
            local.DeleteDataset(identityId, datasetName);
        }

        /// <summary>
        /// Stores the records a conflict handler chose (SyncConflict.ResolveWith...).
        /// </summary>
        public void Resolve(List<Record> remoteRecords)
        {
            local.PutRecords(identityId, datasetName, remoteRecords);
        }

        /// <summary>
        /// Conflicts then wait for the callback's answer: true goes on with the sync, false fails it.
        /// </summary>
        public void SetDelayedSyncConflictCallback(Action<MyDataset, List<SyncConflict>, Action<bool>> callback)
        {
            delayedSyncConflictCallback = callback;
        }

        /// <summary>
        /// Syncs in a later frame on the main thread; the result comes through the events.
        /// </summary>
        public void SynchronizeAsync()
        {
            Runtime.Internal.UnityRequestQueue.Instance.ExecuteOnMainThread(Synchronize);
        }

        private void Synchronize()
        {
            DatasetUpdates updates;
            var conflicts = new List<SyncConflict>();
            var received = new List<Record>();
            try
            {
                updates = remote.ListUpdates(datasetName, local.GetLastSyncCount(identityId, datasetName));
                foreach (var remoteRecord in updates.Records)
                {
                    var localRecord = local.GetRecord(identityId, datasetName, remoteRecord.Key);
                    if (localRecord != null && localRecord.IsModified)
                    {
                        // A resolved conflict keeps the device's choice.
                        if (localRecord.SyncCount >= remoteRecord.SyncCount)
                        {
                            continue;
                        }
                        if (!CompareStringsOnConflict || localRecord.Value != remoteRecord.Value)
                        {
                            conflicts.Add(new SyncConflict(remoteRecord, localRecord));
                            continue;
                        }
                    }
                    received.Add(remoteRecord);
                }
            }
            catch (Exception e)
            {
                OnSyncFailure(this, new MySyncFailureEventArgs(e));
                return;
            }

            if (updates.MergedDatasetNameList.Count > 0 && OnDatasetMerged != null && !OnDatasetMerged(this, updates.MergedDatasetNameList))
            {
                return;
            }

            if (conflicts.Count > 0)
            {
                if (delayedSyncConflictCallback != null)
                {
                    delayedSyncConflictCallback(this, conflicts, continueSync =>
                    {
                        if (continueSync)
                        {
                            SynchronizeAsync();
                        }
                        else
                        {
                            OnSyncFailure(this, new MySyncFailureEventArgs(new InvalidOperationException("Sync conflicts not resolved")));
                        }
                    });
                }
                else if (OnSyncConflict == null)
                {
                    // Without a handler the service's records win.
                    Resolve(conflicts.Select(c => c.ResolveWithRemoteRecord()).ToList());
                    SynchronizeAsync();
                }
                else if (OnSyncConflict(this, conflicts))
                {
                    SynchronizeAsync();
                }
                else
                {
                    OnSyncFailure(this, new MySyncFailureEventArgs(new InvalidOperationException("Sync conflicts not resolved")));
                }
                return;
            }

            // Records the handler refuses are not stored, and nothing is sent until a sync takes them.
            if (received.Count > 0 && OnRemoteRecordsReceived != null && !OnRemoteRecordsReceived(received))
            {
                OnSyncSuccess(this, new MySyncSuccessEventArgs(new List<Record>()));
                return;
            }

            try
            {
                local.PutRecords(identityId, datasetName, received);
                local.UpdateLastSyncCount(identityId, datasetName, updates.SyncCount);
                var localChanges = local.GetModifiedRecords(identityId, datasetName);
                if (localChanges.Count > 0)
                {
                    var taken = remote.PutRecords(datasetName, localChanges);
                    local.ConditionallyPutRecords(identityId, datasetName, taken, localChanges);
                    // Only when nobody else wrote in between are all the service's changes here.
                    if (taken[0].SyncCount == updates.SyncCount + 1)
                    {
                        local.UpdateLastSyncCount(identityId, datasetName, taken[0].SyncCount);
                    }
                }
            }
            catch (Exception e)
            {
                OnSyncFailure(this, new MySyncFailureEventArgs(e));
                return;
            }
            OnSyncSuccess(this, new MySyncSuccessEventArgs(received));
        }
    }
}
