// Stand-in for UnityEngine (Unity engine): inert rendering, physics and asset types kept as plain data holders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var o in Engine.FindSceneObjects(typeof(Camera), false))
                {
                    var cam = (Camera)o;
                    if (cam.enabled && cam.tag == "MainCamera") return cam;
                }
                return null;
            }
        }

        // No projection here: a ray from the camera along its forward axis.
        public Ray ScreenPointToRay(Vector3 pos) { return new Ray(transform.position, transform.forward); }
    }

    public class Canvas : Behaviour { }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        Material mat;
        int matOwner;

        public bool enabled { get; set; } = true;

        // Reading gives this renderer its own copy of the material, as Unity does.
        public Material material
        {
            get
            {
                if (mat is null || matOwner != instanceId)
                {
                    mat = mat is null ? new Material((Shader)null) : new Material(mat);
                    matOwner = instanceId;
                }
                return mat;
            }
            set
            {
                mat = value;
                matOwner = instanceId;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> points = new List<Vector3>();

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return points.Count; }
            set
            {
                while (points.Count > value) points.RemoveAt(points.Count - 1);
                while (points.Count < value) points.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) { points[index] = position; }

        // Sets up to positionCount points; the count itself is not changed.
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Count; i++) points[i] = positions[i];
        }

        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        public Material(Shader shader) { }

        public Material(Material source)
        {
            color = source.color;
            name = source.name;
        }
    }

    public class Shader : Object
    {
        Shader() { }

        // The shaders the build holds (the scene adds its render pipeline's); any other name gives null.
        public static readonly HashSet<string> InBuild = new HashSet<string>();

        public static Shader Find(string name) { return InBuild.Contains(name) ? new Shader { name = name } : null; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public Color GetPixelBilinear(float u, float v) { return Color.clear; }
        public Color[] GetPixels(int miplevel) { return new Color[width * height]; }
        public void SetPixels(Color[] colors, int miplevel) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public static class Resources
    {
        // No resources here.
        public static T Load<T>(string path) where T : Object { return null; }
    }

    public static class ScreenCapture
    {
        // A 1x1 transparent PNG: no renderer runs here.
        static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        public static void CaptureScreenshot(string filename, int superSize)
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(filename, blankPng);
            }
            catch (Exception e)
            {
                Debug.LogError("CaptureScreenshot failed: " + e.Message);
            }
        }
    }

    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public static class Physics
    {
        // Nothing to hit: no physics scene here.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            return false;
        }
    }

    public static class RectTransformUtility
    {
        // A screen-space canvas (no camera): the screen point in the rectangle's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
