/*
 * Stores lists and dictionaries in PlayerPrefs as strings. Serialize runs BinaryFormatter into a
 * memory stream and Base64-encodes the bytes, and Deserialize reverses this, with
 * CollectionOnlyBinder deciding which types may be rebuilt. The Load methods return a new empty
 * collection when the key was never saved, so callers get a usable collection on first run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class PrefsUtility {

	public static void SaveList<T>(string key, List<T> value) {
		string serialized = Serialize<List<T>>(value);
		PlayerPrefs.SetString(key, serialized);
	}

	public static List<T> LoadList<T>(string key) {
		if (PlayerPrefs.HasKey(key)) {
			string serialized = PlayerPrefs.GetString(key);
			// The generic types must match those used when saving: a list saved as List<string>
			// and read as List<int> fails the cast in Deserialize.
			return Deserialize<List<T>>(serialized);
		}
		return new List<T>();
	}

	public static void SaveDict<Key, Value>(string key, Dictionary<Key, Value> value) {
		string serialized = Serialize<Dictionary<Key, Value>>(value);
		PlayerPrefs.SetString(key, serialized);
	}

	public static Dictionary<Key, Value> LoadDict<Key, Value>(string key) {
		if (PlayerPrefs.HasKey(key)) {
			string serialized = PlayerPrefs.GetString(key);
			return Deserialize<Dictionary<Key, Value>>(serialized);
		}
		return new Dictionary<Key, Value>();
	}

	public static string Serialize<T>(T obj) {
		BinaryFormatter formatter = new BinaryFormatter();
		MemoryStream stream = new MemoryStream();
		formatter.Serialize(stream, obj);
		return Convert.ToBase64String(stream.GetBuffer());
	}

	public static T Deserialize<T>(string str) {
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.Binder = new CollectionOnlyBinder();
		MemoryStream stream = new MemoryStream(Convert.FromBase64String(str));
		return (T)formatter.Deserialize(stream);
	}

	/// <summary>
	/// 保存データとして想定している型(基本型・文字列・ジェネリックコレクション)以外の復元を拒否する
	/// The game's own serializable types (the chat log, the diary) are saved data too.
	/// </summary>
	private sealed class CollectionOnlyBinder : SerializationBinder {
		/// <summary>
		/// Called for every type named in the stream, including nested and generic ones; throwing
		/// here makes the whole Deserialize call fail, so the caller gets no partial collection.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName) {
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !isAllowed(type)) {
				throw new SerializationException("Type not allowed: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Allows arrays of allowed types, primitives, strings, the game's own serializable types
		/// (DialogManager.LogJSON, NoteManager.Note) and the System.Collections.Generic types from
		/// the core library, recursing into generic arguments. For example
		/// Dictionary&lt;string,int&gt; passes and Dictionary&lt;string,object&gt; fails.
		/// </summary>
		private static bool isAllowed(Type type) {
			if (type.IsArray) {
				return isAllowed(type.GetElementType());
			}
			// Any serializable type from this game's assembly passes, whatever its namespace.
			if (type.Assembly == typeof(PrefsUtility).Assembly && type.IsSerializable) {
				return true;
			}
			if (type.IsPrimitive || type == typeof(string)) {
				return true;
			}
			// Only the core library's System.Collections.Generic types pass, and only when each
			// generic argument also passes, checked recursively.
			if (type.Namespace == "System.Collections.Generic" && type.Assembly == typeof(object).Assembly) {
				if (type.IsGenericType) {
					foreach (Type argument in type.GetGenericArguments()) {
						if (!isAllowed(argument)) {
							return false;
						}
					}
				}
				return true;
			}
			return false;
		}
	}
}
