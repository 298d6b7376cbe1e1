/*
 * Returns to the Main scene from the item list. The debug handlers have empty bodies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ItemListUIManager : MonoBehaviour
{

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	public void BackButtonClicked() 
	{
		// The scene is loaded by name and replaces the current one, so "Main" must be included in
		// the build.
		SceneManager.LoadScene("Main");
	}
	
	private void GetToggleInfo(){
		GameObject temp = GameObject.Find ("Content");
		RectTransform[] rts2 = temp.GetComponents<RectTransform>();

		foreach (RectTransform rt in rts2) {
		}
	}

	public void DebugButtonClicked() 
	{
	}

	public void DebugButton2Clicked() 
	{
	}
}
