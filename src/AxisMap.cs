/*
 * Resolves the body-part objects of a layered 2D character in the scene and swaps their sprites to
 * build skins. Integer ids index two parallel name arrays: AxisName holds the scene object names
 * and AxisServerName holds a second naming in the same order. CreateDictionary walks the hierarchy
 * once and fills a static dictionary. GetBodyPart and the three skin setters all read that
 * dictionary, so CreateDictionary must run before any of them. The skin setters load textures from
 * Resources folders and rebuild limb sprites with fixed per-part pivots.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AxisMap {

	/// <summary>
	/// Each id is the position of its name in AxisName and AxisServerName. Neck is 11 although it
	/// sits between Body and Head in the hierarchy, so a new part has to be added at the same index
	/// in both arrays.
	/// </summary>
	public const int Hitomi = 0;
	public const int Body = 1;
	public const int Head = 2;
	public const int RightUpperArm = 3;
	public const int RightForeArm = 4;
	public const int LeftUpperArm = 5;
	public const int LeftForeArm = 6;
	public const int RightThigh = 7;
	public const int RightCalf = 8;
	public const int LeftThigh = 9;
	public const int LeftCalf = 10;
	public const int Neck = 11;

	/// <summary>
	/// These are the exact scene object names used by CreateDictionary's Find calls. GetBodyPartNum
	/// also searches this array, so matching is exact and case-sensitive.
	/// </summary>
	public static string[] AxisName = {"Hitomi", "Body", "Head", "RightUpperArm", "RightForeArm", "LeftUpperArm",
		"LeftForeArm", "RightThigh", "RightCalf", "LeftThigh", "LeftCalf", "Neck"};

	/// <summary>
	/// Only CreateDictionary fills this, and it is null until then. GetBodyPart catches only
	/// KeyNotFoundException, so a lookup made earlier throws NullReferenceException.
	/// </summary>
	static Dictionary<int, GameObject> AxisMapDictionary;


	/// <summary>
	/// Index i names the same part as in AxisName; for example, RightUpperArm (3) pairs with
	/// "RightShoulder". No member of this class reads it.
	/// </summary>
	public static string[] AxisServerName ={"All", "Body", "Head", "RightShoulder", "RightArm", "LeftShoulder", "LeftArm",
		                                "RightThighs", "RightLeg", "LeftThighs", "LeftLeg", "Neck"};


	/// <summary>
	/// Walks a fixed chain: Hitomi at scene level, Body under it, Neck under Body and Head under
	/// Neck. Each upper arm and thigh sits under Body, and each forearm and calf under its upper
	/// piece. GameObject.Find sees only active objects and FindChild returns null for a missing
	/// child, so a missing or renamed node throws on .gameObject. Each call builds a fresh
	/// dictionary, so calling it again does not hit Add's duplicate-key error.
	/// </summary>
	public static void CreateDictionary() {
		GameObject hitomi = GameObject.Find(AxisName[AxisMap.Hitomi]);
		GameObject body = hitomi.transform.FindChild(AxisName[AxisMap.Body]).gameObject;
		GameObject neck = body.transform.FindChild(AxisName[AxisMap.Neck]).gameObject;
		GameObject head = neck.transform.FindChild(AxisName[AxisMap.Head]).gameObject;
		GameObject rightUpperArm = body.transform.FindChild(AxisName[AxisMap.RightUpperArm]).gameObject;
		GameObject rightForeArm = rightUpperArm.transform.FindChild(AxisName[AxisMap.RightForeArm]).gameObject;
		GameObject leftUpperArm = body.transform.FindChild(AxisName[AxisMap.LeftUpperArm]).gameObject;
		GameObject leftForeArm = leftUpperArm.transform.FindChild(AxisName[AxisMap.LeftForeArm]).gameObject;
		GameObject rightThigh = body.transform.FindChild(AxisName[AxisMap.RightThigh]).gameObject;
		GameObject rightCalf = rightThigh.transform.FindChild(AxisName[AxisMap.RightCalf]).gameObject;
		GameObject leftThigh = body.transform.FindChild(AxisName[AxisMap.LeftThigh]).gameObject;
		GameObject leftCalf = leftThigh.transform.FindChild(AxisName[AxisMap.LeftCalf]).gameObject;

		AxisMapDictionary = new Dictionary<int, GameObject> ();

		AxisMapDictionary.Add (AxisMap.Hitomi, hitomi);
		AxisMapDictionary.Add (AxisMap.Body, body);
		AxisMapDictionary.Add (AxisMap.Neck, neck);
		AxisMapDictionary.Add (AxisMap.Head, head);
		AxisMapDictionary.Add (AxisMap.RightUpperArm, rightUpperArm);
		AxisMapDictionary.Add (AxisMap.RightForeArm, rightForeArm);
		AxisMapDictionary.Add (AxisMap.LeftUpperArm, leftUpperArm);
		AxisMapDictionary.Add (AxisMap.LeftForeArm, leftForeArm);
		AxisMapDictionary.Add (AxisMap.RightThigh, rightThigh);
		AxisMapDictionary.Add (AxisMap.RightCalf, rightCalf);
		AxisMapDictionary.Add (AxisMap.LeftThigh, leftThigh);
		AxisMapDictionary.Add (AxisMap.LeftCalf, leftCalf);

	}

	/// <summary>
	/// An id outside 0..11 is logged and returns null, so callers must check for null.
	/// </summary>
	public static GameObject GetBodyPart(int name) {
		try{
			return AxisMapDictionary[name];
		}catch(KeyNotFoundException e) {
			Debug.Log(e.ToString());
			return null;
		}
	}

	/// <summary>
	/// Linear search; an unknown name falls back to Body (1) instead of failing. For example,
	/// "Neck" gives 11 but "neck" gives 1.
	/// </summary>
	public static int GetBodyPartNum(string name) {
		for(int i = 0; i < AxisName.Length; i ++) {
			if(AxisName[i].Equals(name)) {
				return i;
			}
		}
		return AxisMap.Body;
	}
	/// <summary>
	/// Each asset is named after its part under "Hitomi/{skinName}/"; for example, the head texture
	/// of skin "X" loads from "Hitomi/X/Head".
	/// </summary>
	public static void SetHitomiSkin(string skinName) {
		string path = string.Format("Hitomi/{0}/", skinName);

		// Head uses bottom-centre (0.5, 0). Pivots are fractions of the texture size, so a 200x400
		// head pivots at pixel (100, 0).
		Vector2 bodyPivot = new Vector2(0.5f, 0f);

		// A 100x300 right upper arm with (0.9, 0.91) pivots at pixel (90, 273), near its top edge.
		Vector2 rightUpperArmPivot = new Vector2(0.9f, 0.91f);
		Vector2 rightForeArmPivot = new Vector2(0.84f, 0.95f);
		Vector2 leftUpperArmPivot = new Vector2(0.08f, 0.84f);
		Vector2 leftForeArmPivot = new Vector2(0.12f, 0.93f);

		Vector2 rightThighPivot = new Vector2(0.48f, 0.98f);
		Vector2 rightCalfPivot = new Vector2(0.27f, 0.98f);
		Vector2 leftThighPivot = new Vector2(0.5f, 0.94f);
		Vector2 leftCalfPivot = new Vector2(0.74f, 0.97f);

		// Body and Neck load ready-made Sprite assets, so their pivots come from import settings.
		// If an asset is missing, the 'as' cast yields null and that renderer shows no sprite.
		AxisMapDictionary[AxisMap.Body].GetComponent<SpriteRenderer>().sprite = Resources.Load(path + AxisName[AxisMap.Body], typeof(Sprite)) as Sprite;
		AxisMapDictionary[AxisMap.Neck].GetComponent<SpriteRenderer>().sprite = Resources.Load(path + AxisName[AxisMap.Neck], typeof(Sprite)) as Sprite;
		// If the texture is missing, this throws inside CreateHitomiSprite when it reads
		// texture.width.
		AxisMapDictionary[AxisMap.Head].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.Head], bodyPivot);
		AxisMapDictionary[AxisMap.RightUpperArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightUpperArm], rightUpperArmPivot);
		AxisMapDictionary[AxisMap.RightForeArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightForeArm], rightForeArmPivot);
		AxisMapDictionary[AxisMap.LeftUpperArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftUpperArm], leftUpperArmPivot);
		AxisMapDictionary[AxisMap.LeftForeArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftForeArm], leftForeArmPivot);
		AxisMapDictionary[AxisMap.RightThigh].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightThigh], rightThighPivot);
		AxisMapDictionary[AxisMap.RightCalf].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightCalf], rightCalfPivot);
		AxisMapDictionary[AxisMap.LeftThigh].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftThigh], leftThighPivot);
		AxisMapDictionary[AxisMap.LeftCalf].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftCalf], leftCalfPivot);
	}


	/// <summary>
	/// Same layout as SetHitomiSkin but with a fixed folder. The Neck renderer is not assigned
	/// here, so it keeps whatever sprite it already had.
	/// </summary>
	public static void SetJapaneseStyle() {
		string path = "Hitomi/Japanese3/";

		Vector2 bodyPivot = new Vector2(0.5f, 0f);

		Vector2 rightUpperArmPivot = new Vector2(0.9f, 0.91f);
		Vector2 rightForeArmPivot = new Vector2(0.84f, 0.95f);
		Vector2 leftUpperArmPivot = new Vector2(0.08f, 0.84f);
		Vector2 leftForeArmPivot = new Vector2(0.12f, 0.93f);

		Vector2 rightThighPivot = new Vector2(0.48f, 0.98f);
		Vector2 rightCalfPivot = new Vector2(0.27f, 0.98f);
		Vector2 leftThighPivot = new Vector2(0.5f, 0.94f);
		Vector2 leftCalfPivot = new Vector2(0.74f, 0.97f);


		AxisMapDictionary[AxisMap.Body].GetComponent<SpriteRenderer>().sprite = Resources.Load(path + AxisName[AxisMap.Body], typeof(Sprite)) as Sprite;
		AxisMapDictionary[AxisMap.Head].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.Head], bodyPivot);
		AxisMapDictionary[AxisMap.RightUpperArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightUpperArm], rightUpperArmPivot);
		AxisMapDictionary[AxisMap.RightForeArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightForeArm], rightForeArmPivot);
		AxisMapDictionary[AxisMap.LeftUpperArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftUpperArm], leftUpperArmPivot);
		AxisMapDictionary[AxisMap.LeftForeArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftForeArm], leftForeArmPivot);
		AxisMapDictionary[AxisMap.RightThigh].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightThigh], rightThighPivot);
		AxisMapDictionary[AxisMap.RightCalf].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightCalf], rightCalfPivot);
		AxisMapDictionary[AxisMap.LeftThigh].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftThigh], leftThighPivot);
		AxisMapDictionary[AxisMap.LeftCalf].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftCalf], leftCalfPivot);
	}

	/// <summary>
	/// The rect covers the whole texture, and the pivot is normalized to that rect.
	/// </summary>
	static Sprite CreateHitomiSprite(string fileName, Vector2 pivot) {
		Texture2D texture = Resources.Load(fileName, typeof(Texture2D)) as Texture2D;
		Rect rect = new Rect(0,0,texture.width,texture.height);
		return Sprite.Create(texture, rect , pivot);
	}

	/// <summary>
	/// Same as SetHitomiSkin with a fixed folder, Neck included.
	/// </summary>
	public static void SetGradationStyle() {
		string path = "Hitomi/Default/";

		Vector2 bodyPivot = new Vector2(0.5f, 0f);

		Vector2 rightUpperArmPivot = new Vector2(0.9f, 0.91f);
		Vector2 rightForeArmPivot = new Vector2(0.84f, 0.95f);
		Vector2 leftUpperArmPivot = new Vector2(0.08f, 0.84f);
		Vector2 leftForeArmPivot = new Vector2(0.12f, 0.93f);

		Vector2 rightThighPivot = new Vector2(0.48f, 0.98f);
		Vector2 rightCalfPivot = new Vector2(0.27f, 0.98f);
		Vector2 leftThighPivot = new Vector2(0.5f, 0.94f);
		Vector2 leftCalfPivot = new Vector2(0.74f, 0.97f);


		AxisMapDictionary[AxisMap.Body].GetComponent<SpriteRenderer>().sprite = Resources.Load(path + AxisName[AxisMap.Body], typeof(Sprite)) as Sprite;
		AxisMapDictionary[AxisMap.Neck].GetComponent<SpriteRenderer>().sprite = Resources.Load(path + AxisName[AxisMap.Neck], typeof(Sprite)) as Sprite;
		AxisMapDictionary[AxisMap.Head].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.Head], bodyPivot);
		AxisMapDictionary[AxisMap.RightUpperArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightUpperArm], rightUpperArmPivot);
		AxisMapDictionary[AxisMap.RightForeArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightForeArm], rightForeArmPivot);
		AxisMapDictionary[AxisMap.LeftUpperArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftUpperArm], leftUpperArmPivot);
		AxisMapDictionary[AxisMap.LeftForeArm].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftForeArm], leftForeArmPivot);
		AxisMapDictionary[AxisMap.RightThigh].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightThigh], rightThighPivot);
		AxisMapDictionary[AxisMap.RightCalf].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.RightCalf], rightCalfPivot);
		AxisMapDictionary[AxisMap.LeftThigh].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftThigh], leftThighPivot);
		AxisMapDictionary[AxisMap.LeftCalf].GetComponent<SpriteRenderer>().sprite = CreateHitomiSprite(path + AxisName[AxisMap.LeftCalf], leftCalfPivot);
	}

}
