using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the flashback text. Written by the Main issue.
/// </summary>
public class FlashBackManager : MonoBehaviour {

	void Awake () {
		ManagerList.FlashBackManager = this;
	}

	public IEnumerator setFlashText (string text) {
		yield break;
	}
}
