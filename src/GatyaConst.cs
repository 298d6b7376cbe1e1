/*
 * Shared strings for the draw screens: rank display texts that GatyaManager matches against,
 * draw-type keys, and display names for item types.
 */
using UnityEngine;
using System.Collections.Generic;

public class GatyaConst  {

	public const string RANK_NORMAL = "ゲット！";
	public const string RANK_RARE = "レア！";
	public const string RANK_SUPER_RARE = "激レア！！";
	public const string RANK_HIPER_RARE = "超劇レア！！！";

	public const string GATYA_TYPE_RARE = "rare";
	public const string GATYA_TYPE_NORMAL = "normal";
	public const string GATYA_TYPE_EVENT = "event";


	/// <summary>
	/// The third key is a literal rather than a constant; it equals a rank key in GatyaManager's
	/// rank table.
	/// </summary>
	public static Dictionary<string, string> ITEM_TYPE_NAME =new Dictionary<string, string>(){
		{GATYA_TYPE_NORMAL, "ノーマル"},
		{GATYA_TYPE_RARE, "レア"},
		{"geki_rare", "激レア"},
	};
}
