// Stand-in for Unity: Camera, renderers, materials, textures and sprites. They hold their values and draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

        /// <summary>The target texture's size, else the screen's.</summary>
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>Not Unity's: how many times Render was called (nothing is drawn).</summary>

        public void Render() { }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set
            {
                var copy = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
                copy[0] = value;
                mats = copy;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>As in Unity: the first use makes a copy of the shared material that only this renderer uses.</summary>
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (m == null || m.owner == this) return m;
                var instance = new Material(m) { name = m.name + " (Instance)", owner = this };
                sharedMaterial = instance;
                return instance;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>World box of a unit cube mesh under this transform (scale and rotation).</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 h = t.lossyScale * 0.5f;
                Vector3 r = t.rotation * new Vector3(h.x, 0f, 0f);
                Vector3 u = t.rotation * new Vector3(0f, h.y, 0f);
                Vector3 f = t.rotation * new Vector3(0f, 0f, h.z);
                Vector3 e = new Vector3(
                    Mathf.Abs(r.x) + Mathf.Abs(u.x) + Mathf.Abs(f.x),
                    Mathf.Abs(r.y) + Mathf.Abs(u.y) + Mathf.Abs(f.y),
                    Mathf.Abs(r.z) + Mathf.Abs(u.z) + Mathf.Abs(f.z));
                return new Bounds(t.position, e * 2f);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        internal Renderer owner;

        public Material(Shader shader) { }

        public Material(Material source)
        {
            color = source.color;
            name = source.name;
        }

        public Color color { get; set; } = Color.white;
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads from RenderTexture.active (the screen when none); there are no pixels, so only the bounds are checked.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            int w = from != null ? from.width : Screen.width, h = from != null ? from.height : Screen.height;
            if (source.x < 0 || source.y < 0 || source.x + source.width > w || source.y + source.height > h
                || destX < 0 || destY < 0 || destX + source.width > width || destY + source.height > height)
                Debug.LogError("Trying to read pixel out of bounds");
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }

        /// <summary>Unity frees the texture's memory (made again if it is used); nothing is held here.</summary>
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>As in Unity, a rect outside the texture gives an error and no sprite.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a "
                    + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
