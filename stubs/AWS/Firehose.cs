// Stands in for the Kinesis Firehose client and service: the batches put to a delivery stream are
// kept per stream name, one string a record.
using System.Collections.Generic;

namespace Amazon.KinesisFirehose
{
	public class AmazonKinesisFirehoseClient
	{
		public static readonly Dictionary<string, List<string>> Streams = new Dictionary<string, List<string>>();

		public AmazonKinesisFirehoseClient(string accessKeyId, string secretAccessKey, RegionEndpoint region)
		{
		}

		public void PutRecordBatch(string deliveryStreamName, List<string> records)
		{
			lock (Streams)
			{
				List<string> stream;
				if (!Streams.TryGetValue(deliveryStreamName, out stream))
				{
					Streams[deliveryStreamName] = stream = new List<string>();
				}
				stream.AddRange(records);
			}
		}
	}
}
