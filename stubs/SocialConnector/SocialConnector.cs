// Stand-in for the device's share sheet (outside code): it records what was shared.
using UnityEngine;

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static string LastText { get; private set; }
        public static string LastUrl { get; private set; }
        public static string LastImagePath { get; private set; }

        public static void Share(string text, string url, string textureUrl)
        {
            LastText = text;
            LastUrl = url;
            LastImagePath = textureUrl;
            Debug.Log("Share: " + text + " " + url + " " + textureUrl);
        }
    }
}
