// Stand-in for Unity's IMGUI: GUILayout.Button is true in the frame the host presses its caption.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        public static bool Button(string text) { return pressed.Contains(text); }
    }
}
