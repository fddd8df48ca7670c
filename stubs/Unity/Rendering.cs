// Stand-in for UnityEngine (Unity engine): inert rendering and asset types kept as plain data holders; camera rays and box-collider raycasts.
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

        // Unity's default perspective: 60 degrees of vertical field of view.
        const float FieldOfView = 60f;

        // Perspective: the ray from the camera through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(FieldOfView * Math.PI / 360.0);
            float x = (2f * pos.x / Screen.width - 1f) * tan * Screen.width / Screen.height;
            float y = (2f * pos.y / Screen.height - 1f) * tan;
            // The ray here starts at the camera's own position. Unity starts the ray on the
            // camera's near clip plane, so the origins differ by the near-plane distance.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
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

        /// <summary>
        /// The shader argument is dropped and no shader is kept. In Unity, the material holds the
        /// shader it was made with and exposes it as material.shader.
        /// </summary>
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

        /// <summary>
        /// These texture methods hold no pixel data. Apply, ReadPixels and SetPixels do nothing,
        /// and GetPixelBilinear always gives Color.clear. GetPixels ignores the mip level and
        /// returns default, all-zero colours sized width by height. Unity stores and returns real
        /// pixels for each mip level.
        /// </summary>
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public Color GetPixelBilinear(float u, float v) { return Color.clear; }
        public Color[] GetPixels(int miplevel) { return new Color[width * height]; }
        public void SetPixels(Color[] colors, int miplevel) { }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored here; only the texture is kept.
        /// Unity uses all of these to build the sprite's bounds and geometry.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture }; }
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
                // The file is written at once and superSize is ignored. Unity renders the frame
                // first, so its screenshot file can appear later, scaled by superSize.
                File.WriteAllBytes(filename, blankPng);
            }
            catch (Exception e)
            {
                Debug.LogError("CaptureScreenshot failed: " + e.Message);
            }
        }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        // The ray's entry into the box (slab test in the collider's own space); a ray that starts
        // inside or passes by misses.
        internal bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Vector3 from = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 along = transform.InverseTransformPoint(ray.origin + ray.direction) - center - from;
            float[] o = { from.x, from.y, from.z }, d = { along.x, along.y, along.z }, half = { size.x / 2f, size.y / 2f, size.z / 2f };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            var normal = new float[3];
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-12f)
                {
                    if (Math.Abs(o[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i], enter = Math.Min(t1, t2);
                if (enter > near)
                {
                    near = enter;
                    Array.Clear(normal);
                    normal[i] = d[i] > 0f ? -1f : 1f;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0f) return false;
            var local = from + along * near + center;
            hit = new RaycastHit
            {
                collider = this,
                point = transform.TransformPoint(local),
                normal = (transform.rotation * new Vector3(normal[0], normal[1], normal[2])).normalized,
            };
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public static class Physics
    {
        // The nearest hit on the box colliders of the active objects; false when the ray meets none.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            foreach (var o in Engine.FindSceneObjects(typeof(BoxCollider), false))
            {
                if (!((BoxCollider)o).Raycast(ray, out RaycastHit hit)) continue;
                float distance = (hit.point - ray.origin).sqrMagnitude;
                if (distance >= nearest) continue;
                nearest = distance;
                hitInfo = hit;
            }
            return hitInfo.collider is not null;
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
