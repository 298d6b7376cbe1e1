using UnityEngine;
using System.Globalization;
using System.Security;

/// <summary>
/// Builds the SSML by string concatenation; AddText escapes its text for XML, so a &lt; or &amp;
/// is sent as an entity.
/// </summary>
public class AITalkSsml
{
	private string SsmlString;
	private const string NewLine = "\n";

	public AITalkSsml()
	{
		SsmlString = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
		SsmlString += NewLine + "<speak version=\"1.1\">";
		SsmlString += NewLine;
	}

	public void StartSpeaker(string speaker)
	{
		SsmlString += string.Format("<voice name=\"{0}\">", speaker);
	}

	public void EndSpeaker()
	{
		SsmlString += "</voice>";
	}

	// pitch, rate, volume
	// 各要素
	// pitch: 0.0 ~2.0　 標準値：1　で話し方の声の高さを指定
	// range:　 0.0 ~ 2.0, 標準値も同じで強弱の幅を指定
	public void StartProsody(float pitch, float range, float rate, float volume)
	{
		// F1 rounds to one decimal, so pitch 1.04 becomes "1.0", with a dot in every culture.
		SsmlString += string.Format("<prosody pitch=\"{0}\" range=\"{1}\" rate=\"{2}\" volume=\"{3}\">",
			pitch.ToString("F1", CultureInfo.InvariantCulture), range.ToString("F1", CultureInfo.InvariantCulture), rate.ToString("F1", CultureInfo.InvariantCulture), volume.ToString("F1", CultureInfo.InvariantCulture));
	}


	public void EndProsody()
	{
		SsmlString += "</prosody>";
	}

	public void AddText(string text)
	{
		SsmlString += SecurityElement.Escape(text);
	}

	/// <summary>
	/// Closes speak; calling it twice adds a second closing tag. GetSsmlString returns the same
	/// string without adding anything.
	/// </summary>
	public string MakeSsml()
	{
		SsmlString += NewLine + "</speak>";

		return SsmlString;
	}

	public string GetSsmlString()
	{
		return SsmlString;
	}
}
