/*
 * Thin static wrappers over MiniJSON's Json.Deserialize and Serialize that cast the result to a
 * dictionary or list and log a warning when the result is null. Two test methods print the parsed
 * content of sample strings.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using MiniJSON;

public class JsonUtil {

	public JsonUtil() {

	}

	public static Dictionary<string, object> ToDictionary(string jsonstring) {

		// The as-cast yields null whenever the deserialized value is not a string-keyed
		// dictionary, such as a top-level array, so callers must check for null.
		Dictionary<string, object> obj = Json.Deserialize (jsonstring) as Dictionary<string, object>;

		if (obj == null) {	Debug.LogWarning ("Failed to load Json string to Dictionary [" + jsonstring + "]"); }
		
		return obj;

	}

	public static IList ToIList(string jsonstring) {

		// This is a direct cast, so a non-null result that is not a list, such as an object,
		// throws InvalidCastException instead of reaching the null check.
		IList obj = (IList)Json.Deserialize (jsonstring);
		
		if (obj == null) {	Debug.LogWarning ("Failed to load Json string to IList [" + jsonstring + "]"); }
		
		return  obj;
		
	}

	public static string[] IListToArray(IList il) {

		return IListToStringList (il).ToArray ();

	}

	public static List<string> IListToStringList(IList il) {

		List<string> obj = new List<string>();

		// Each element is cast to string, so a list holding numbers or nested objects throws
		// InvalidCastException.
		foreach (string s in il)

			obj.Add (s);

		return obj;
		
	}

	public static string Serialize(object obj) {

		return Json.Serialize (obj);

	}

	public static void TestToIList() {

		string json = "[{\"Key1\": \"Hello\",}," +

						"{\"Key2\": \"How are you\",}," +

						"]";


		IList il = ToIList (json);

		foreach (Dictionary<string, object> t in il) {

			foreach (KeyValuePair<string, object> p in t) {

				Debug.LogWarning (p.Key + " -> " + (string)p.Value);

			}

		}
		
	}


	public static void TestToDictionary() {

		string json = "{\"LineKey\": \"Hello\"," +
						"\"ListKey\": [\"listContent1\",\"listContent2\",]," +
						"\"DictKey\": {\"dictKey1\": \"dictValue1\",\"dictKey2\": \"dictValue2\",}" +
						"}";


		Debug.LogWarning (json);

		Dictionary<string, object> dic = ToDictionary (json);

		Debug.LogWarning (dic ["LineKey"]);

		IList ilist = (IList)dic ["ListKey"];

		string[] ary = IListToArray (ilist);

		foreach (string s in ary)
			Debug.LogWarning (s);

		Dictionary<string, object> dic2 = dic["DictKey"] as Dictionary<string, object>;

		foreach (KeyValuePair<string, object> pair in dic2) {

			Debug.LogWarning (pair.Key + " -> " + (string)pair.Value);

		}


	}

}
