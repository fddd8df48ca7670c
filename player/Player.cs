// The player: the host's loop (frames at a fixed time step) and the typed commands that stand in for the user.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

namespace ScenePlayer
{
    /// <summary>
    /// Builds a scene and plays it. Run takes one command line and returns what it printed; the
    /// frames it runs stop once the work the command started is done (or after MaxWaitSeconds).
    /// </summary>
    public sealed class Player
    {
        public const float MaxWaitSeconds = 30f;
        const int SettleFrames = 5;

        public bool QuitRequested { get; private set; }

        public Player(string scene = Scene.FlatMap)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            EngineHost.FrameTime = 0.02f;
            EngineHost.SceneLoader = name =>
            {
                EngineHost.ResetWorld();
                Scene.Build(name);
            };
            EngineHost.ResetWorld();
            Scene.Build(scene);
            RunFrames(SettleFrames);
            Settle();
        }

        /// <summary>Runs n frames.</summary>
        public void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        // Requests out get up to two seconds of real time to be answered before the next frame, so each
        // one completes between the frame that sent it and the next, and a run gives the same screen.
        static void Step()
        {
            var waited = Stopwatch.StartNew();
            while (EngineHost.InFlightRequests > 0 && waited.ElapsedMilliseconds < 2000) Thread.Sleep(1);
            EngineHost.Frame();
        }

        // Frames until the coroutines this command started have ended (those of earlier commands that
        // still run, e.g. an auto-refresh loop, are left out) and no request is out, capped at
        // MaxWaitSeconds of frames; then a few more so new objects get Start and LateUpdate.
        static void Settle(int running = 0)
        {
            int cap = (int)(MaxWaitSeconds / EngineHost.FrameTime);
            for (int i = 0; i < cap && (EngineHost.CommandCoroutines > running || EngineHost.InFlightRequests > 0); i++) Step();
            for (int i = 0; i < SettleFrames; i++) Step();
        }

        /// <summary>Runs one command line; never throws.</summary>
        public string Run(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            int errorsBefore = EngineHost.Errors.Count;
            int running = EngineHost.CommandCoroutines;
            string result;
            EngineHost.BeginCommand();
            try
            {
                result = Execute(line);
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                result = "error: " + e.GetType().Name + ": " + e.Message;
            }
            finally
            {
                EngineHost.EndCommand();
            }
            if (!line.StartsWith("show") && !QuitRequested && !line.StartsWith("wait")) Settle(Math.Min(running, EngineHost.CommandCoroutines));
            if (EngineHost.Errors.Count < errorsBefore) errorsBefore = 0;
            var sb = new StringBuilder(result);
            for (int i = errorsBefore; i < EngineHost.Errors.Count; i++) sb.Append("\nexception: ").Append(EngineHost.Errors[i]);
            return sb.ToString();
        }

        string Execute(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0];
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (verb)
            {
                case "show": return Show();
                case "quit":
                case "exit":
                    QuitRequested = true;
                    return "bye";
                case "wait": return Wait(rest);
                case "hover": return Pointer(rest, c => ((IPointerEnterHandler)c).OnPointerEnter(new PointerEventData()));
                case "unhover": return Pointer(rest, c => ((IPointerExitHandler)c).OnPointerExit(new PointerEventData()));
                case "click": return rest.Contains(',') ? MouseClick(rest, 1) : Pointer(rest, c => c.OnPointerClick(new PointerEventData()));
                case "doubleclick": return MouseClick(rest, 2);
                case "tap":
                    Input.BeginTouch(Point(rest));
                    return "ok";
                case "press": return Press(rest);
                case "key": return Key(rest);
            }
            int eq = line.IndexOf('=');
            if (eq > 0) return SetField(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            return CallMethod(verb, rest);
        }

