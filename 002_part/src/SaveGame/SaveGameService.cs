using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SaveGame
{
    /// <summary>
    /// Owns the two saves: the local one, which stays on the device, and the server one, which the
    /// cloud sync carries. Both are flat JSON objects in files under Application.persistentDataPath.
    /// </summary>
    public class SaveGameService
    {
        public enum SaveMode
        {
            LocalAndServer
        }

        private const string LocalFileName = "SaveLocal.json";
        private const string ServerFileName = "SaveServer.json";

        private static SaveGameService instance;

        private readonly List<ISaveable> saveables = new List<ISaveable>();

        public event Action LoadedMultiple = delegate { };

        /// <summary>
        /// Reads the local save at once, so the local loader is ready before any save load.
        /// </summary>
        private SaveGameService()
        {
            JObject local;
            TryRead(LocalFileName, out local);
            LocalLoader = SaveGameJsonLoader.FromJsonObject(local);
        }

        public static SaveGameService Instance
        {
            get { return instance ?? (instance = new SaveGameService()); }
        }

        public ILoader LocalLoader { get; private set; }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// The server save as last loaded or written: what the cloud sync carries.
        /// </summary>
        public JObject ServerJson { get; private set; }

        public void Register(ISaveable saveable)
        {
            saveables.Add(saveable);
        }

        /// <summary>
        /// Loads both saves into every registered saveable, then raises LoadedMultiple. Returns false,
        /// loading nothing, when a save exists but can't be read.
        /// </summary>
        public bool LoadUserData()
        {
            JObject local;
            JObject server;
            if (!TryRead(LocalFileName, out local) || !TryRead(ServerFileName, out server))
            {
                Debug.LogError("SaveGameService.LoadUserData: the save can't be read");
                return false;
            }

            LocalLoader = SaveGameJsonLoader.FromJsonObject(local);
            ServerJson = server;
            var serverLoader = SaveGameJsonLoader.FromJsonObject(server);
            foreach (var saveable in saveables)
            {
                saveable.CleanupBeforeOnLoad();
            }
            foreach (var saveable in saveables)
            {
                saveable.OnLoad(LocalLoader, serverLoader);
            }

            IsLoaded = true;
            LoadedMultiple();
            return true;
        }

        /// <summary>
        /// Writes both saves. Nothing is written before a load, or while saving is disabled unless
        /// ignoreSavingDisabled is set.
        /// </summary>
        public void SaveUserData(string reason, SaveMode mode = SaveMode.LocalAndServer, bool ignoreSavingDisabled = false)
        {
            if (!IsLoaded || Settings.Instance.LocalSave.IsSavingDisabled && !ignoreSavingDisabled)
            {
                Debug.Log("SaveGameService.SaveUserData skipped: " + reason);
                return;
            }

            var saverLocal = new SaveGameJsonSaver();
            var saverServer = new SaveGameJsonSaver();
            foreach (var saveable in saveables)
            {
                saveable.OnSave(saverLocal, saverServer);
            }

            Write(LocalFileName, saverLocal.Json);
            Write(ServerFileName, saverServer.Json);
            ServerJson = saverServer.Json;
            LocalLoader = SaveGameJsonLoader.FromJsonObject(saverLocal.Json);
            Debug.Log("SaveGameService.SaveUserData: " + reason);
        }

        /// <summary>
        /// Deletes both saves and loads the empty state. syncOff turns the cloud sync off for the next
        /// load through the one-shot "SyncOff" switch that Settings reads.
        /// </summary>
        public void Wipe(bool syncOff)
        {
            File.Delete(PathOf(LocalFileName));
            File.Delete(PathOf(ServerFileName));
            if (syncOff)
            {
                PlayerPrefs.SetInt("SyncOff", 1);
                PlayerPrefs.Save();
            }
            LoadUserData();
        }

        /// <summary>
        /// Takes a server save from elsewhere (the cloud sync) and loads it with the local one.
        /// </summary>
        public bool ApplyServerSave(JObject server)
        {
            Write(ServerFileName, server);
            return LoadUserData();
        }

        private static string PathOf(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        /// <summary>
        /// A missing file reads as an empty save; a file that isn't a JSON object fails.
        /// </summary>
        private static bool TryRead(string fileName, out JObject json)
        {
            json = new JObject();
            var path = PathOf(fileName);
            if (!File.Exists(path))
            {
                return true;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                {
                    json = JObject.Load(reader);
                }
                return true;
            }
            catch (JsonException e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        private static void Write(string fileName, JObject json)
        {
            File.WriteAllText(PathOf(fileName), json.ToString(Formatting.None));
        }
    }
}
