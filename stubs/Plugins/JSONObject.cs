// Stand-in for the JSONObject plugin script: a JSON tree with paired keys/list, parsed with System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject {

    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public bool b;

    public JSONObject(Type t) {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY) {
            list = new List<JSONObject>();
        }
        if (t == Type.OBJECT) {
            keys = new List<string>();
        }
    }

    /// <summary>
    /// Malformed text throws a JsonException here; the plugin's own parser does not throw on bad
    /// input.
    /// </summary>
    public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) { }

    private JSONObject(JsonElement element) : this(typeOf(element.ValueKind)) {
        switch (type) {
            case Type.OBJECT:
                foreach (JsonProperty property in element.EnumerateObject()) {
                    AddField(property.Name, new JSONObject(property.Value));
                }
                break;
            case Type.ARRAY:
                foreach (JsonElement item in element.EnumerateArray()) {
                    list.Add(new JSONObject(item));
                }
                break;
            case Type.STRING: str = element.GetString(); break;
            case Type.NUMBER: n = element.GetSingle(); break;
            case Type.BOOL: b = element.GetBoolean(); break;
        }
    }

    private static Type typeOf(JsonValueKind kind) {
        switch (kind) {
            case JsonValueKind.Object: return Type.OBJECT;
            case JsonValueKind.Array: return Type.ARRAY;
            case JsonValueKind.String: return Type.STRING;
            case JsonValueKind.Number: return Type.NUMBER;
            case JsonValueKind.True:
            case JsonValueKind.False: return Type.BOOL;
            default: return Type.NULL;
        }
    }

    public int Count {
        get { return list == null ? -1 : list.Count; }
    }

    public void AddField(string name, string value) {
        JSONObject field = new JSONObject(Type.STRING);
        field.str = value;
        AddField(name, field);
    }

    /// <summary>
    /// This stub only accepts object nodes and adds a null child as is; the plugin turns other
    /// nodes into objects first and ignores a null obj.
    /// </summary>
    public void AddField(string name, JSONObject obj) {
        keys.Add(name);
        list.Add(obj);
    }

    public bool HasField(string name) {
        return keys != null && keys.Contains(name);
    }

    public JSONObject GetField(string name) {
        int index = keys == null ? -1 : keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public string Print() {
        StringBuilder builder = new StringBuilder();
        print(builder);
        return builder.ToString();
    }

    private void print(StringBuilder builder) {
        switch (type) {
            case Type.OBJECT:
                builder.Append('{');
                for (int i = 0; i < list.Count; i++) {
                    builder.Append(i > 0 ? "," : "").Append(JsonSerializer.Serialize(keys[i])).Append(':');
                    list[i].print(builder);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int i = 0; i < list.Count; i++) {
                    builder.Append(i > 0 ? "," : "");
                    list[i].print(builder);
                }
                builder.Append(']');
                break;
            case Type.STRING: builder.Append(JsonSerializer.Serialize(str)); break;
            case Type.NUMBER: builder.Append(n.ToString(CultureInfo.InvariantCulture)); break;
            case Type.BOOL: builder.Append(b ? "true" : "false"); break;
            default: builder.Append("null"); break;
        }
    }
}
