// Stands in for the Voxel Busters Native Plugins' cloud key-value store (CloudServices). The
// "cloud" stands for a server, so it is the file cloud.json in a folder of its own that every device's
// data folder shares: GAME_CLOUD_PATH, else .game-cloud in the user's home. Initialise reads it,
// Synchronise writes the values to it, and both report success through their events a frame later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eCloudDataStoreValueChangeReason { }

    public class CloudServices
    {
        public delegate void KeyValueStoreDidInitialise(bool _success);
        public delegate void KeyValueStoreDidSynchronise(bool _success);
        public delegate void KeyValueStoreDidChangeExternally(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys);

        public static event KeyValueStoreDidInitialise KeyValueStoreDidInitialiseEvent;
        public static event KeyValueStoreDidSynchronise KeyValueStoreDidSynchroniseEvent;
        /// <summary>
        /// Nothing in this stub ever raises this event, so a change written by another device is
        /// seen only after a later Initialise rereads the file; the plugin raises it when values
        /// change remotely.
        /// </summary>
        public static event KeyValueStoreDidChangeExternally KeyValueStoreDidChangeExternallyEvent;

        bool initialised;
        Dictionary<string, object> values;

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_CLOUD_PATH");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-cloud");
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, "cloud.json");
            }
        }

        Dictionary<string, object> Values => values ??= Read();

        public void Initialise()
        {
            values = Read();
            NPFrames.Later(() => {
                initialised = true;
                Debug.Log("[Cloud] initialised, " + values.Count + " keys");
                KeyValueStoreDidInitialiseEvent?.Invoke(true);
            });
        }

        public bool IsInitialised() => initialised;

        public void Synchronise()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            NPFrames.Later(() => {
                Debug.Log("[Cloud] synchronised, " + Values.Count + " keys");
                KeyValueStoreDidSynchroniseEvent?.Invoke(true);
            });
        }

        public bool GetBool(string _key) => Values.TryGetValue(_key, out object v) && Convert.ToBoolean(v);
        public long GetLong(string _key) => Values.TryGetValue(_key, out object v) ? Convert.ToInt64(v) : 0;
        public double GetDouble(string _key) => Values.TryGetValue(_key, out object v) ? Convert.ToDouble(v) : 0;
        public string GetString(string _key) => Values.GetValueOrDefault(_key) as string;
        public IList GetList(string _key) => Values.GetValueOrDefault(_key) as IList;
        public IDictionary GetDictionary(string _key) => Values.GetValueOrDefault(_key) as IDictionary;

        public void SetBool(string _key, bool _value) => Values[_key] = _value;
        public void SetLong(string _key, long _value) => Values[_key] = _value;
        public void SetDouble(string _key, double _value) => Values[_key] = _value;
        public void SetString(string _key, string _value) => Values[_key] = _value;
        public void SetList(string _key, IList _value) => Values[_key] = _value;
        public void SetDictionary(string _key, IDictionary _value) => Values[_key] = _value;
        public void RemoveKey(string _key) => Values.Remove(_key);

        static Dictionary<string, object> Read()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, object>();
            }
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
            return (Dictionary<string, object>)ToValue(doc.RootElement);
        }

        static object ToValue(JsonElement _e) => _e.ValueKind switch
        {
            JsonValueKind.Object => _e.EnumerateObject().ToDictionary(p => p.Name, p => ToValue(p.Value)),
            JsonValueKind.Array => _e.EnumerateArray().Select(ToValue).ToList(),
            JsonValueKind.String => _e.GetString(),
            JsonValueKind.Number => _e.TryGetInt64(out long l) ? (object)l : _e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null,
        };
    }
}
