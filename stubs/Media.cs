// Stand-in for UnityEngine's textures, sprites, sounds and immediate-mode GUI: Texture2D keeps its pixels in memory
// (blank by default), AudioSource keeps play state, volume and time (no sound), GUI.Label records what it draws in the
// repaint event (OnGUI runs once for the layout event and once for the repaint event each frame, as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        /// <summary>
        /// Out-of-range coordinates give a blank color here, while Unity clamps or repeats them by
        /// wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => x < 0 || y < 0 || x >= width || y >= height ? new Color() : pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float time;
        public bool loop;
        bool playing;
        public bool isPlaying => playing;
        public void Play() { playing = true; time = 0; }
        public void Stop() { playing = false; }
        /// <summary>The clip plays out: a non-looping one stops at its end.</summary>
        internal void Advance(float dt)
        {
            if (!playing) return;
            time += dt;
            if (clip != null && time >= clip.length) { if (loop) time -= clip.length; else playing = false; }
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public enum EventType { Repaint = 7, Layout = 8 }

    public class Event
    {
        public static Event current = new Event();
        public EventType type = EventType.Repaint;
    }

    public static class GUI
    {
        /// <summary>The labels drawn in this frame's OnGUI repaint event.</summary>
        public static readonly List<string> drawn = new List<string>();
        public static void Label(Rect position, string text, GUIStyle style) { if (Event.current.type == EventType.Repaint) drawn.Add(text); }
    }

    /// <summary>OverlapPoint tests the point against the polygon, in the object's local space.</summary>
    public class PolygonCollider2D : Behaviour
    {
        public Vector2[] points = new Vector2[0];
        public bool OverlapPoint(Vector2 point)
        {
            // Only the position offsets the point, while Unity also applies the object's rotation
            // and scale.
            Vector2 p = point - (Vector2)transform.localPosition;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y) && p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
    }
}
