/*
 * Calls the natively linked StartSpeechRecognition function, except when running in the macOS
 * editor.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SpeechRecognizerIos{
        [DllImport("__Internal")]
        private static extern void StartSpeechRecognition();

        public static void StartSpeechRecognition_(){
                Debug.Log ("StartSpeechRecognition");
                if (Application.platform != RuntimePlatform.OSXEditor) {
                        StartSpeechRecognition();
                }
        }
}
