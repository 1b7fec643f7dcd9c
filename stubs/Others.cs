// A plain stand-in for TextMeshPro, Unity's scene management and Unity.Mathematics, not the real packages:
// only what the game's scripts call.
using System;

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    // The scripts import this namespace and call nothing in it.
    public static class SceneManager
    {
    }
}

namespace Unity.Mathematics
{
    public static class math
    {
        /// <summary>
        /// Throws if a &gt; b, unlike Unity's.
        /// </summary>
        public static float clamp(float x, float a, float b) => Math.Clamp(x, a, b);
        public static float round(float x) => (float)Math.Round(x);
    }
}
