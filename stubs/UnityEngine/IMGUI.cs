// Stands in for the Unity engine: immediate-mode GUI calls draw nothing.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color contentColor { get; set; } = Color.white;
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        /// <summary>Returns the scroll position unchanged: nothing scrolls.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
