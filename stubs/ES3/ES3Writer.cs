// Stand-in for Easy Save 3's ES3Writer (only what ES3Type_SaveData calls): writes JSON properties through Newtonsoft.Json.
using Newtonsoft.Json;
using ES3Types;

public class ES3Writer
{
	// Values of a type with an ES3Type go through it; the rest are written by Newtonsoft as they are.
	internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new ES3TypeConverter() } });

	internal readonly JsonWriter json;

	internal ES3Writer(JsonWriter json) { this.json = json; }

	public void WriteProperty(string name, object value)
	{
		json.WritePropertyName(name);
		Serializer.Serialize(json, value);
	}

	public void WriteProperty(string name, object value, ES3Type type)
	{
		json.WritePropertyName(name);
		type.Write(value, this);
	}
}
