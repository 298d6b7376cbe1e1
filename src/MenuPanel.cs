using UnityEngine;

/// <summary>
/// The menu panel. Written by the Panels issue.
/// </summary>
public class MenuPanel : MonoBehaviour {

	public void SetScrollTop () { }
}
