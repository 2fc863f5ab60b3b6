using System;
using System.Collections.Generic;
using Amazon;
using Amazon.KinesisFirehose;

/// <summary>
/// Sends records to a Kinesis Firehose delivery stream in batches. A record waits in the queue
/// until a forced record, a full batch, the app going to the background or Dispose sends it.
/// </summary>
public class AWSKinesisFirehose : IDisposable
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning
    }

    public delegate void OnBackgroundTaskExpiring();

    private const int BatchSize = 20;

    private readonly AmazonKinesisFirehoseClient client;
    private readonly string streamName;
    private readonly LogLevel logLevel;
    private readonly Action<string> log;
    private readonly List<string> queue = new List<string>();

    public AWSKinesisFirehose(string accessKeyId, string secretAccessKey, string streamName,
        RegionEndpoint region, LogLevel logLevel, Action<string> log)
    {
        client = new AmazonKinesisFirehoseClient(accessKeyId, secretAccessKey, region);
        this.streamName = streamName;
        this.logLevel = logLevel;
        this.log = log;
    }

    /// <summary>
    /// force sends the queue now; with allowSend false the record waits for the next send.
    /// </summary>
    public void PutRecord(string record, bool force, bool allowSend)
    {
        if (logLevel == LogLevel.Debug)
        {
            log("AWSKinesisFirehose.PutRecord " + record);
        }
        queue.Add(record);
        if (force || (allowSend && queue.Count >= BatchSize))
        {
            Send();
        }
    }

    public void OnApplicationResumed()
    {
        Send();
    }

    /// <summary>
    /// Sends the queue inside a background task, so the records leave before the app is suspended.
    /// </summary>
    public void OnIosApplicationDidEnterBackground(Action<OnBackgroundTaskExpiring> beginBackgroundTask,
        Action endBackgroundTask)
    {
        beginBackgroundTask(delegate { });
        Send();
        endBackgroundTask();
    }

    public void Dispose()
    {
        Send();
    }

    private void Send()
    {
        if (queue.Count == 0)
        {
            return;
        }
        if (logLevel != LogLevel.Warning)
        {
            log("AWSKinesisFirehose.Send " + queue.Count + " records to " + streamName);
        }
        client.PutRecordBatch(streamName, new List<string>(queue));
        queue.Clear();
    }
}
