/*
 * A static wrapper around a Java speech recognition plugin. Initialize fetches the plugin's
 * instance and registers its success and failure callbacks as the GameObject name "Sound" plus
 * method names. Initialize must run first, because the start and stop methods call the stored
 * instance.
 */
using UnityEngine;

public class SpeechRecognizerAndroid {

        private static AndroidJavaObject SpeechRecognitionPlugin;

        public static void Initialize() {
                // The using block disposes only the class handle; the instance stays in the static
                // field.
                using (var cls = new AndroidJavaClass ("com.melvino.speechrecognitionlibrary.SpeechRecognizerPlugin")) {
                        SpeechRecognitionPlugin = cls.CallStatic<AndroidJavaObject> ("getInstance");
                        //set call back method
                        SpeechRecognitionPlugin.Call("setSuccessCallBackFunction", new object[]{"Sound","onSpeechRecognitionEnd"});
                        SpeechRecognitionPlugin.Call("setFailedCallBackFunction", new object[]{"Sound","onSpeechRecognitionFailed"});
                }
        }

        //Called when push button
        public static void StartSpeechRecognition() {
                SpeechRecognitionPlugin.Call("callStartRecognition");
        }

        //Called when cansel button
        public static void StopSpeechRecognition() {
                SpeechRecognitionPlugin.Call("callStopRecognition");
        }

}
