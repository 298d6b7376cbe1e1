/*
 * Gates the first launch: it goes straight to the Title scene when the stored first_run preference
 * equals 1, and otherwise shows the first view, whose terms and privacy buttons open the WebView
 * scene with FirstRun as the return target.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FirstRun : MonoBehaviour {

	private GameObject alert;
	private GameObject firstView;

	private string key = "first_run";

	void Awake(){

		// Lookups happen in Awake because GameObject.Find only returns active objects, and Start
		// deactivates both.
		this.alert = GameObject.Find("alert");
		this.firstView = GameObject.Find("firstView");
	}

	// Use this for initialization
	void Start () {
		
		this.firstView.SetActive (false);
		this.alert.SetActive (false);

		if (PlayerPrefs.GetInt (this.key, 0) == 1) {			
			SceneManager.LoadScene ("Title");
		} else {		
			this.firstView.SetActive (true);
		}

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void onUseOfTermsButtonClicked(){
		
		WebViewManager.url = ServiceInfoManager._termsOfService;
		WebViewManager.parent = "FirstRun";
		SceneManager.LoadScene ("WebView");
	}

	public void onPrivacyPolicyButtonClicked(){

		WebViewManager.url = ServiceInfoManager._privacyPolicy;
		WebViewManager.parent = "FirstRun";
		SceneManager.LoadScene ("WebView");

	}

	public void onAgreeClicked(){

		PlayerPrefs.Save ();
		SceneManager.LoadScene ("Prologue");

	}

	public void onDisAgreeClicked(){

		this.alert.SetActive (true);

	}

}
