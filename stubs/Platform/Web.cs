// Stand-in for the web launcher: logs the page the game would open in the browser.
using UnityEngine;

namespace Platform
{
    public static class Web
    {
        public static void Launch(string title, string url)
        {
            Debug.Log("web: " + title + " " + url);
        }
    }
}
