/*
 * Registers the main scene through a static Instance and restarts the Main BGM. On destroy it
 * stops the music unless stopBgm is false, cancels any skill choices on screen, closes the choice
 * panel and clears Instance.
 */
using UnityEngine;

public class MainSceneObserver : MonoBehaviour {

    public static MainSceneObserver Instance{ get; private set; }

    public bool stopBgm = true;

	// Use this for initialization
	void Start () {
        Instance = this;
        BGMManager.GetInstance().Stop();
        BGMManager.Instance.Play(BGMManager.Type.Main);
	}
	
	// Update is called once per frame
	void Update () {
	}

    void OnDestroy()
    {
        if (stopBgm)
        {
            BGMManager.Instance.Stop();
        }
        if (SkillChoicesManager.Instance.IsShowing)
        {
            SkillChoicesManager.Instance.Cancel();
        }

        ManagerList.PopupManager.CloseChoicePanel();

        Instance = null;
    }
}
