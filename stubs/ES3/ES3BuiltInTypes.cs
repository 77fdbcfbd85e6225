// Stand-in for Easy Save 3's built-in ES3Types (only the ones ES3Type_SaveData.cs names, plus Vector2 that PlayerSaveData holds).
using System;
using UnityEngine;

namespace ES3Types
{
	public class ES3Type_int : ES3Type
	{
		public static ES3Type Instance = null;
		public ES3Type_int() : base(typeof(int)) { Instance = this; }
		public override void Write(object obj, ES3Writer writer) { writer.json.WriteValue((int)obj); }
		public override object Read<T>(ES3Reader reader) { return Convert.ToInt32(reader.json.Value); }
	}

	public class ES3Type_float : ES3Type
	{
		public static ES3Type Instance = null;
		public ES3Type_float() : base(typeof(float)) { Instance = this; }
		public override void Write(object obj, ES3Writer writer) { writer.json.WriteValue((float)obj); }
		public override object Read<T>(ES3Reader reader) { return Convert.ToSingle(reader.json.Value); }
	}

	public class ES3Type_bool : ES3Type
	{
		public static ES3Type Instance = null;
		public ES3Type_bool() : base(typeof(bool)) { Instance = this; }
		public override void Write(object obj, ES3Writer writer) { writer.json.WriteValue((bool)obj); }
		public override object Read<T>(ES3Reader reader) { return (bool)reader.json.Value; }
	}

	public class ES3Type_string : ES3Type
	{
		public static ES3Type Instance = null;
		public ES3Type_string() : base(typeof(string)) { Instance = this; }
		public override void Write(object obj, ES3Writer writer) { writer.json.WriteValue((string)obj); }
		public override object Read<T>(ES3Reader reader) { return (string)reader.json.Value; }
	}

	public class ES3Type_Vector3 : ES3Type
	{
		public static ES3Type Instance = null;
		public ES3Type_Vector3() : base(typeof(Vector3)) { Instance = this; }

		public override void Write(object obj, ES3Writer writer)
		{
			var v = (Vector3)obj;
			writer.json.WriteStartObject();
			writer.WriteProperty("x", v.x, ES3Type_float.Instance);
			writer.WriteProperty("y", v.y, ES3Type_float.Instance);
			writer.WriteProperty("z", v.z, ES3Type_float.Instance);
			writer.json.WriteEndObject();
		}

		public override object Read<T>(ES3Reader reader)
		{
			var v = new Vector3();
			foreach (string name in reader.Properties)
			{
				if (name == "x") v.x = reader.Read<float>(ES3Type_float.Instance);
				else if (name == "y") v.y = reader.Read<float>(ES3Type_float.Instance);
				else if (name == "z") v.z = reader.Read<float>(ES3Type_float.Instance);
				else reader.Skip();
			}
			return v;
		}
	}

	public class ES3Type_Vector2 : ES3Type
	{
		public static ES3Type Instance = null;
		public ES3Type_Vector2() : base(typeof(Vector2)) { Instance = this; }

		public override void Write(object obj, ES3Writer writer)
		{
			var v = (Vector2)obj;
			writer.json.WriteStartObject();
			writer.WriteProperty("x", v.x, ES3Type_float.Instance);
			writer.WriteProperty("y", v.y, ES3Type_float.Instance);
			writer.json.WriteEndObject();
		}

		public override object Read<T>(ES3Reader reader)
		{
			var v = new Vector2();
			foreach (string name in reader.Properties)
			{
				if (name == "x") v.x = reader.Read<float>(ES3Type_float.Instance);
				else if (name == "y") v.y = reader.Read<float>(ES3Type_float.Instance);
				else reader.Skip();
			}
			return v;
		}
	}
}
