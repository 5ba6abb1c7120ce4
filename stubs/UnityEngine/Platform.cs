// Stand-in for UnityEngine's Screen, Input, Cursor and QualitySettings: plain state the host sets.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static Resolution[] resolutions = { currentResolution };
        public static void SetResolution(int w, int h, bool full)
        {
            width = w; height = h; fullScreen = full;
            currentResolution = new Resolution { width = w, height = h, refreshRate = currentResolution.refreshRate };
        }
    }

    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        // left, right, middle
        public static bool[] mouseButtons = new bool[3];
        public static bool GetMouseButton(int button) => button >= 0 && button < mouseButtons.Length && mouseButtons[button];
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
        static int level;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }
}
