// Stands in for the AWS SDK's Cognito Sync types (records, conflicts, dataset metadata, the updates a
// list call returns, the client config) and its local storage (SQLite on a device; here a JSON file
// in Application.persistentDataPath keeping datasets and records per identity).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Amazon.CognitoSync
{
	public class AmazonCognitoSyncConfig
	{
		public RegionEndpoint RegionEndpoint { get; set; }
	}
}

namespace Amazon.CognitoSync.SyncManager
{
	/// <summary>
	/// A record of a dataset; a null Value is a removed record.
	/// </summary>
	public class Record
	{
		public Record(string key, string value, long syncCount, DateTime? lastModifiedDate, string lastModifiedBy, DateTime? deviceLastModifiedDate, bool modified)
		{
			Key = key;
			Value = value;
			SyncCount = syncCount;
			LastModifiedDate = lastModifiedDate;
			LastModifiedBy = lastModifiedBy;
			DeviceLastModifiedDate = deviceLastModifiedDate;
			IsModified = modified;
		}

		public string Key { get; private set; }
		public string Value { get; private set; }
		public long SyncCount { get; private set; }
		public DateTime? LastModifiedDate { get; private set; }
		public string LastModifiedBy { get; private set; }
		public DateTime? DeviceLastModifiedDate { get; private set; }
		public bool IsModified { get; private set; }

		[JsonIgnore]
		public bool IsDeleted { get { return Value == null; } }
	}

	/// <summary>
	/// A key changed both here and on the service since the last sync.
	/// </summary>
	public class SyncConflict
	{
		public SyncConflict(Record remoteRecord, Record localRecord)
		{
			Key = remoteRecord.Key;
			RemoteRecord = remoteRecord;
			LocalRecord = localRecord;
		}

		public string Key { get; private set; }
		public Record RemoteRecord { get; private set; }
		public Record LocalRecord { get; private set; }

		public Record ResolveWithRemoteRecord()
		{
			return new Record(Key, RemoteRecord.Value, RemoteRecord.SyncCount, RemoteRecord.LastModifiedDate, RemoteRecord.LastModifiedBy, RemoteRecord.DeviceLastModifiedDate, false);
		}

		public Record ResolveWithLocalRecord()
		{
			return new Record(Key, LocalRecord.Value, RemoteRecord.SyncCount, LocalRecord.LastModifiedDate, LocalRecord.LastModifiedBy, LocalRecord.DeviceLastModifiedDate, true);
		}
	}

	public class DatasetMetadata
	{
		public DatasetMetadata(string datasetName, long recordCount)
		{
			DatasetName = datasetName;
			RecordCount = recordCount;
		}

		public string DatasetName { get; private set; }
		public long RecordCount { get; private set; }
	}

	/// <summary>
	/// What the service has changed after a sync count: the records and the dataset's count now.
	/// </summary>
	public class DatasetUpdates
	{
		public DatasetUpdates(string datasetName, List<Record> records, long syncCount, List<string> mergedDatasetNameList)
		{
			DatasetName = datasetName;
			Records = records;
			SyncCount = syncCount;
			MergedDatasetNameList = mergedDatasetNameList;
		}

		public string DatasetName { get; private set; }
		public List<Record> Records { get; private set; }
		public long SyncCount { get; private set; }
		public List<string> MergedDatasetNameList { get; private set; }
	}
}

namespace Amazon.CognitoSync.SyncManager.Internal
{
	public static class DatasetUtils
	{
		public const string UNKNOWN_IDENTITY_ID = "unknown";

		public static void ValidateDatasetName(string datasetName)
		{
			if (string.IsNullOrEmpty(datasetName) || datasetName.Length > 128 || datasetName.Any(c => !(char.IsLetterOrDigit(c) || "_.:-".IndexOf(c) >= 0)))
			{
				throw new ArgumentException("Invalid dataset name: " + datasetName);
			}
		}
	}

	/// <summary>
	/// The datasets on the device: identity, then dataset name, then its last sync count and records.
	/// </summary>
	public class SQLiteLocalStorage : IDisposable
	{
		public class LocalDataset
		{
			public long LastSyncCount;
			public Dictionary<string, Record> Records = new Dictionary<string, Record>();
		}

		readonly string path = Path.Combine(UnityEngine.Application.persistentDataPath, "CognitoSync.json");
		Dictionary<string, Dictionary<string, LocalDataset>> identities = new Dictionary<string, Dictionary<string, LocalDataset>>();

