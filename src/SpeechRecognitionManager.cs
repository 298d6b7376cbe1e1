/*
 * Bridges the Android speech recognizer and the UI. Starting recognition lowers the BGM volume to
 * 0.01, and the success and failure handlers restore it to 0.15 and pass the final result, or an
 * empty string on failure, to UIManager.EndSpeechRecognition.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SpeechRecognitionManager : MonoBehaviour {
        private string resultString;

        private bool restartKey;

        private void Awake() {
                // Only the first instance registers in ManagerList, but every instance initializes
                // the Android plugin.
                if (ManagerList.SpeechRecognitionManager == null) {
                        ManagerList.SpeechRecognitionManager = this;
                }

                SpeechRecognizerAndroid.Initialize();
        }

        // Use this for initialization
        void Start () {
        
        }
	
        // Update is called once per frame
        void Update () {
        
        }

        public void StartSpeechRecognition() {
                BGMManager.Instance.SetVolume(0.01f);
                SpeechRecognizerAndroid.StartSpeechRecognition();
        }
        
        
        public void onGettingResult (string result) {
                resultString = result;
        }

        public void onSpeechRecognitionFailed() {
                BGMManager.Instance.SetVolume(0.15f);
                ManagerList.UIManager.EndSpeechRecognition(string.Empty);
        }

        public void onSpeechRecognitionEnd(string finalResult) {
                BGMManager.Instance.SetVolume(0.15f);
                ManagerList.UIManager.EndSpeechRecognition(finalResult);
        }

        /// <summary>
        /// Sets restartKey two seconds after the coroutine starts, and does nothing unless it is
        /// run through StartCoroutine.
        /// </summary>
        public IEnumerator setRestartKey(bool flag) {
                Debug.Log("SpeechRecognizer.setRestartKey()");
                yield return new WaitForSeconds(2f);
                restartKey = flag;
        }
}
