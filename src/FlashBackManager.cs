using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The flashback panel's text, typed out one character at a time.
/// </summary>
public class FlashBackManager : MonoBehaviour {

	private const float characterInterval = 0.1f;

	private Text flashText;

	void Awake () {
		ManagerList.FlashBackManager = this;
		flashText = transform.FindChild ("flashText").GetComponent<Text> ();
	}

	public IEnumerator setFlashText (string text) {
		flashText.text = string.Empty;
		foreach (char c in text) {
			flashText.text += c;
			yield return new WaitForSeconds (characterInterval);
		}
	}
}