		public SQLiteLocalStorage()
		{
			if (File.Exists(path))
			{
				identities = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, LocalDataset>>>(File.ReadAllText(path));
			}
		}

		void Write()
		{
			File.WriteAllText(path, JsonConvert.SerializeObject(identities));
		}

		LocalDataset Get(string identityId, string datasetName)
		{
			Dictionary<string, LocalDataset> datasets;
			LocalDataset dataset;
			if (!identities.TryGetValue(identityId, out datasets) || !datasets.TryGetValue(datasetName, out dataset))
			{
				throw new InvalidOperationException("No dataset " + datasetName + " for " + identityId);
			}
			return dataset;
		}

		public void CreateDataset(string identityId, string datasetName)
		{
			if (!identities.ContainsKey(identityId))
			{
				identities[identityId] = new Dictionary<string, LocalDataset>();
			}
			if (!identities[identityId].ContainsKey(datasetName))
			{
				identities[identityId][datasetName] = new LocalDataset();
				Write();
			}
		}

		public void DeleteDataset(string identityId, string datasetName)
		{
			Dictionary<string, LocalDataset> datasets;
			if (identities.TryGetValue(identityId, out datasets) && datasets.Remove(datasetName))
			{
				if (datasets.Count == 0) identities.Remove(identityId);
				Write();
			}
		}

		public List<DatasetMetadata> GetDatasetMetadata(string identityId)
		{
			Dictionary<string, LocalDataset> datasets;
			if (!identities.TryGetValue(identityId, out datasets))
			{
				return new List<DatasetMetadata>();
			}
			return datasets.Select(p => new DatasetMetadata(p.Key, p.Value.Records.Count)).ToList();
		}

		/// <summary>
		/// Moves the datasets of one identity to another that has none.
		/// </summary>
		public void ChangeIdentityId(string oldIdentityId, string newIdentityId)
		{
			Dictionary<string, LocalDataset> datasets;
			if (identities.TryGetValue(oldIdentityId, out datasets) && !identities.ContainsKey(newIdentityId))
			{
				identities.Remove(oldIdentityId);
				identities[newIdentityId] = datasets;
				Write();
			}
		}

		public void WipeData()
		{
			identities.Clear();
			Write();
		}

		public Record GetRecord(string identityId, string datasetName, string key)
		{
			Record record;
			return Get(identityId, datasetName).Records.TryGetValue(key, out record) ? record : null;
		}

		public List<Record> GetRecords(string identityId, string datasetName)
		{
			return Get(identityId, datasetName).Records.Values.ToList();
		}

		public List<Record> GetModifiedRecords(string identityId, string datasetName)
		{
			return Get(identityId, datasetName).Records.Values.Where(r => r.IsModified).ToList();
		}

		/// <summary>
		/// A change made on the device: a null value removes the key. It is sent on the next sync.
		/// </summary>
		public void PutValue(string identityId, string datasetName, string key, string value)
		{
			var old = GetRecord(identityId, datasetName, key);
			Get(identityId, datasetName).Records[key] = new Record(key, value, old == null ? 0 : old.SyncCount, DateTime.UtcNow, string.Empty, DateTime.UtcNow, true);
			Write();
		}

		public void PutRecords(string identityId, string datasetName, List<Record> records)
		{
			var dataset = Get(identityId, datasetName);
			foreach (var record in records)
			{
				dataset.Records[record.Key] = record;
			}
			Write();
		}

		/// <summary>
		/// Stores what the service took, unless the record changed on the device meanwhile.
		/// </summary>
		public void ConditionallyPutRecords(string identityId, string datasetName, List<Record> records, List<Record> localRecords)
		{
			var dataset = Get(identityId, datasetName);
			foreach (var record in records)
			{
				var sent = localRecords.FirstOrDefault(r => r.Key == record.Key);
				Record now;
				dataset.Records.TryGetValue(record.Key, out now);
				if (sent == null || now == null || now.Value == sent.Value)
				{
					dataset.Records[record.Key] = record;
				}
			}
			Write();
		}

		public long GetLastSyncCount(string identityId, string datasetName)
		{
			return Get(identityId, datasetName).LastSyncCount;
		}

		public void UpdateLastSyncCount(string identityId, string datasetName, long lastSyncCount)
		{
			Get(identityId, datasetName).LastSyncCount = lastSyncCount;
			Write();
		}

		public void Dispose()
		{
		}
	}
}
