// Stand-in for the Unity engine: Time, Debug, Screen, Application, Input and GUILayout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    // Set by the start, as the player settings would.
    public static class Application
    {
        public static string companyName { get; set; } = "";
        public static string productName { get; set; } = "";
    }

    public enum KeyCode
    {
        A,
        D,
        W,
        UpArrow,
        LeftArrow,
        RightArrow
    }

    // Fed by the start: a key is held until released; GetKeyDown is true only in the frame it
    // went down.
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static void Press(KeyCode key)
        {
            if (held.Add(key)) pressed.Add(key);
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        internal static void BeginFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void Clear()
        {
            held.Clear();
            pressed.Clear();
            down.Clear();
        }
    }

    // Keeps the controls of the last OnGUI pass; Press makes the button with that text return
    // true in the next pass.
    public static class GUILayout
    {
        private static List<string> drawing = new List<string>();
        private static string requested, pressing;

        public static IReadOnlyList<string> LastControls { get; private set; } = new List<string>();

        public static void Press(string text)
        {
            requested = text;
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text)
        {
            drawing.Add("Label: " + text);
        }

        public static bool Button(string text)
        {
            drawing.Add("Button: " + text);
            if (text != pressing) return false;
            pressing = null;
            return true;
        }

        internal static void BeginPass()
        {
            drawing = new List<string>();
            pressing = requested;
            requested = null;
        }

        internal static void EndPass()
        {
            LastControls = drawing;
            pressing = null;
        }

        internal static void Clear()
        {
            LastControls = new List<string>();
            requested = null;
        }
    }
}
