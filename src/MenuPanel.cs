using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu panel: a scrolling list that opens at its top.
/// </summary>
public class MenuPanel : MonoBehaviour {

	public void SetScrollTop () {
		gameObject.transform.FindChild ("ItemList").GetComponent<ScrollRect> ().verticalNormalizedPosition = 1;
	}
}
