// Stand-in for the device's Android speech recognizer plugin (a Java class reached through AndroidJavaClass): no
// microphone is listened to. A recognition hands over the text that the player's speech command gave it, or nothing,
// and calls back the object and methods the game set, through the engine's message.
using UnityEngine;

public class SpeechRecognizerPlugin
{
    public const string JavaClassName = "com.melvino.speechrecognitionlibrary.SpeechRecognizerPlugin";
    static readonly SpeechRecognizerPlugin instance = new SpeechRecognizerPlugin();

    /// <summary>What the player said for the next recognition; null when nothing was said.</summary>
    public static string Heard { get; set; }

    string successObject, successMethod, failedObject, failedMethod;

    public static SpeechRecognizerPlugin getInstance() { return instance; }

    public void setSuccessCallBackFunction(string objectName, string methodName) { successObject = objectName; successMethod = methodName; }

    public void setFailedCallBackFunction(string objectName, string methodName) { failedObject = objectName; failedMethod = methodName; }

    public void callStartRecognition()
    {
        string heard = Heard;
        Heard = null;
        if (string.IsNullOrEmpty(heard)) AndroidJavaObject.UnitySendMessage(failedObject, failedMethod, string.Empty);
        else AndroidJavaObject.UnitySendMessage(successObject, successMethod, heard);
    }

    public void callStopRecognition() { }
}
