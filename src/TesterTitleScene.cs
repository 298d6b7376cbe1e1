using UnityEngine;
using UnityEngine.SceneManagement;

public class TesterTitleScene : MonoBehaviour {

	bool waitingServiceStateCheck = true;

	// Use this for initialization
	void Start () {


	}
	
	// Update is called once per frame
	void Update () {

		// Polls ServiceStateCheck.Test each frame and stops after its first true.
		if (waitingServiceStateCheck && ServiceStateCheck.Test() == true) {

			waitingServiceStateCheck = false;

		}

	}
}
