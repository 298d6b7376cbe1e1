using UnityEngine;

/// <summary>
/// The conversation log panel. Written by the Panels issue.
/// </summary>
public class LogPanel : MonoBehaviour {

	public void Initialize () { }
}
