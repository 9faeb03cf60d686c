using System.Collections.Generic;
using System.Text.Json;

public static class JsonSerializer
{
	/// <summary>
	/// A flat JSON object as name → value; non-string values keep their JSON text. Null when the
	/// text is not a JSON object.
	/// </summary>
	public static Dictionary<string, string> ToDictionary(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
				{
					return null;
				}
				Dictionary<string, string> dict = new Dictionary<string, string>();
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					dict[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
				return dict;
			}
		}
		catch (System.Exception)
		{
			return null;
		}
	}
}
