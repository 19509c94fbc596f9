// Part of a plain stand-in for the Unity engine: assets (blank placeholders), Resources, rendering and sound components.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        /// <summary>
        /// Always 1 here, for any clip; Unity reports the clip's real duration in seconds.
        /// </summary>
        public virtual int height { get; set; }
    }

    /// <summary>A texture keeps its size; nothing is drawn.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Returns true for any non-null bytes, and reads a new size only from PNG data, so a JPG
        /// keeps its old size. Unity's LoadImage decodes both formats and returns false when the
        /// data cannot be loaded.
        /// </summary>
        public bool LoadImage(byte[] bytes)
        {
            // PNG keeps its size in the IHDR chunk.
            if (bytes != null && bytes.Length > 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
            }
            return bytes != null;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 max => center + extents;
    }

    /// <summary>Holds its name and length; plays nothing.</summary>
    public class AudioClip : Object
    {
        public float length { get; } = 1;
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        readonly string content;
        internal TextAsset(byte[] data) { content = System.Text.Encoding.UTF8.GetString(data); }
        public string text => content;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    /// <summary>Keeps what it would play; no sound comes out.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, because nothing plays out. In Unity it turns
        /// false when a clip that does not loop reaches its end.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip c) { }
    }

    /// <summary>Keeps its settings; emits nothing.</summary>
    public class ParticleSystem : Component
    {
        internal MinMaxGradient startColorValue;
        public MainModule main => new MainModule { system = this };
        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { get => system.startColorValue; set => system.startColorValue = value; }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient { color = c };
        }
    }

    /// <summary>An orthographic camera over a screen of Screen.width x Screen.height pixels.</summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        /// <summary>
        /// When no active camera is tagged MainCamera, this falls back to the first active camera;
        /// Unity returns null then.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in cameras)
                    if (c && c.isActiveAndEnabled) { if (c.CompareTag("MainCamera")) return c; first ??= c; }
                return first;
            }
        }
        internal override void OnEnabled() => cameras.Add(this);
        internal override void OnDisabled() => cameras.Remove(this);
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float aspect => (float)Screen.width / Screen.height;
        float UnitsPerPixel => orthographicSize * 2 / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    /// <summary>A local file read at once; isDone is true when it is made.</summary>
    public class WWW : IDisposable
    {
        public string url { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone => true;
        public WWW(string url)
        {
            this.url = url;
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            // A phone's package URL, "jar:file://<dataPath>!/assets/...": the package's assets are what the build puts in StreamingAssets.
            if (url.StartsWith("jar:file://")) path = url.Substring(11).Replace("!/assets/", "/StreamingAssets/");
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = e.Message; bytes = new byte[0]; }
        }
        public AudioClip GetAudioClip(bool threeD, bool stream) => new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
        public void Dispose() { }
    }
}
