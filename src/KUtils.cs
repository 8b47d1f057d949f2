using System.Collections;
using System.Text.Json;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// Small helpers for numbers, colours, strings and JSON tables.
    /// </summary>
    public static class KUtils
    {
        #region Number

        public static float ClampAbs1(float value)
        {
            return Mathf.Clamp(value, -1f, 1f);
        }

        /// <summary>
        /// Hue, saturation and value of the colour, each in 0..1.
        /// </summary>
        public static Vector3 RGBToHSV(Color color)
        {
            float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
            float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
            float delta = max - min;
            float h = 0f;
            if (delta > 0f)
            {
                if (max == color.r) h = (color.g - color.b) / delta;
                else if (max == color.g) h = 2f + (color.b - color.r) / delta;
                else h = 4f + (color.r - color.g) / delta;
                h /= 6f;
                if (h < 0f) h += 1f;
            }
            return new Vector3(h, max > 0f ? delta / max : 0f, max);
        }

        /// <summary>
        /// 0 when the text is not a whole number.
        /// </summary>
        public static int ToInt(string str)
        {
            int value;
            return int.TryParse(str, out value) ? value : 0;
        }

        /// <summary>
        /// 0 when the text is not a whole number.
        /// </summary>
        public static long ToLong(string str)
        {
            long value;
            return long.TryParse(str, out value) ? value : 0;
        }

        #endregion
        #region String

        public static bool IsNullOrEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsNullOrWhiteSpace(string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// Index of the n-th occurrence of value in str (n from 1), or -1 when there are fewer.
        /// </summary>
        public static int IndexOfCertain(string str, string value, int n)
        {
            int index = -1;
            for (int i = 0; i < n; i++)
            {
                index = str.IndexOf(value, index + 1, System.StringComparison.Ordinal);
                if (index < 0) return -1;
            }
            return index;
        }

        #endregion
        #region Hashtable

        /// <summary>
        /// The value as text, or defaultValue when the table or the key is missing.
        /// </summary>
        public static string GetString(Hashtable table, string key, string defaultValue)
        {
            if (table == null || table[key] == null) return defaultValue;
            return table[key].ToString();
        }

        public static int GetInt(Hashtable table, string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(table, key, null), out value) ? value : defaultValue;
        }

        public static Hashtable GetTable(Hashtable table, string key)
        {
            return table == null ? null : table[key] as Hashtable;
        }

        #endregion
    }

    public static class KJson
    {
        /// <summary>
        /// Parses a JSON object: objects become Hashtables, arrays ArrayLists, numbers long or
        /// double. Null when the text is not a JSON object.
        /// </summary>
        public static Hashtable ToJsonTable(string json)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return ToValue(doc.RootElement) as Hashtable;
                }
            }
            catch (JsonException)
            {
                KLog.LogError("KJson: not JSON: " + json);
                return null;
            }
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject()) table[property.Name] = ToValue(property.Value);
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray()) list.Add(ToValue(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    return element.TryGetInt64(out l) ? (object)l : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    public static class KLog
    {
        public static void Log(string msg)
        {
            Debug.Log(msg);
        }

        public static void LogError(string msg)
        {
            Debug.LogError(msg);
        }
    }
}

namespace Data
{
    /// <summary>
    /// Extension spellings of the KUtils helpers.
    /// </summary>
    public static class DataExtensions
    {
        public static long ToLong(this string str)
        {
            return Weltavex.KUtils.ToLong(str);
        }

        public static bool IsNullOrEmpty(this string str)
        {
            return Weltavex.KUtils.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Maps value from fromMin..fromMax onto toMin..toMax, optionally held within toMin..toMax.
        /// E.g. 0.5 from 0..1 onto 0.2..0.7 gives 0.45.
        /// </summary>
        public static float CalValueByLimit(this float value, float fromMin, float fromMax, float toMin, float toMax, bool clamp)
        {
            float t = (value - fromMin) / (fromMax - fromMin);
            if (clamp) t = Mathf.Clamp01(t);
            return toMin + (toMax - toMin) * t;
        }
    }
}
