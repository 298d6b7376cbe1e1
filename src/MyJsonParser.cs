/*
 * Turns JSON-like text into dictionaries of string lists by scanning the string, with no
 * tokenizer. Bracketed arrays, and in parseObjectContent also nested objects, are first swapped
 * for numbered placeholder words. The remaining text can then be split on commas and colons, and
 * each placeholder is swapped back for its saved text, with arrays of objects broken into one
 * entry per object. GetSurroundedIndex supplies the delimiter positions for those swaps.
 * GetBiggestSurroundedIndex finds outermost brace pairs so that parseObjectList can cut a run of
 * top-level objects apart before each one is parsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MyJsonParser
{
	/// <summary>
	/// Placeholder prefix for a saved array; the array's position in the saved list is appended, as
	/// in converted0.
	/// </summary>
	private const string Converted = "converted";
	/// <summary>
	/// Placeholder prefix for a saved nested object; because it also begins with Converted, value
	/// checks must test this prefix first.
	/// </summary>
	private const string ConvertedObject = "convertedObject";

	/// <summary>
	/// Parses one flat object whose values may be arrays and returns null when the text has no '['.
	/// Worked case: {"a":"1","b":[{"x":1},{"y":2}]} becomes a → [1] and b → [{"x":1}, {"y":2}].
	/// </summary>
	public static Dictionary<String, List<String>> ParseJsonList(string jsonString)
	{
		Dictionary<String, List<String>> resultDic = new Dictionary<String, List<String>>();

		List<int> startIndexList = new List<int>();
		List<int> endIndexList = new List<int>();
		List<string> convertedStringList = new List<string>();
		GetSurroundedIndex(jsonString, "[", "]", ref startIndexList, ref endIndexList);
		if (startIndexList.Count == 0)
		{
			return null;
		}


		string jsonStringConverted = jsonString;
		for (int i = 0; i < startIndexList.Count; i++)
		{
			// The i-th '[' is paired with the i-th ']', so each slice expects arrays that are
			// neither nested nor overlapping.
			string listString = jsonString.Substring(startIndexList[i], endIndexList[i] - startIndexList[i] + 1);
			convertedStringList.Add(listString);
			// Replace swaps every copy of the slice, so commas inside the array no longer split
			// the text below.
			jsonStringConverted = jsonStringConverted.Replace(listString, Converted + i);
		}

		int convertedStringIndex = 0;
		string[] contentSeparatedList = jsonStringConverted.Split(',');
		for (int i = 0; i < contentSeparatedList.Length; i++)
		{
			string[] key_valueSeparated = contentSeparatedList[i].Split(':');
			// Quotes are stripped everywhere, then the leading '{' of the first key and the
			// trailing '}' of the last value are removed, so {"a":"1" yields key a and value 1.
			string key = key_valueSeparated[0].Replace("\"", string.Empty);
			string value = key_valueSeparated[1].Replace("\"", string.Empty);
			key = key.Replace("{", string.Empty);
			value = value.Replace("}", string.Empty);



			List<string> value_list = new List<string>();

			if (value.StartsWith(Converted))
			{
				// Placeholders appear in the same order as the saved arrays, so this running
				// counter, not the number after the prefix, picks the entry.
				string realValue = convertedStringList[convertedStringIndex];
				List<int> valueStartIndexList = new List<int>();
				List<int> valueEndIndexList = new List<int>();
				// Each brace pair inside the array becomes one list entry; an array holding no
				// objects gives an empty list.
				GetSurroundedIndex(realValue, "{", "}", ref valueStartIndexList, ref valueEndIndexList);
				for (int j = 0; j < valueStartIndexList.Count; j++)
				{
					value_list.Add(realValue.Substring(valueStartIndexList[j], valueEndIndexList[j] - valueStartIndexList[j] + 1));
				}
				convertedStringIndex++;
			}
			else
			{
				value_list.Add(value);
			}

			// Dictionary.Add throws ArgumentException when a key repeats.
			resultDic.Add(key, value_list);
		}
		return resultDic;
	}

	// 全補正品を取得するための型変換も兼ねた
	public static List<Dictionary<String, List<String>>> ParseItemJsonListAll(string jsonString)
	{
		List<Dictionary<String, List<String>>> resultObjList = new List<Dictionary<String, List<String>>>();

		List<string> objectContentList = new List<string>();
		parseObjectList(jsonString, ref objectContentList);
		foreach (string objectContent in objectContentList)
		{
			Dictionary<String, List<String>> objectContentDic = new Dictionary<String, List<String>>();
			parseObjectContent(objectContent, ref objectContentDic);
			resultObjList.Add(objectContentDic);
		}

		return resultObjList;
	}

	// 単OBJ取得
	public static List<string> ParseItemJsonList(string jsonString)
	{
		List<string> objectContentList = new List<string>();
		parseObjectList(jsonString, ref objectContentList);
		return objectContentList;
	}

	/// <summary>
	/// Unlike ParseJsonList, this does not return null when the object contains no array.
	/// </summary>
	public static Dictionary<String, List<String>> ParseItemJson(string jsonString)
	{
		Dictionary<String, List<String>> objectContentDic = new Dictionary<String, List<String>>();
		parseObjectContent(jsonString, ref objectContentDic);
		return objectContentDic;
	}

	// JSON文字列から、一番外側のオブジェクトを舐めてリストを作る
	private static void parseObjectList(string jsonString, ref List<string> objectList)
	{
		List<int> startIndexList = new List<int>();
		List<int> endIndexList = new List<int>();
		GetBiggestSurroundedIndex(jsonString, "{", "}", ref startIndexList, ref endIndexList);

		for (int i = 0; i < startIndexList.Count; i++)
		{
			string objectJsonString = jsonString.Substring(startIndexList[i], endIndexList[i] - startIndexList[i] + 1);
			objectList.Add(objectJsonString);
		}
	}

	// 1オブジェクトのJSON文字列から　KVのディクショナリを作る
	private static void parseObjectContent(string content, ref Dictionary<String, List<String>> contentDic)
	{

		string jsonStringConverted = content;
		List<int> startIndexList = new List<int>();
		List<int> endIndexList = new List<int>();
		List<string> convertedStringList = new List<string>();
		List<string> convertedObjectStringList = new List<string>();
		GetSurroundedIndex(content, "[", "]", ref startIndexList, ref endIndexList);
		if (startIndexList.Count != 0)
		{
			for (int i = 0; i < startIndexList.Count; i++)
			{
				string listString = content.Substring(startIndexList[i], endIndexList[i] - startIndexList[i] + 1);
				convertedStringList.Add(listString);
				jsonStringConverted = jsonStringConverted.Replace(listString, Converted + i);
			}
		}

		if (jsonStringConverted.Contains(":{"))
		{
			startIndexList = new List<int>();
			endIndexList = new List<int>();
			// Matching ':{' finds only braces that open a value; the index is the colon, hence the
			// +1 below. Each match pairs with the next '}' in order, which expects nested objects
			// without inner braces.
			GetSurroundedIndex(jsonStringConverted, ":{", "}", ref startIndexList, ref endIndexList);
			// The indices are positions in the text before any object is replaced.
			string objectSource = jsonStringConverted;
			for (int i = 0; i < startIndexList.Count; i++)
			{
				int valueStartIndex = startIndexList[i] + 1;
				string objectString = objectSource.Substring(valueStartIndex, endIndexList[i] - valueStartIndex + 1);
				convertedObjectStringList.Add(objectString);
				// A value such as "o":{"k":1} becomes "o":convertedObject0, keeping its colon for
				// the split below.
				jsonStringConverted = jsonStringConverted.Replace(objectString, ConvertedObject + i);
			}
		}

		int convertedStringIndex = 0;
		int convertedObjStringIndex = 0;
		string[] contentSeparatedList = jsonStringConverted.Split(',');
		for (int i = 0; i < contentSeparatedList.Length; i++)
		{
			string[] key_valueSeparated = contentSeparatedList[i].Split(':');
			string key = key_valueSeparated[0].Replace("\"", string.Empty);
			string value = key_valueSeparated[1].Replace("\"", string.Empty);
			key = key.Replace("{", string.Empty);
			// A placeholder for the last value carries the outer '}' behind it; it is left alone
			// because the saved object text replaces the whole value.
			if (!value.StartsWith(ConvertedObject))
			{
				value = value.Replace("}", string.Empty);
			}

			List<string> value_list = new List<string>();

			// Tested before Converted, since convertedObject0 also starts with converted.
			if (value.StartsWith(ConvertedObject))
			{
				value_list.Add(convertedObjectStringList[convertedObjStringIndex]);
				convertedObjStringIndex++;
			}
			else if (value.StartsWith(Converted))
			{
				string realValue = convertedStringList[convertedStringIndex];

				// Arrays of scalars keep their brackets: [1,2] is stored as the single entry
				// [1,2].
				if (realValue.Contains("{") && realValue.Contains("}"))
				{// パラメータ内に{}が入ってる場合
					List<int> valueStartIndexList = new List<int>();
					List<int> valueEndIndexList = new List<int>();
					GetSurroundedIndex(realValue, "{", "}", ref valueStartIndexList, ref valueEndIndexList);
					for (int j = 0; j < valueStartIndexList.Count; j++)
					{
						value_list.Add(realValue.Substring(valueStartIndexList[j], valueEndIndexList[j] - valueStartIndexList[j] + 1));
					}
				}
				else
				{
					value_list.Add(realValue);
				}
				convertedStringIndex++;
			}
			else
			{
				value_list.Add(value);
			}

			contentDic.Add(key, value_list);
		}

	}

	/// <summary>
	/// Collects every position of separator1, then separately every position of separator2, each
	/// ascending and appended to the given lists. No nesting is matched and the lists may differ in
	/// length; for [a][b] it yields starts 0, 3 and ends 2, 5.
	/// </summary>
	private static void GetSurroundedIndex(string originalString, string separator1, string separator2, ref List<int> startIndexList, ref List<int> endIndexList)
	{
		int index = 0;
		while (index < originalString.Length)
		{
			int startIndex = originalString.IndexOf(separator1, index);
			if (startIndex == -1)
			{
				break;
			}
			startIndexList.Add(startIndex);
			index = startIndex + separator1.Length;
		}

		index = 0;
		while (index < originalString.Length)
		{
			int endIndex = originalString.IndexOf(separator2, index);
			if (endIndex == -1)
			{
				break;
			}
			endIndexList.Add(endIndex);
			index = endIndex + separator2.Length;
		}
	}

	// 一番外側の波かっこを判定する仕様
	private static void GetBiggestSurroundedIndex(string originalString, string separator1, string separator2, ref List<int> bigStartIndexList, ref List<int> bigEndIndexList)
	{
		int index = 0;
		List<int> startIndexList = new List<int>();
		List<int> endIndexList = new List<int>();


		while (index < originalString.Length)
		{
			int startIndex = originalString.IndexOf(separator1, index);
			if (startIndex == -1)
			{
				break;
			}
			startIndexList.Add(startIndex);
			index = startIndex + separator1.Length;
		}

		index = 0;
		while (index < originalString.Length)
		{
			int endIndex = originalString.IndexOf(separator2, index);
			if (endIndex == -1)
			{
				break;
			}
			endIndexList.Add(endIndex);
			index = endIndex + separator2.Length;
		}

		if (startIndexList.Count != endIndexList.Count)
		{
			Debug.Log("json struct error!!");
			return;
		}




		int startIndexListStep = 0;
		int endIndexListStep = 0;
		int foreStep = 0;
		// foreStep counts inner opening braces taken into the current span. Start 2 lies before
		// end 4, so the end moves to 5; start 6 lies after 5, so 0 to 5 is emitted and the start
		// pointer skips past 2.
		while (endIndexListStep < endIndexList.Count)
		{// 波かっこの終了を舐める
			if (startIndexListStep == startIndexList.Count - 1)
			{// the last opening brace has none after it, so it pairs with this closing brace
				bigStartIndexList.Add(startIndexList[startIndexListStep]);
				bigEndIndexList.Add(endIndexList[endIndexListStep]);
			}
			for (int nextStartIndex = startIndexListStep + 1; nextStartIndex < startIndexList.Count; nextStartIndex++)
			{// 各要素で波かっこの開始を舐める
				if (startIndexList[nextStartIndex] < endIndexList[endIndexListStep])
				{// 波かっこの開始がkeyならスキップ
					endIndexListStep++;
					foreStep++;
				}
				else
				{// 波かっこの開始がvalue波かっこなら終了
					bigStartIndexList.Add(startIndexList[startIndexListStep]);
					bigEndIndexList.Add(endIndexList[endIndexListStep]);
					startIndexListStep += foreStep;
					foreStep = 0;
					break;
				}

				// 直後に終了文字列がなければ終了
				if (nextStartIndex == startIndexList.Count - 1)
				{
					bigStartIndexList.Add(startIndexList[startIndexListStep]);
					bigEndIndexList.Add(endIndexList[endIndexListStep]);
					startIndexListStep += foreStep;
					foreStep = 0;
				}
			}

			// Both pointers step past the emitted pair to begin the next top-level object.
			startIndexListStep = startIndexListStep + 1;
			endIndexListStep++;
		}

	}




}
