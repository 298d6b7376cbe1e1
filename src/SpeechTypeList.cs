/*
 * Holds speech type names as string constants; most values match their names, but AndListen, AndQQ
 * and Questionnaire do not.
 */
using UnityEngine;

public static class SpeechTypeList {


	public const string Request	= "Request";
	public const string End     = "End";
	public const string Stop 	= "Stop";
	public const string Sleep 	= "Sleep";
	public const string News 	= "News";
	public const string TouchPanel = "TouchPanel";
	public const string Simple	= "Simple";
	public const string Filler	= "Filler";
	public const string AndListen	= "andListen";
	public const string AndQQ	= "andQQ";
	/// <summary>
	/// Inside this class, Debug refers to this constant, so UnityEngine.Debug would need its full
	/// name here.
	/// </summary>
	public const string Debug	= "Debug";
	public const string Error   = "Error";
	public const string Questionnaire		= "Question";

	public const string Part	= "Part";
	public const string HighVoice	= "HighVoice";
	public const string LowVoice	= "LowVoice";
	public const string FastVoice	= "FastVoice";
	public const string IntonedVoice	= "IntonedVoice";

}