        static string Wait(string seconds)
        {
            if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0)
                return "error: wait needs a number of seconds";
            // The frames of a wait belong to no command, so what they start (the clock, a timer's
            // round) is not counted as the next command's work.
            EngineHost.EndCommand();
            for (int i = (int)Math.Round(s / EngineHost.FrameTime); i > 0; i--) Step();
            EngineHost.BeginCommand();
            return "ok";
        }

        static string Pointer(string hex, Action<TrafficCube> action)
        {
            var go = GameObject.Find(hex);
            var cube = go == null ? null : go.GetComponent<TrafficCube>();
            if (cube == null) return "error: no traffic marker " + hex;
            action(cube);
            return "ok";
        }

        static Vector2 Point(string xy)
        {
            var parts = xy.Split(',');
            return new Vector2(ParseFloat(parts[0]), ParseFloat(parts[1]));
        }

        // A mouse click at a screen point: the pointer moves there, the click count is set, and the
        // scene's jump action performs.
        static string MouseClick(string xy, int clickCount)
        {
            Mouse.current.position.SetValue(Point(xy));
            Mouse.current.clickCount.SetValue(clickCount);
            Scene.JumpAction.Perform(new InputAction.CallbackContext(1f));
            return "ok";
        }

        // By object name (a path "a/b" works), else by the label text of an active button.
        static string Press(string name)
        {
            Button target = null;
            foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                if (b.gameObject.name == name)
                {
                    target = b;
                    break;
                }
            }
            if (target == null)
            {
                var go = GameObject.Find(name);
                if (go != null) target = go.GetComponent<Button>();
            }
            if (target == null)
            {
                foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>())
                {
                    var label = b.GetComponentInChildren<TMP_Text>();
                    if (label != null && label.text == name)
                    {
                        target = b;
                        break;
                    }
                }
            }
            if (target == null) return "error: no button " + name;
            target.onClick.Invoke();
            return "ok";
        }

        // key w|a|s|d|q|e|shift|ctrl|up|down|left|right|mouseleft|mouseright down|up
        static string Key(string args)
        {
            var parts = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || (parts[1] != "down" && parts[1] != "up")) return "error: key NAME down|up";
            ButtonControl control = null;
            if (parts[0] == "mouseleft") control = Mouse.current.leftButton;
            else if (parts[0] == "mouseright") control = Mouse.current.rightButton;
            else
            {
                var keyboard = Keyboard.current;
                var prop = typeof(Keyboard).GetProperty(parts[0] + "Key") ?? typeof(Keyboard).GetProperty(parts[0] + "ArrowKey");
                control = prop?.GetValue(keyboard) as ButtonControl;
            }
            if (control == null) return "error: no key " + parts[0];
            control.SetPressed(parts[1] == "down");
            return "ok";
        }

        // The scene's component of that class (inactive ones too), else an active one made at run time.
        static Component Find(string className)
        {
            Component found = null;
            foreach (var c in Scene.Components)
            {
                if (c != null && c.GetType().Name == className)
                {
                    if (c.gameObject.activeInHierarchy) return c;
                    found ??= c;
                }
            }
            if (found != null) return found;
            foreach (var c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (c.GetType().Name == className) return c;
            }
            return null;
        }

        static string CallMethod(string target, string arg)
        {
            int dot = target.LastIndexOf('.');
            if (dot <= 0) return "error: unknown command " + target;
            string className = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            var component = Find(className);
            if (component == null) return "error: no component " + className;
            int argCount = arg.Length == 0 ? 0 : 1;
            MethodInfo method = null;
            foreach (var m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name == methodName && m.GetParameters().Length == argCount) method = m;
            }
            if (method == null) return "error: no method " + className + "." + methodName + " taking " + argCount + " argument(s)";
            object[] args = argCount == 0 ? new object[0] : new[] { Convert(component, arg, method.GetParameters()[0].ParameterType) };
            object result = method.Invoke(component, args);
            if (result is IEnumerator routine)
            {
                ((MonoBehaviour)component).StartCoroutine(routine);
                return "ok";
            }
            return method.ReturnType == typeof(void) ? "ok" : "ok: " + result;
        }

        // A field of the component by that name gives that object; else the text is a literal.
        static object Convert(Component component, string text, Type type)
        {
            var field = component.GetType().GetField(text, BindingFlags.Instance | BindingFlags.Public);
            if (field != null && type.IsAssignableFrom(field.FieldType)) return field.GetValue(component);
            if (type == typeof(InputAction.CallbackContext))
            {
                var xy = text.Split(',');
                if (xy.Length == 2) return new InputAction.CallbackContext(new Vector2(ParseFloat(xy[0]), ParseFloat(xy[1])));
                return new InputAction.CallbackContext(ParseFloat(text));
            }
            if (type == typeof(PointerEventData))
            {
                var xy = text.Split(',');
                var v = new Vector2(ParseFloat(xy[0]), xy.Length > 1 ? ParseFloat(xy[1]) : 0f);
                return new PointerEventData { position = v, delta = v };
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = GameObject.Find(text);
                var c = go == null ? null : typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
                if (c == null) throw new ArgumentException("no " + type.Name + " named " + text);
                return c;
            }
            if (type == typeof(GameObject))
            {
                var go = GameObject.Find(text);
                if (go == null) throw new ArgumentException("no object named " + text);
                return go;
            }
            return Literal(text, type);
        }

        static float ParseFloat(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }

        static object Literal(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return text == "on" || text == "true" || text == "1";
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // Typing into an input fires onValueChanged per change and then onEndEdit; a slider or a
        // toggle fires onValueChanged; any other field is set as is.
        static string SetField(string target, string text)
        {
            int dot = target.LastIndexOf('.');
            if (dot <= 0) return "error: Component.field = value";
            string className = target.Substring(0, dot), fieldName = target.Substring(dot + 1);
            var component = Find(className);
            if (component == null) return "error: no component " + className;
            var field = component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
            if (field == null) return "error: no field " + className + "." + fieldName;
            object value = field.GetValue(component);
            switch (value)
            {
                case TMP_InputField input:
                    input.text = text;
                    input.onEndEdit.Invoke(input.text);
                    break;
                case TMP_Text label:
                    label.text = text;
                    break;
                case Text label:
                    label.text = text;
                    break;
                case Slider slider:
                    slider.value = ParseFloat(text);
                    break;
                case Toggle toggle:
                    toggle.isOn = (bool)Literal(text, typeof(bool));
                    break;
                default:
                    if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) return "error: cannot type into " + fieldName;
                    field.SetValue(component, Literal(text, field.FieldType));
                    break;
            }
            return "ok";
        }

        /// <summary>The screen as text (see ScreenText).</summary>
        public string Show()
        {
            try
            {
                return ScreenText.Render();
            }
            catch (Exception e)
            {
                return "error: " + e.GetType().Name + ": " + e.Message;
            }
        }
    }
}
