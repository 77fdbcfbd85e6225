// Stand-in for Easy Save 3's type machinery (only what ES3Type_SaveData.cs plugs into): ES3Type, ES3ObjectType,
// ES3ArrayType, ES3PropertiesAttribute, and the converter that lets Newtonsoft.Json write a type through its ES3Type.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ES3Types
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ES3PropertiesAttribute : Attribute
	{
		public readonly string[] members;
		public ES3PropertiesAttribute(params string[] members) { this.members = members; }
	}

	public abstract class ES3Type
	{
		static Dictionary<Type, ES3Type> types;

		public Type type;

		protected ES3Type(Type type)
		{
			this.type = type;
			if (types != null)
				types[type] = this;
		}

		public abstract void Write(object obj, ES3Writer writer);
		public abstract object Read<T>(ES3Reader reader);

		// Like Easy Save, every ES3Type of the game is made once (element types before array types).
		internal static ES3Type Get(Type type)
		{
			if (types == null)
			{
				types = new Dictionary<Type, ES3Type>();
				var found = new List<Type>();
				foreach (Type t in typeof(ES3Type).Assembly.GetTypes())
					if (typeof(ES3Type).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
						found.Add(t);
				found.Sort((a, b) => typeof(ES3ArrayType).IsAssignableFrom(a).CompareTo(typeof(ES3ArrayType).IsAssignableFrom(b)));
				foreach (Type t in found)
					Activator.CreateInstance(t);
			}
			ES3Type es3Type;
			// A type with no ES3Type class gives null here, where Easy Save builds a reflected
			// type for it instead.
			types.TryGetValue(type, out es3Type);
			return es3Type;
		}
	}

	public abstract class ES3ObjectType : ES3Type
	{
		protected ES3ObjectType(Type type) : base(type) { }

		protected abstract void WriteObject(object obj, ES3Writer writer);
		protected abstract void ReadObject<T>(ES3Reader reader, object obj);
		protected abstract object ReadObject<T>(ES3Reader reader);

		public override void Write(object obj, ES3Writer writer)
		{
			writer.json.WriteStartObject();
			WriteObject(obj, writer);
			writer.json.WriteEndObject();
		}

		public override object Read<T>(ES3Reader reader)
		{
			if (reader.json.TokenType == JsonToken.Null)
				return null;
			return ReadObject<T>(reader);
		}
	}

	public abstract class ES3ArrayType : ES3Type
	{
		readonly ES3Type elementType;

		protected ES3ArrayType(Type type, ES3Type elementType) : base(type) { this.elementType = elementType; }

		public override void Write(object obj, ES3Writer writer)
		{
			writer.json.WriteStartArray();
			foreach (object item in (IEnumerable)obj)
				elementType.Write(item, writer);
			writer.json.WriteEndArray();
		}

		public override object Read<T>(ES3Reader reader)
		{
			var items = new List<object>();
			while (reader.json.Read() && reader.json.TokenType != JsonToken.EndArray)
				items.Add(elementType.Read<object>(reader));
			Array array = Array.CreateInstance(elementType.type, items.Count);
			for (int i = 0; i < items.Count; i++)
				array.SetValue(items[i], i);
			return array;
		}
	}

	// Newtonsoft writes and reads every value whose type has an ES3Type (other than the plain ones) through it.
	internal class ES3TypeConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return !objectType.IsPrimitive && objectType != typeof(string) && ES3Type.Get(objectType) != null;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			ES3Type.Get(value.GetType()).Write(value, new ES3Writer(writer));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return ES3Type.Get(objectType).Read<object>(new ES3Reader(reader));
		}
	}
}
