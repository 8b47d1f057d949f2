// Stand-in for Game Data Editor's runtime (the plug-in is not on this machine): items are read from
// Resources/<file>.json (item key -> fields with "_gdeSchema"); changed fields are kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace GameDataEditor
{
    public abstract class IGDEData
    {
        public string Key { get; set; }
        public abstract void LoadFromDict(string dataKey, Dictionary<string, object> dict);
    }

    public static class GDEDataManager
    {
        // Items in file order.
        static List<KeyValuePair<string, Dictionary<string, object>>> _Items = new List<KeyValuePair<string, Dictionary<string, object>>>();

        /// <summary>
        /// This stub reads the JSON file from disk under the program's base directory and ignores
        /// encrypted, whereas Game Data Editor loads its data file as a Unity Resources asset and
        /// decrypts it when encrypted is set.
        /// </summary>
        public static void Init(string dataFilePath, bool encrypted = false)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", dataFilePath + ".json");
            _Items.Clear();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty item in doc.RootElement.EnumerateObject())
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty field in item.Value.EnumerateObject())
                        dict[field.Name] = ToValue(field.Value);
                    _Items.Add(new KeyValuePair<string, Dictionary<string, object>>(item.Name, dict));
                }
            }
        }

        /// <summary>
        /// Items whose schema is T's name without the leading "GDE" and trailing "Data".
        /// </summary>
        public static List<T> GetAllItems<T>() where T : IGDEData, new()
        {
            string schema = typeof(T).Name;
            if (schema.StartsWith("GDE")) schema = schema.Substring(3);
            if (schema.EndsWith("Data")) schema = schema.Substring(0, schema.Length - 4);
            List<T> list = new List<T>();
            foreach (var item in _Items)
            {
                object s;
                if (item.Value.TryGetValue("_gdeSchema", out s) && (s as string) == schema)
                {
                    T t = new T();
                    t.Key = item.Key;
                    t.LoadFromDict(item.Key, item.Value);
                    list.Add(t);
                }
            }
            return list;
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        public static bool GetBool(string key, bool defVal)
        {
            return PlayerPrefs.GetInt(key, defVal ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool val)
        {
            PlayerPrefs.SetInt(key, val ? 1 : 0);
        }

        static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number:
                    int i;
                    if (e.TryGetInt32(out i)) return i;
                    return (float)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.String: return e.GetString();
                default: return null;
            }
        }
    }
}
