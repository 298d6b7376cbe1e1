/*
 * Loads scenes asynchronously with activation held back, then either activates them at once with a
 * flash or waits for MoveToPreparedScene. A single shared AsyncOperation field tracks the latest
 * load, so starting another load replaces the one that MoveToPreparedScene and the reserved-action
 * path act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneTransManager : MonoBehaviour 
{
    public enum SceneName
    {
        Main,
        Gacha,
        Title,
        NoScene
    }

    AsyncOperation async; // シーン遷移のためのオブジェクト

	void Awake()
	{
		// Only the first instance registers itself; later ones stay unregistered.
		if (ManagerList.SceneTransManager == null) {
			ManagerList.SceneTransManager = this;
		}
	}
	
	void Start () 
	{
	}
	
	void Update () 
	{
	}

    public SceneName GetActiveScene()
    {
        // The checks run in a fixed order, so if two observers exist, Main wins over Gacha and
        // Gacha over Title.
        if (MainSceneObserver.Instance != null) return SceneName.Main;
        if (GachaSceneObserver.Instance != null) return SceneName.Gacha;
        if (TitleSceneObserver.Instance != null) return SceneName.Title;

        return SceneName.NoScene;
    }

    public void MoveScene(string sceneName)
    {
        // Only this overload clears and stops speech before loading.
        ManagerList.SoundManager.ClearSpeechQueue();
        ManagerList.SoundManager.StopSpeak();
		StartCoroutine(loadSceneCoroutine( sceneName , true ));
	}

    public void MoveScene(string sceneName, LoadSceneMode mode)
    {
        StartCoroutine(loadSceneCoroutine( sceneName , true, mode ));
    }

    public void AddScene(string sceneName)
    {
        StartCoroutine(loadSceneCoroutine( sceneName , true, LoadSceneMode.Additive ));
    }

    public void PrepareScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        StartCoroutine(loadSceneCoroutine( sceneName, false, mode ));
    }

    public void MoveToPreparedScene()
    {
        // Releases the activation held back by a load started with PrepareScene.
        async.allowSceneActivation = true;
        ManagerList.PopupManager.Flash();
    }

    public void MoveSceneAndReserveAction(string sceneName, Action action)
    {
        StartCoroutine(MoveSceneAndReserveActionCoroutine(sceneName, action));
    }

    private IEnumerator MoveSceneAndReserveActionCoroutine(string sceneName, Action action)
    {
        yield return StartCoroutine(loadSceneCoroutine(sceneName, true));

        // After the load coroutine finishes, this polls every 0.1 seconds until the scene is done,
        // then runs the action in the new scene.
        while (!async.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        action();
    }
    
	private IEnumerator loadSceneCoroutine( string sceneName , bool loadSoon, LoadSceneMode mode = LoadSceneMode.Single )
	{
	    async = SceneManager.LoadSceneAsync(sceneName, mode);
		async.allowSceneActivation = false;
		// While activation is off, Unity's progress stops at 0.9, so this loop ends once loading
		// is complete but activation is still pending.
		while (async.progress < 0.9f) 
		{
			yield return new WaitForSeconds(0.0f);
		}
		// When loadSoon is false, the yield on async below waits until MoveToPreparedScene allows
		// activation.
		async.allowSceneActivation = loadSoon;
		yield return async;
		
		if (loadSoon){
			ManagerList.PopupManager.Flash();
		}
	}
}
