using System;
using System.Collections.Generic;

namespace Amazon.CognitoSync.SyncManager
{
    public class MySyncSuccessEventArgs : EventArgs
    {
        public MySyncSuccessEventArgs(List<Record> updatedRecords)
        {
            UpdatedRecords = updatedRecords;
        }

        /// <summary>
        /// The service's records written to the device by the sync.
        /// </summary>
        public List<Record> UpdatedRecords { get; private set; }
    }
}
