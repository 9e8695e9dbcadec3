// Stand-in for Unity's engine (UnityEngine): rendering, assets, sound and the immediate-mode GUI.
// Nothing is drawn or played: meshes, materials, lines and sounds are only held or recorded,
// so that a host can show the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];

        /// <summary>
        /// In Unity, the material getter hands back a copy made for this renderer. This stub
        /// returns the shared first material, so a colour set through it reaches every renderer
        /// that holds the same material.
        /// </summary>
        public Material material
        {
            get => materials.FirstOrDefault();
            set => materials = new[] { value }.Concat(materials.Skip(1)).ToArray();
        }

        /// The box around the mesh's vertices at the object's position.
        public Bounds bounds
        {
            get
            {
                // Unity's bounds cover the mesh after rotation and scale. This stub only offsets
                // the vertices by the position, and with no mesh it gives a zero-size box at the
                // position.
                var bounds = new Bounds(transform.position, Vector3.zero);
                foreach (var vertex in GetComponent<MeshFilter>()?.mesh?.vertices ?? new Vector3[0])
                    bounds.Encapsulate(transform.position + vertex);
                return bounds;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;
        public float startWidth, endWidth;
        public Vector3[] positions = new Vector3[0];

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader it cannot find. This stub makes a new Shader for any
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
        }
    }

    public class Texture : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public static class Resources
    {
        /// Loads Resources/<path>.<any extension> from the program's folder, or returns null.
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            var asset = typeof(T) == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file)) : (Object)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileNameWithoutExtension(file);
            return (T)asset;
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;

        /// The scene's first active camera.
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class Canvas : Component { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        /// The names of the clips played, in order, until the host clears it (there is no audio device).
        public static readonly List<string> played = new List<string>();

        public AudioClip clip;
        public float pitch = 1;

        public void Play() => played.Add(clip.name);
    }

    public class GUIStyle
    {
        public static readonly GUIStyle none = new GUIStyle();
    }

    /// Records the boxes drawn in a frame's OnGUI, in screen coordinates and clipped to their groups.
    public static class GUI
    {
        public static Color color = Color.white;
        public static readonly List<(Rect rect, Color color)> boxes = new List<(Rect, Color)>();
        static readonly Stack<(float x, float y, Rect clip)> groups = new Stack<(float, float, Rect)>();

        static (float x, float y, Rect clip) Group => groups.Count > 0 ? groups.Peek() : (0, 0, new Rect(0, 0, Screen.width, Screen.height));

        static Rect Place(Rect rect)
        {
            var group = Group;
            float left = Math.Max(group.x + rect.x, group.clip.x), top = Math.Max(group.y + rect.y, group.clip.y);
            float right = Math.Min(group.x + rect.x + rect.width, group.clip.x + group.clip.width);
            float bottom = Math.Min(group.y + rect.y + rect.height, group.clip.y + group.clip.height);
            return new Rect(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
        }

        public static void BeginGroup(Rect position)
        {
            var group = Group;
            groups.Push((group.x + position.x, group.y + position.y, Place(position)));
        }

        public static void EndGroup() => groups.Pop();

        public static void Box(Rect position, Texture image, GUIStyle style) => boxes.Add((Place(position), color));
    }
}
