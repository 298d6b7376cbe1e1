// Stand-in for the device's Android speech recognizer plugin (a Java class reached through AndroidJavaClass): no
// microphone is listened to. What the player says (the player's speech command) is what it hears: a recognition
// hands it over, or nothing, to the object and methods that the game set, through the engine's message.
using UnityEngine;

public class SpeechRecognizerPlugin
{
    static readonly SpeechRecognizerPlugin instance = new SpeechRecognizerPlugin();
    static string heard;

    string successObject, successMethod, failedObject, failedMethod;
    bool listening;

    public static SpeechRecognizerPlugin getInstance() { return instance; }

    /// <summary>The player speaks: heard now while listening, else by the next recognition. Empty text is silence.</summary>
    public static void Say(string text)
    {
        heard = text ?? string.Empty;
        if (instance.listening) instance.Hand();
    }

    public void setSuccessCallBackFunction(string objectName, string methodName) { successObject = objectName; successMethod = methodName; }

    public void setFailedCallBackFunction(string objectName, string methodName) { failedObject = objectName; failedMethod = methodName; }

    public void callStartRecognition()
    {
        listening = true;
        if (heard is not null) Hand();
    }

    public void callStopRecognition() { listening = false; }

    void Hand()
    {
        string text = heard;
        heard = null;
        listening = false;
        if (text.Length == 0) AndroidJavaObject.UnitySendMessage(failedObject, failedMethod, string.Empty);
        else AndroidJavaObject.UnitySendMessage(successObject, successMethod, text);
    }
}
