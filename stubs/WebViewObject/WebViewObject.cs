// Stand-in for the device's web view plugin (outside code): nothing is shown. It keeps the loaded URL and its
// history, Init's callback, the margins and the visibility, and logs what it shows.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public readonly List<string> History = new List<string>();
    public string Url { get { return History.Count == 0 ? null : History[History.Count - 1]; } }
    public bool Visible { get; private set; }
    public Action<string> Callback { get; private set; }

    public void Init(Action<string> cb, bool transparent, string ua) { Callback = cb; }

    public void LoadURL(string url)
    {
        History.Add(url);
        Debug.Log("WebView shows " + url);
    }

    public void SetMargins(int left, int top, int right, int bottom) { }

    public void SetVisibility(bool v)
    {
        Visible = v;
        Debug.Log("WebView " + (v ? "shown" : "hidden"));
    }

    public void GoBack()
    {
        if (History.Count < 2) return;
        History.RemoveAt(History.Count - 1);
        Debug.Log("WebView back to " + Url);
    }
}
