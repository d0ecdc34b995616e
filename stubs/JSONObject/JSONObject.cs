// Stand-in for the org.json-style JSONObject library, reading with System.Text.Json.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
	static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

	readonly JsonElement element;

	public JSONObject(string json)
	{
		element = JsonDocument.Parse(json, options).RootElement;
	}

	JSONObject(JsonElement element)
	{
		this.element = element;
	}

	// A missing key or a JSON null gives the default of the asked type (null for objects, arrays and strings).
	bool Find(string key, out JsonElement value)
	{
		value = default(JsonElement);
		return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) && value.ValueKind != JsonValueKind.Null;
	}

	T Get<T>(string key, Func<JsonElement, T> convert)
	{
		JsonElement value;
		return Find(key, out value) ? convert(value) : default(T);
	}

	T[] GetArray<T>(string key, Func<JsonElement, T> convert)
	{
		JsonElement value;
		return Find(key, out value) ? value.EnumerateArray().Select(convert).ToArray() : null;
	}

	// Numbers, booleans and numeric strings convert into one another, as org.json's getters do.
	static string Text(JsonElement e)
	{
		return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
	}

	static double Double(JsonElement e)
	{
		return e.ValueKind == JsonValueKind.Number ? e.GetDouble() : double.Parse(Text(e), CultureInfo.InvariantCulture);
	}

	static long Long(JsonElement e)
	{
		long l;
		return long.TryParse(Text(e), NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : (long)Double(e);
	}

	static bool Boolean(JsonElement e)
	{
		return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? e.GetBoolean() : bool.Parse(Text(e));
	}

	static JSONObject Object(JsonElement e)
	{
		return new JSONObject(e);
	}

	public string GetString(string key) { return Get(key, Text); }
	public int GetInt(string key) { return Get(key, e => (int)Long(e)); }
	public long GetLong(string key) { return Get(key, Long); }
	public short GetShort(string key) { return Get(key, e => (short)Long(e)); }
	public float GetFloat(string key) { return Get(key, e => (float)Double(e)); }
	public bool GetBoolean(string key) { return Get(key, Boolean); }
	public JSONObject GetJSONObject(string key) { return Get(key, Object); }
	public JSONObject[] GetJSONArray(string key) { return GetArray(key, Object); }
	public string[] GetStringArray(string key) { return GetArray(key, Text); }
	public int[] GetIntArray(string key) { return GetArray(key, e => (int)Long(e)); }
	public long[] GetLongArray(string key) { return GetArray(key, Long); }
	public bool[] GetBooleanArray(string key) { return GetArray(key, Boolean); }
	public double[] GetDoubleArray(string key) { return GetArray(key, Double); }
}
