/*
 * Shows a web page in a WebViewObject overlay. Callers set the static url and parent before
 * loading the WebView scene, Start opens the page, and the close button picks the next scene from
 * parent.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WebViewManager : MonoBehaviour
{
	public static string url = "https://google.com";	public static string parent = "service_info";

	private static WebViewObject webViewObject;

    void Start()    {

		Show ();

    }

	public static void Show(){		
		
		webViewObject =	(new GameObject("WebViewObject")).AddComponent<WebViewObject>();
		
		webViewObject.Init(			
			(msg) =>			
			{				
				// A "clicked" message from the page hides the view without leaving the scene.
				if(msg.Equals("clicked")){

					webViewObject.SetVisibility(false);

				}
			}, 			
			false, 			
			"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53");
		
		webViewObject.LoadURL (url);
		
		// The bottom 150 units stay uncovered by the web view.
		webViewObject.SetMargins (0, 0, 0, 150);
		
		webViewObject.SetVisibility (true);

	}
	public static void Hide(){

		SceneManager.LoadScene ("ServiceInfo");

	}

    void Update()    {
        
    }

    public void BackButtonClicked(){
        
        webViewObject.GoBack ();

    }

    public void CloseButtonClicked(){

		// Any parent value other than these three leaves this scene open.
		if (WebViewManager.parent == "service_info") {			WebViewManager.Hide ();	} else if (WebViewManager.parent == "main") {			SceneManager.LoadScene ("Main");		} else if(WebViewManager.parent == "FirstRun"){			SceneManager.LoadScene ("FirstRun");		}
    }
}
