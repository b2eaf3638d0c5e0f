// Stands in for the JSONObject library that the scripts read the portal's saved data with; System.Text.Json does the parsing.
using System.Text.Json;

public class JSONObject
{
	private readonly JsonElement element;

	public JSONObject(string json)
	{
		element = JsonDocument.Parse(json).RootElement;
	}

	private JSONObject(JsonElement element)
	{
		this.element = element;
	}

	// The value under key, null when the key is absent
	public JSONObject GetField(string key)
	{
		JsonElement value;
		return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) ? new JSONObject(value) : null;
	}

	public JSONObject this[string key]
	{
		get { return GetField(key); }
	}

	// The number, 0 when the value is none
	public float n
	{
		get { return element.ValueKind == JsonValueKind.Number ? element.GetSingle() : 0f; }
	}

	// The bool, false when the value is none
	public bool b
	{
		get { return element.ValueKind == JsonValueKind.True; }
	}
}
