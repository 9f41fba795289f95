// A stand-in for Unity's engine, not Unity: plain rendering (sprites, text, lines, an orthographic
// camera), sound written to the console, and IMGUI controls recorded for the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { bounds = new Bounds(new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)) };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class MeshRenderer : Component
    {
        /// <summary>For a TextMesh on the same object, a quarter unit wide a character.</summary>
        public Bounds bounds => new Bounds(new Vector3((GetComponent<TextMesh>()?.text.Length ?? 0) * 0.25f, 0.5f, 0));
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    /// <summary>An orthographic camera looking along +z from its transform's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (point.x - Screen.width / 2f) * UnitsPerPixel, c.y + (point.y - Screen.height / 2f) * UnitsPerPixel, c.z + point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 c = transform.position;
            return new Vector3((point.x - c.x) / UnitsPerPixel + Screen.width / 2f, (point.y - c.y) / UnitsPerPixel + Screen.height / 2f, point.z - c.z);
        }
    }

    public class AudioClip : Object { }

    /// <summary>The stand-in's speaker writes each sound's name on the console.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound " + clip.name);
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string styleFormat) =>
            styles.TryGetValue(styleFormat, out GUIStyle style) ? style : styles[styleFormat] = new GUIStyle();
    }

    public static class GUI
    {
        static GUISkin current;
        static readonly GUISkin DefaultSkin = new GUISkin();

        /// <summary>Stand-in only: the controls drawn in the last frame, which the host shows and clicks.</summary>
        public static readonly List<(string Kind, Rect Rect, string Text)> Controls = new List<(string Kind, Rect Rect, string Text)>();

        public static GUISkin skin
        {
            get => current ?? DefaultSkin;
            set => current = value;
        }

        public static void Box(Rect position, string text) => Controls.Add(("Box", position, text));
        public static void Label(Rect position, string text) => Controls.Add(("Label", position, text));

        /// <summary>True when the left button went down in this frame inside the rect; GUI y counts from the top.</summary>
        public static bool Button(Rect position, string text)
        {
            Controls.Add(("Button", position, text));
            Vector3 mouse = Input.mousePosition;
            float y = Screen.height - mouse.y;
            return Input.GetMouseButtonDown(0) && mouse.x >= position.x && mouse.x < position.x + position.width && y >= position.yMin && y < position.yMax;
        }
    }
}
