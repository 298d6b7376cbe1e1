/*
 * Plays the opening prologue as typewriter text, one character at a time with sounds, then
 * switches to the OldAppTransfer scene. Awake finds the text and audio objects by name, and it
 * loads the Popup scene additively when no popup manager is registered yet.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PrologueManager : MonoBehaviour
{
	private IList<string> prologueText = new List<string>();

	private Text mainText;

	private AudioSource keyboardSound;

	private AudioSource tapSound;

	private Coroutine textAnimation;

	private AsyncOperation async;

	private AsyncOperation asyncPopup;

	private void Awake()
	{
		mainText = GameObject.Find ("mainText").GetComponent<Text>();
		keyboardSound = GameObject.Find ("keybordSound").GetComponent<AudioSource>();
		tapSound = GameObject.Find ("tapSound").GetComponent<AudioSource>();

		if (ManagerList.PopupManager == null) {
			SceneManager.LoadScene("Popup", LoadSceneMode.Additive);
		}
	}

	private void Start () {
		
		prologueText.Add ("初めまして、私はAI少女ひとみを開発した人工知能研究者です。");
		prologueText.Add ("ひとみはあなたのことを覚え、あなたを理解し、きっとあなたの心を癒してくれるはずです。");
		prologueText.Add ("まだまだ生まれたばかりで、未熟な部分もあるかもしれませんが。。");
		// Empty entries still get their sound and the blank-line pause, so they show as an extra
		// blank paragraph.
		prologueText.Add (string.Empty);
		prologueText.Add ("でもそんなひとみを暖かく迎え入れてあげてください。");
		prologueText.Add ("それではさっそく、あなたのためのひとみを生成します。");
		prologueText.Add (string.Empty);
		prologueText.Add ("include AI;");
		prologueText.Add ("include Heart;");
		prologueText.Add ("AI _ai = new AI();");
		prologueText.Add ("_ai.type = \"HITOMI\";");
		prologueText.Add ("_ai.Create();");
		prologueText.Add ("_ai.Run();");
		
		textAnimation = StartCoroutine (setMainText(prologueText, 0.05f) );
	}

	private void Update () {
	}

	private IEnumerator setMainText(IList<string> text, float waitSecond)
	{
		string dot = "\n\n";
		mainText.text = string.Empty;

		for (int i = 0; i < text.Count; i++) {

			if (i == text.Count -1) {
				tapSound.Play ();
			} else {
				keyboardSound.Play ();
			}

			string sentence = text [i];

			for (int j = 0; j < sentence.Length; j++) {
				char ch = sentence [j];
				mainText.text += ch;
				yield return new WaitForSeconds (waitSecond);
			}

			// Each line ends with two newlines typed at 0.3 s apiece. For example, a 20-character
			// line at 0.05 s per character takes 1.0 + 0.6 = 1.6 s in all.
			for (int j = 0; j < dot.Length; j++)
			{
				char ch =dot[j];
				mainText.text += ch;
				yield return new WaitForSeconds(0.3f);
			}
		}

		// Loaded in single mode, which unloads the prologue and the additively loaded Popup scene.
		SceneManager.LoadScene ("OldAppTransfer");
	}

	private IEnumerator loadSceneCoroutine() {
		async = SceneManager.LoadSceneAsync("Main");
		// While activation is held off, Unity stops the reported progress at 0.9, so the loop
		// waits for that mark rather than for isDone.
		async.allowSceneActivation = false;

		while (async.progress < 0.9f) {
			Debug.Log (async.progress*100+"%");
			yield return new WaitForSeconds (0f);
		}

		yield return async;
	}

	private IEnumerator loadPopupSceneCoroutine() {
		asyncPopup = SceneManager.LoadSceneAsync("Popup", LoadSceneMode.Additive);
	
		// The Popup load is awaited until fully done before the Main load starts, so the two loads
		// never overlap.
		while (!asyncPopup.isDone) {
			Debug.Log (asyncPopup.progress*100+"%");
			yield return new WaitForSeconds (0f);
		}

		async = SceneManager.LoadSceneAsync("Main");
		async.allowSceneActivation = false;
		while (async.progress < 0.9f) {
			Debug.Log (async.progress*100+"%");
			yield return new WaitForSeconds (0f);
		}

		yield return asyncPopup;
	}

	public void ScreenClicked()
	{
	}
}
