// Stand-in for the Unity engine (UnityEngine core and IMGUI): the members that src/ calls.
// Nothing is rendered: what a repaint pass draws is kept by PlayerLoop as the stand-in's screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes;
using Il2CppInterop.Runtime.InteropTypes.Arrays;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        /// <summary>Every object of the scene, in the order the host created them.</summary>
        internal static readonly List<Object> All = new();

        public Object() => All.Add(this);

        /// <summary>
        /// This stub returns every Object created so far that is of the given type, in creation
        /// order; Unity returns only loaded, active objects and promises no order.
        /// </summary>
        public static Il2CppReferenceArray<Object> FindObjectsOfType(Type type) => new(All.Where(type.IsInstanceOfType).ToArray());
    }

    public class MonoBehaviour : Object
    {
        public MonoBehaviour(IntPtr ptr) { }
    }

    public class Transform
    {
        public Vector3 position;
    }

    /// <summary>An orthographic camera.</summary>
    public class Camera : Object
    {
        public float orthographicSize = 5f;
        public Transform transform { get; } = new();
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// This stub gives the first Camera created, whereas Unity gives the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera? main => All.OfType<Camera>().FirstOrDefault();

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float height = 2f * orthographicSize;
            return new Vector3((p.x - c.x) / (height * aspect) * Screen.width + Screen.width / 2f,
                (p.y - c.y) / height * Screen.height + Screen.height / 2f, p.z - c.z);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);

        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
        public override string ToString() => FormattableString.Invariant($"({x:0.#}, {y:0.#}, {width:0.#}, {height:0.#})");
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color white => new(1f, 1f, 1f);
        public static Color black => new(0f, 0f, 0f);
        public override string ToString() => FormattableString.Invariant($"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})");
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static Vector2 zero => new(0f, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    }

    public struct Vector3Int
    {
        public int x, y, z;

        public Vector3Int(int x, int y, int z) => (this.x, this.y, this.z) = (x, y, z);
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Round(float f) => MathF.Round(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    }

    public static class Time
    {
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// In this stub the value only moves when a frame advances it, unlike Unity, where
        /// realtimeSinceStartup keeps running within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum SystemLanguage { English, French }

    public static class Application
    {
        /// <summary>The language of the machine, as the player set it.</summary>
        public static SystemLanguage systemLanguage { get; set; } =
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? SystemLanguage.French : SystemLanguage.English;
    }

    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, ScrollWheel, Repaint, Used }

    public enum KeyCode { None, Backspace, Return, KeypadEnter, Escape }

    public class Event
    {
        public static Event? current { get; set; }
        public EventType type;
        public Vector2 mousePosition;
        public int button;
        public KeyCode keyCode;
        public char character;
        public Vector2 delta;

        public void Use() => type = EventType.Used;
    }

    public enum FontStyle { Normal, Bold }

    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }

    public class Texture2D
    {
        private readonly int _width;
        private readonly Color[] _pixels;

        public Texture2D(int width, int height) => (_width, _pixels) = (width, new Color[width * height]);

        public static Texture2D whiteTexture { get; } = new(1, 1) { _pixels = { [0] = Color.white } };

        public void SetPixel(int x, int y, Color color) => _pixels[y * _width + x] = color;
        /// <summary>
        /// This stub's Apply does nothing, while Unity's uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D? background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool richText;
        public GUIStyleState normal { get; set; } = new();
    }

    public class GUISkin
    {
        public GUIStyle box = new() { alignment = TextAnchor.MiddleCenter, richText = true };
        public GUIStyle label = new() { richText = true };
    }

    /// <summary>Immediate-mode GUI: each call is kept on the stand-in's screen during a repaint.</summary>
    public static class GUI
    {
        private static readonly Stack<Rect> Groups = new();

        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new();

        /// <summary>
        /// These ignore the style, unlike Unity, which draws with it; only the kind, rect,
        /// GUI.color and text are kept.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Draw("Label", position, text);
        public static void Box(Rect position, string text) => Draw("Box", position, text);
        public static void Box(Rect position, string text, GUIStyle style) => Draw("Box", position, text);

        /// <summary>Later drawing and the mouse position are relative to the group's corner.</summary>
        public static void BeginGroup(Rect position)
        {
            Groups.Push(position);
            // This stub only offsets later drawing and the current event's mouse position, whereas
            // Unity also clips drawing to the group.
            Move(-position.x, -position.y);
        }

        public static void EndGroup()
        {
            Rect position = Groups.Pop();
            Move(position.x, position.y);
        }

        private static void Move(float dx, float dy)
        {
            if (Event.current is { } e) e.mousePosition = new Vector2(e.mousePosition.x + dx, e.mousePosition.y + dy);
        }

        private static void Draw(string kind, Rect r, string text)
        {
            if (Event.current?.type != EventType.Repaint) return;
            foreach (Rect g in Groups)
            {
                r.x += g.x;
                r.y += g.y;
            }
            // Unity draws disabled controls faded.
            Color tint = enabled ? color : new Color(color.r, color.g, color.b, color.a / 2f);
            PlayerLoop.Screen.Add(new Drawn(kind, r, tint, text));
        }
    }
}
