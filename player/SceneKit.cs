// The player's scene kit: small helpers that make GameObjects, UI elements and prefabs as the editor would.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ScenePlayer
{
    /// <summary>
    /// Builds objects for the scene and keeps a list of every component it adds, so the inspector
    /// passes can walk them (the engine only lists active objects).
    /// </summary>
    public static partial class Scene
    {
        static readonly List<Component> sceneComponents = new List<Component>();
        static readonly List<Component> prefabComponents = new List<Component>();
        static bool inPrefab;
        static Transform canvas;

        /// <summary>The scene's own components (prefabs left out), in creation order.</summary>
        public static IReadOnlyList<Component> Components { get { return sceneComponents; } }

        /// <summary>The name of the scene built last.</summary>
        public static string Name { get; private set; }

        static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        static T Add<T>(GameObject go) where T : Component
        {
            var c = go.AddComponent<T>();
            (inPrefab ? prefabComponents : sceneComponents).Add(c);
            return c;
        }

        static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Add<T>(Go(name, parent, active));
        }

        static TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var t = Make<TextMeshProUGUI>(name, parent);
            t.text = text;
            return t;
        }

        static Image Img(string name, Transform parent, Color color)
        {
            var i = Make<Image>(name, parent);
            i.color = color;
            return i;
        }

        static GameObject Panel(string name, bool active, Transform parent = null)
        {
            var go = Go(name, parent ?? canvas, active);
            go.AddComponent<RectTransform>();
            return go;
        }

        // The range is set first, so the value is not clamped by the default 0..1.
        static Slider Sld(string name, Transform parent, float min, float max, float value, UnityAction handler)
        {
            var s = Make<Slider>(name, parent);
            s.maxValue = max;
            s.minValue = min;
            s.value = value;
            if (handler != null) s.onValueChanged.AddPersistentListener(v => handler());
            return s;
        }

        static Toggle Tgl(string name, Transform parent, bool on, UnityAction handler)
        {
            var t = Make<Toggle>(name, parent);
            t.isOn = on;
            if (handler != null) t.onValueChanged.AddPersistentListener(v => handler());
            return t;
        }

        static TMP_InputField Field(string name, Transform parent, UnityAction endEdit = null, UnityAction changed = null)
        {
            var f = Make<TMP_InputField>(name, parent);
            if (endEdit != null) f.onEndEdit.AddPersistentListener(v => endEdit());
            if (changed != null) f.onValueChanged.AddPersistentListener(v => changed());
            return f;
        }

        // A button as the editor makes one: an Image and a Button whose onClick holds the listeners.
        // Listeners inside prefabs are method groups, so Instantiate binds them to the clone.
        static Button Btn(string name, Transform parent, params UnityAction[] onClick)
        {
            var go = Go(name, parent);
            Add<Image>(go);
            var b = Add<Button>(go);
            foreach (var call in onClick) b.onClick.AddPersistentListener(call);
            return b;
        }

        // A prefab asset: built by fill, then kept out of the scene (never awake, never found).
        static GameObject Prefab(string name, Action<GameObject> fill)
        {
            inPrefab = true;
            var root = Go(name);
            fill(root);
            inPrefab = false;
            EngineHost.MakeAsset(root);
            return root;
        }

        static Material Mat(string name, Color color)
        {
            return new Material((Shader)null) { name = name, color = color };
        }

        static LineRenderer Line(GameObject go, int points)
        {
            var line = Add<LineRenderer>(go);
            line.positionCount = points;
            return line;
        }

        static bool IsUiLeaf(Type t)
        {
            return t == typeof(GameObject) || t == typeof(TMP_Text) || t == typeof(TextMeshProUGUI) || t == typeof(Text)
                || t == typeof(Image) || t == typeof(Slider) || t == typeof(Toggle) || t == typeof(TMP_InputField)
                || t == typeof(Button) || t == typeof(Canvas) || t == typeof(CanvasScaler) || t == typeof(RectTransform);
        }

        static IEnumerable<FieldInfo> ReferenceFields(Component c)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsInitOnly || !(typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject))) continue;
                if (f.GetValue(c) is UnityEngine.Object o && o != null) continue;
                yield return f;
            }
        }

        /// <summary>
        /// What the scene author did by dragging: a still-empty reference to a component type of which
        /// the scene holds exactly one gets that one (managers, the map, the camera, the light...).
        /// </summary>
        static void WireSingletons()
        {
            foreach (var c in sceneComponents)
            {
                foreach (var f in ReferenceFields(c))
                {
                    if (IsUiLeaf(f.FieldType) || f.FieldType == typeof(GameObject)) continue;
                    Component only = null;
                    int count = 0;
                    foreach (var candidate in sceneComponents)
                    {
                        if (f.FieldType.IsInstanceOfType(candidate) && ++count == 1) only = candidate;
                    }
                    if (count == 1) f.SetValue(c, only);
                }
            }
        }

        /// <summary>
        /// The plain UI leaves nobody else holds: each still-empty text, image, slider, toggle, input,
        /// button, panel, canvas or rect field gets its own child named "Class.field" (under the UI
        /// canvas for the scene, under the prefab's root for a prefab).
        /// </summary>
        static void WireLeaves(IEnumerable<Component> components, Func<Component, Transform> parentOf)
        {
            foreach (var c in components)
            {
                foreach (var f in ReferenceFields(c))
                {
                    if (!IsUiLeaf(f.FieldType)) continue;
                    var go = Go(c.GetType().Name + "." + f.Name, parentOf(c));
                    object value;
                    var t = f.FieldType;
                    if (t == typeof(GameObject)) value = go;
                    else if (t == typeof(RectTransform)) value = go.AddComponent<RectTransform>();
                    else if (t == typeof(TMP_Text) || t == typeof(TextMeshProUGUI)) value = Add<TextMeshProUGUI>(go);
                    else if (t == typeof(Text)) value = Add<Text>(go);
                    else if (t == typeof(Image)) value = Add<Image>(go);
                    else if (t == typeof(Slider)) value = Add<Slider>(go);
                    else if (t == typeof(Toggle)) value = Add<Toggle>(go);
                    else if (t == typeof(TMP_InputField)) value = Add<TMP_InputField>(go);
                    else if (t == typeof(Button)) value = Add<Button>(go);
                    else if (t == typeof(Canvas)) value = Add<Canvas>(go);
                    else value = Add<CanvasScaler>(go);
                    f.SetValue(c, value);
                }
            }
        }

        static Transform Root(Component c)
        {
            var t = c.transform;
            while (t.parent != null) t = t.parent;
            return t;
        }
    }
}
