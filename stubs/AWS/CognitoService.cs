// Stands in for the Cognito identity and sync service (in memory): identities found by their logins,
// and per identity the datasets with their records and sync counts. Another device's writes come
// through Put; Failures makes the next calls fail as the service would.
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoSync.SyncManager;

namespace Servers
{
	public static class CognitoService
	{
		class Dataset
		{
			public long SyncCount;
			public readonly Dictionary<string, Record> Records = new Dictionary<string, Record>();
		}

		static readonly object sync = new object();
		static readonly Dictionary<string, string> identityByLogin = new Dictionary<string, string>();
		static readonly Dictionary<string, Dictionary<string, Dataset>> datasets = new Dictionary<string, Dictionary<string, Dataset>>();

		/// <summary>
		/// Thrown, one a call, by the next list or update calls.
		/// </summary>
		public static readonly Queue<Exception> Failures = new Queue<Exception>();

		public static void Reset()
		{
			lock (sync)
			{
				identityByLogin.Clear();
				datasets.Clear();
				Failures.Clear();
			}
		}

		/// <summary>
		/// The identity of the logins (provider to token or user id): the one any of them already
		/// has, else a new one, which all of them then name. No login gives a new identity.
		/// </summary>
		public static string GetId(string poolId, IDictionary<string, string> logins)
		{
			lock (sync)
			{
				var keys = logins.Select(p => poolId + "|" + p.Key + "|" + p.Value).ToList();
				var id = keys.Where(identityByLogin.ContainsKey).Select(k => identityByLogin[k]).FirstOrDefault() ?? "us-east-1:" + Guid.NewGuid();
				foreach (var key in keys) identityByLogin[key] = id;
				return id;
			}
		}

		static Dataset Get(string identityId, string datasetName)
		{
			if (!datasets.ContainsKey(identityId)) datasets[identityId] = new Dictionary<string, Dataset>();
			if (!datasets[identityId].ContainsKey(datasetName)) datasets[identityId][datasetName] = new Dataset();
			return datasets[identityId][datasetName];
		}

		static void FailIfAsked()
		{
			if (Failures.Count > 0) throw Failures.Dequeue();
		}

		public static DatasetUpdates ListRecords(string identityId, string datasetName, long lastSyncCount)
		{
			lock (sync)
			{
				FailIfAsked();
				var dataset = Get(identityId, datasetName);
				return new DatasetUpdates(datasetName, dataset.Records.Values.Where(r => r.SyncCount > lastSyncCount).ToList(), dataset.SyncCount, new List<string>());
			}
		}

		/// <summary>
		/// Takes the device's changes; each must carry the sync count the service has for its key,
		/// else nothing is taken (ResourceConflictException).
		/// </summary>
		public static List<Record> UpdateRecords(string identityId, string datasetName, List<Record> records, string modifiedBy)
		{
			lock (sync)
			{
				FailIfAsked();
				var dataset = Get(identityId, datasetName);
				foreach (var record in records)
				{
					Record now;
					if (dataset.Records.TryGetValue(record.Key, out now) && now.SyncCount != record.SyncCount)
					{
						throw new Amazon.Runtime.AmazonServiceException("ResourceConflictException", "Current SyncCount for: " + record.Key + " is: " + now.SyncCount + " not: " + record.SyncCount);
					}
				}
				dataset.SyncCount++;
				var taken = records.Select(r => new Record(r.Key, r.Value, dataset.SyncCount, DateTime.UtcNow, modifiedBy, r.DeviceLastModifiedDate, false)).ToList();
				foreach (var record in taken) dataset.Records[record.Key] = record;
				return taken;
			}
		}

		/// <summary>
		/// Another device's write of one key.
		/// </summary>
		public static void Put(string identityId, string datasetName, string key, string value)
		{
			lock (sync)
			{
				var dataset = Get(identityId, datasetName);
				Record now;
				dataset.Records.TryGetValue(key, out now);
				UpdateRecords(identityId, datasetName, new List<Record> { new Record(key, value, now == null ? 0 : now.SyncCount, null, null, DateTime.UtcNow, true) }, "another device");
			}
		}

		public static IDictionary<string, string> Records(string identityId, string datasetName)
		{
			lock (sync)
			{
				return Get(identityId, datasetName).Records.Values.Where(r => !r.IsDeleted).ToDictionary(r => r.Key, r => r.Value);
			}
		}
	}
}
