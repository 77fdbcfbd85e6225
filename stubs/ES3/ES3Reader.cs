// Stand-in for Easy Save 3's ES3Reader (only what ES3Type_SaveData calls): reads the JSON that ES3Writer wrote.
using System.Collections.Generic;
using Newtonsoft.Json;
using ES3Types;

public class ES3Reader
{
	internal readonly JsonReader json;

	internal ES3Reader(JsonReader json) { this.json = json; }

	// The names of the current object's properties; each one's value must be read or skipped before the next.
	public IEnumerable<string> Properties
	{
		get
		{
			while (json.Read() && json.TokenType == JsonToken.PropertyName)
				yield return (string)json.Value;
		}
	}

	public T Read<T>()
	{
		json.Read();
		return ES3Writer.Serializer.Deserialize<T>(json);
	}

	public T Read<T>(ES3Type type)
	{
		json.Read();
		return (T)type.Read<T>(this);
	}

	public void Skip()
	{
		json.Read();
		json.Skip();
	}
}
