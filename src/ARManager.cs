using UnityEngine;

/// <summary>
/// Only holds inspector values for capture size and frame rate.
/// </summary>
public class ARManager : MonoBehaviour {
    public int Width = 1920;
    public int Height = 1080;
    public int FPS = 30;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
