/*
 * Registers itself with SoundManager on construction, so ManagerList.SoundManager must already be
 * set, and logs each finished speech.
 */
using UnityEngine;

public class TestListener : ISpeechListener {

        public TestListener() {
                ManagerList.SoundManager.AddSpeechListener(this);
        }

        public void OnSpeechFinished() {
                Debug.Log("on speech finished from listener");
        }

}
