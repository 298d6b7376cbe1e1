/*
 * Drives the service information screen. On start it appends the app version and the user token to
 * the labels' existing text. Each link button stores a page address in WebViewManager.url and
 * loads the WebView scene with parent set to service_info, so the close button there returns here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ServiceInfoManager : MonoBehaviour {

	private Text versionText;
	private Text idText;
	
	public static string _termsOfService = "https://www.products.example/products/HitomiPLUS/tos/";
	public static string _privacyPolicy = "https://www.products.example/products/HitomiPLUS/privacy/";
	public static string _license = "https://www.products.example/products/HitomiPLUS/license/";
	public static string _contact = "https://api.gameservice.example/hitomi_game/hitomi_game/infos/ContactUs.php";

    public static string _tokusho = "https://www.products.example/products/HitomiPLUS/tokusho/";
    public static string _notification = "https://www.products.example/products/HitomiPLUS/precautions/";

	void Awake(){

		// Both lookups use GameObject.Find, so the VersionText and IdText objects must be active
		// in the scene at Awake.
		this.versionText = GameObject.Find ("VersionText").GetComponent<Text>();
		this.idText = GameObject.Find ("IdText").GetComponent<Text>();

	}

	// Use this for initialization
	void Start () {

		// Using += keeps whatever label text the scene already holds as a prefix.
		this.versionText.text += JsonStructList.AppVersion;
		this.idText.text += ManagerList.UserManager.UserToken;
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void setUrl(string _url){

		WebViewManager.url = _url;

	}

	public void TermsOfServiceClicked(){

		setUrl(_termsOfService); 
		loadWebView ();

	}

	public void PrivacyPlicyClicked(){
		
		setUrl(_privacyPolicy); 
		loadWebView ();
		
	}

	public void LicenseClicked(){
		
		setUrl(_license); 
		loadWebView ();
		
	}

	public void ContactCicked(){
		
		setUrl(_contact); 
		loadWebView ();
		
	}

	public void NotificationCicked(){
		
		setUrl(_notification); 
		loadWebView ();
		
	}

	public void BackButtonClicked(){

		SceneManager.LoadScene ("Main");

	}

	private void loadWebView(){

		// WebViewManager.CloseButtonClicked maps this value to Hide, which loads the ServiceInfo
		// scene.
		WebViewManager.parent = "service_info";
		SceneManager.LoadScene ("WebView");

	}

}
