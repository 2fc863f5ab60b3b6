/*
 * Event arguments holding the exception a failed sync ended with, set only at construction.
 */
using System;

namespace Amazon.CognitoSync.SyncManager
{
    public class MySyncFailureEventArgs : EventArgs
    {
        public MySyncFailureEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
