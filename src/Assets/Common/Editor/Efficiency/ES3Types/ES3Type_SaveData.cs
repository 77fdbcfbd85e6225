/*
 * Lets ES3 save and load a SaveData object as a set of named properties. WriteObject writes each
 * field under its own name, and passes the matching ES3Type for ints, floats, bools, strings and
 * the Vector3. On load, the reader-only ReadObject overload creates a new SaveData and hands it to
 * the filling overload, which matches the stored properties by name. ES3Type_SaveDataArray handles
 * SaveData arrays and reuses the static Instance that this type's constructor sets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ES3Types
{
	[UnityEngine.Scripting.Preserve]
	[ES3PropertiesAttribute(new string[] {"playerDatas", "playedCharNum", "camPos", "camTargetName", "isDungeon", "isHoldCamByDungeon", "scenes", "bgmName", "currentLife", "maxLife", "completedEvnets", "savedNpcs", "savedFo", "savedCrackIceTile", "savedWaterTile", "totalPlayTime", "lastSaveTime", "itemSaveDatas"})]
	public class ES3Type_SaveData : ES3ObjectType
	{
		// Set by the constructor, so it stays null until an ES3Type_SaveData has been created.
		// ES3Type_SaveDataArray reads it in its own constructor, so this type has to be built
		// first.
		public static ES3Type Instance = null;

		public ES3Type_SaveData() : base(typeof(SaveData)){ Instance = this; }

		protected override void WriteObject(object obj, ES3Writer writer)
		{
			var instance = (SaveData)obj;
			
			// Collection fields are written without an explicit ES3Type, so their type is resolved
			// from the value at write time. Scalar fields name their ES3Type.
			writer.WriteProperty("playerDatas", instance.playerDatas);
			writer.WriteProperty("playedCharNum", instance.playedCharNum, ES3Type_int.Instance);
			writer.WriteProperty("camPos", instance.camPos, ES3Type_Vector3.Instance);
			writer.WriteProperty("camTargetName", instance.camTargetName, ES3Type_string.Instance);
			writer.WriteProperty("isDungeon", instance.isDungeon, ES3Type_bool.Instance);
			writer.WriteProperty("isHoldCamByDungeon", instance.isHoldCamByDungeon, ES3Type_bool.Instance);
			writer.WriteProperty("scenes", instance.scenes);
			writer.WriteProperty("bgmName", instance.bgmName, ES3Type_string.Instance);
			writer.WriteProperty("currentLife", instance.currentLife, ES3Type_int.Instance);
			writer.WriteProperty("maxLife", instance.maxLife, ES3Type_int.Instance);
			writer.WriteProperty("completedEvnets", instance.completedEvnets);
			writer.WriteProperty("savedNpcs", instance.savedNpcs);
			writer.WriteProperty("savedFo", instance.savedFo);
			writer.WriteProperty("totalPlayTime", instance.totalPlayTime, ES3Type_float.Instance);
			writer.WriteProperty("lastSaveTime", instance.lastSaveTime, ES3Type_string.Instance);
			writer.WriteProperty("itemSaveDatas", instance.itemSaveDatas);
		}

		protected override void ReadObject<T>(ES3Reader reader, object obj)
		{
			var instance = (SaveData)obj;
			// Properties are matched by name, so their order in the saved data does not matter. A
			// field whose name is missing keeps the value already on the instance, such as the
			// default from new SaveData() in the other overload.
			foreach(string propertyName in reader.Properties)
			{
				switch(propertyName)
				{
					
					case "playerDatas":
						instance.playerDatas = reader.Read<System.Collections.Generic.List<System.Collections.Generic.List<PlayerSaveData>>>();
						break;
					case "playedCharNum":
						instance.playedCharNum = reader.Read<System.Int32>(ES3Type_int.Instance);
						break;
					case "camPos":
						instance.camPos = reader.Read<UnityEngine.Vector3>(ES3Type_Vector3.Instance);
						break;
					case "camTargetName":
						instance.camTargetName = reader.Read<System.String>(ES3Type_string.Instance);
						break;
					case "isDungeon":
						instance.isDungeon = reader.Read<System.Boolean>(ES3Type_bool.Instance);
						break;
					case "isHoldCamByDungeon":
						instance.isHoldCamByDungeon = reader.Read<System.Boolean>(ES3Type_bool.Instance);
						break;
					case "scenes":
						instance.scenes = reader.Read<System.Collections.Generic.List<System.String>>();
						break;
					case "bgmName":
						instance.bgmName = reader.Read<System.String>(ES3Type_string.Instance);
						break;
					case "currentLife":
						instance.currentLife = reader.Read<System.Int32>(ES3Type_int.Instance);
						break;
					case "maxLife":
						instance.maxLife = reader.Read<System.Int32>(ES3Type_int.Instance);
						break;
					case "completedEvnets":
						instance.completedEvnets = reader.Read<System.Collections.Generic.Dictionary<System.String, System.Int32>>();
						break;
					case "savedNpcs":
						instance.savedNpcs = reader.Read<System.Collections.Generic.List<NpcSaveData>>();
						break;
					case "savedFo":
						instance.savedFo = reader.Read<System.Collections.Generic.List<FieldObjectSaveData>>();
						break;
					case "totalPlayTime":
						instance.totalPlayTime = reader.Read<System.Single>(ES3Type_float.Instance);
						break;
					case "lastSaveTime":
						instance.lastSaveTime = reader.Read<System.String>(ES3Type_string.Instance);
						break;
					case "itemSaveDatas":
						instance.itemSaveDatas = reader.Read<System.Collections.Generic.List<ItemSaveData>>();
						break;
					case "savedCrackIceTile":
						
						break;
					case "savedWaterTile":
						
						break;
					// An unknown name has its value skipped, so the reader moves on to the next
					// property instead of reading this value as a name.
					default:
						reader.Skip();
						break;
				}
			}
		}
		
		// Builds a default SaveData, fills it through the overload above and returns the filled
		// instance.
		protected override object ReadObject<T>(ES3Reader reader)
		{
			var instance = new SaveData();
			ReadObject<T>(reader, instance);
			return instance;
		}

		static ES3Type_SaveData() {}
	}


	/// <summary>
	/// Serializes SaveData arrays, using ES3Type_SaveData.Instance as it stands when this
	/// constructor runs as the element type.
	/// </summary>
	public class ES3Type_SaveDataArray : ES3ArrayType
	{
		public static ES3Type Instance;

		public ES3Type_SaveDataArray() : base(typeof(SaveData[]), ES3Type_SaveData.Instance)
		{
			Instance = this;
		}
	}
}
