/*
 * Exposes the gacha scene's live observer through a static field that is set in Start and cleared
 * on destroy.
 */
using UnityEngine;

public class GachaSceneObserver : MonoBehaviour
{
    public static GachaSceneObserver Instance;

	void Start ()
    {
        Instance = this;

        Debug.LogWarning("Gacha scene started");
	}
	
	void Update ()
    {
	}

    void OnDestroy()
    {
        Instance = null;

        Debug.LogWarning("Gacha scene destroyed");
    }
}
