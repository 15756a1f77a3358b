// Stand-in for Unity's JsonUtility: the serialized fields of an object to and from compact JSON,
// by the serializer's rules (see Serialization.cs); Object references are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj, obj.GetType(), 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        // Sets the fields that the JSON names; the others keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            JsonDocument document;
            try { document = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, nameof(json), e); }
            using (document)
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.", nameof(json));
                ReadObject(document.RootElement, objectToOverwrite, objectToOverwrite.GetType());
            }
        }

        private static bool Skipped(Type t)
        {
            Type element = Serial.ElementOf(t);
            return Serial.KindOf(element ?? t) == Serial.Kind.Reference;
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Serial.Fields(type))
            {
                if (Skipped(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type t, int depth)
        {
            switch (Serial.KindOf(t))
            {
                case Serial.Kind.Composite:
                    // Unity has no null for these: a missing one is written with its defaults.
                    if (value == null && depth < MaxDepth) value = Serial.Create(t);
                    if (value == null) { w.WriteStartObject(); w.WriteEndObject(); }
                    else WriteObject(w, value, t, depth + 1);
                    return;
                case Serial.Kind.List:
                    w.WriteStartArray();
                    if (value is IEnumerable items)
                    {
                        Type element = Serial.ElementOf(t);
                        foreach (object item in items) WriteValue(w, item, element, depth + 1);
                    }
                    w.WriteEndArray();
                    return;
            }
            switch (value)
            {
                case null: w.WriteStringValue(""); break; // a null string
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case Enum e: w.WriteNumberValue(Convert.ToInt64(e, CultureInfo.InvariantCulture)); break;
                case float f when float.IsFinite(f): w.WriteNumberValue(f); break;
                case double d when double.IsFinite(d): w.WriteNumberValue(d); break;
                case float f: w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture)); break;
                case double d: w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture)); break;
                case ulong u: w.WriteNumberValue(u); break;
                case char c: w.WriteNumberValue((int)c); break;
                default: w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture)); break;
            }
        }

        private static void ReadObject(JsonElement json, object target, Type type)
        {
            var byName = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in Serial.Fields(type)) byName[f.Name] = f;
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (!byName.TryGetValue(property.Name, out FieldInfo f) || Skipped(f.FieldType)) continue;
                if (TryRead(property.Value, f.FieldType, f.GetValue(target), out object value)) f.SetValue(target, value);
            }
        }

        // Reads a value of type t; false when the JSON does not fit (the field is then kept).
        private static bool TryRead(JsonElement json, Type t, object current, out object value)
        {
            value = null;
            switch (Serial.KindOf(t))
            {
                case Serial.Kind.Composite:
                    if (json.ValueKind != JsonValueKind.Object) return false;
                    value = current ?? Serial.Create(t);
                    ReadObject(json, value, t);
                    return true;
                case Serial.Kind.List:
                {
                    if (json.ValueKind != JsonValueKind.Array) return false;
                    Type element = Serial.ElementOf(t);
                    var list = (IList)Serial.Create(t);
                    foreach (JsonElement item in json.EnumerateArray())
                    {
                        list.Add(TryRead(item, element, null, out object read) ? read : Default(element));
                    }
                    value = list;
                    return true;
                }
                case Serial.Kind.Value:
                    return TryReadValue(json, t, out value);
                default:
                    return false;
            }
        }

        private static bool TryReadValue(JsonElement json, Type t, out object value)
        {
            value = null;
            if (t == typeof(string))
            {
                if (json.ValueKind != JsonValueKind.String) return false;
                value = json.GetString();
                return true;
            }
            if (t == typeof(bool))
            {
                if (json.ValueKind != JsonValueKind.True && json.ValueKind != JsonValueKind.False) return false;
                value = json.GetBoolean();
                return true;
            }
            if (t == typeof(float) || t == typeof(double))
            {
                double d;
                if (json.ValueKind == JsonValueKind.Number) d = json.GetDouble();
                else if (json.ValueKind != JsonValueKind.String || !double.TryParse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
                value = t == typeof(float) ? (object)(float)d : d;
                return true;
            }
            if (json.ValueKind != JsonValueKind.Number) return false;
            try
            {
                if (t.IsEnum) value = Enum.ToObject(t, json.GetInt64());
                else if (t == typeof(ulong)) value = json.GetUInt64();
                else if (json.TryGetInt64(out long whole)) value = Convert.ChangeType(whole, t, CultureInfo.InvariantCulture);
                else value = Convert.ChangeType(json.GetDouble(), t, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                return false;
            }
        }

        private static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;
    }
}
