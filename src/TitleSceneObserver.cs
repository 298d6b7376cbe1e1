/*
 * Marks the title scene as active through a static Instance that SceneTransManager reads.
 */
using UnityEngine;

public class TitleSceneObserver : MonoBehaviour
{
    public static TitleSceneObserver Instance { get; private set; }
    
	void Start ()
	{
        Instance = this;
	}
	
	void Update ()
	{
	}

    void OnDestroy()
    {
        Instance = null;
    }
}
