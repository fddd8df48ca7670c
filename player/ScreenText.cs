// The player's screen: what the Unity player would draw, printed as short text lines.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ScenePlayer
{
    /// <summary>
    /// One line each: status, counts, clock, home, preferences, labels, map; then every shown panel
    /// ("[name]" and its elements in sibling order, list buttons as "name: label | label"); then the
    /// traffic markers, trace, TFR and grid lines, the globe markers and the error count.
    /// </summary>
    public static class ScreenText
    {
        /// <summary>
        /// Builds the whole screen text in one pass, reading the three controllers found in the
        /// scene plus tagged objects, and returns it without a trailing newline.
        /// </summary>
        public static string Render()
        {
            var sb = new StringBuilder();
            var gc = Object.FindObjectOfType<GameController.GameController>();
            var ui = Object.FindObjectOfType<UIController>();
            var data = Object.FindObjectOfType<DataController.DataController>();
            // The header uses the invariant culture, so the decimal point is always a dot: a
            // Time.time of 3.14159 prints as "t=3.14".
            sb.Append("== ").Append(Scene.Name).Append(" t=").Append(Time.time.ToString("F2", CultureInfo.InvariantCulture)).Append('\n');
            // Every later line reads these three controllers and the settings, so if any is
            // missing only the header and "(scene not ready)" are printed.
            if (gc == null || ui == null || data == null || data.playerSettings is null)
            {
                sb.Append("(scene not ready)\n");
                // TrimEnd drops the final newline, so the result ends on its last line of text,
                // here "(scene not ready)".
                return sb.ToString().TrimEnd('\n');
            }
            var p = data.playerSettings;
            Line(sb, "status", gc.debugText.text);
            Line(sb, "count", gc.trafficCountDisplayText.text);
            Line(sb, "clock", gc.LocationTimeDisplayText.text);
            Line(sb, "home", p.playerHomeLocString + " | " + p.playerLat.ToString(CultureInfo.InvariantCulture) + " "
                + p.playerLon.ToString(CultureInfo.InvariantCulture));
            Line(sb, "location", gc.LocationReadoutText.text);
            // "direct" reads on if either the receiver IP flag or the UUID flag is set.
            Line(sb, "prefs", "mil " + OnOff(p.milFlag) + " | direct " + OnOff(p.directFeedReceiverIPBool || p.directFeedUUIDBool)
                + " | load-all " + OnOff(p.loadAllToggleBool) + " | auto-refresh " + OnOff(p.autoRefreshBool) + " " + p.refreshInterval + "s"
                + " | search " + p.playerSearchDst + " | traces " + OnOff(p.showTracesPanelBool) + " " + p.traceHistorySearchInSecs + "s"
                + " | time-travel " + OnOff(p.timeTravelModelActiveBool) + " | watchlist " + Quote(p.favoritesAircraftListString));
            Line(sb, "labels", "call " + OnOff(p.acLabelCallGlobalState) + " | type " + OnOff(p.acLabelTypeGlobalState)
                + " | stats " + OnOff(p.acLabelStatsGlobalState) + " | icon " + OnOff(p.acLabelIconGlobalState)
                + " | normal " + OnOff(p.acLabelsNormies) + " | mil " + OnOff(p.acLabelsMilOps)
                + " | masked " + OnOff(p.acLabelsMasked) + " | emergency " + OnOff(p.acLabelsEmergnecy));
            var center = gc.goMap.CenterLatitudeLongitude;
            // The centre keeps up to five decimals and drops trailing zeros: 51.50000 prints as
            // "51.5".
            Line(sb, "map", gc.goMap.ImageLayer.StyleName + " zoom " + Num(gc.goMap.Zoom) + " centre "
                + center.x.ToString("0.#####", CultureInfo.InvariantCulture) + "," + center.y.ToString("0.#####", CultureInfo.InvariantCulture)
                + " | light " + Num(gc.sceneLight.GetComponent<Light>().intensity) + " | airspace " + Airspace());
            var rig = gc.cameraContainer.transform.position;
            // The camera distance is the camera's local z inside its container, printed beside the
            // container's world position.
            Line(sb, "camera", Vec(rig) + " dist " + Num(gc.UIMainCamera.transform.localPosition.z));
            // The jumper line is added only while the jumper object is active in the hierarchy and
            // a camera mover exists; its readout's newlines become " | ".
            if (ui.jumper != null && ui.jumper.activeInHierarchy && gc.cameraMover != null) Line(sb, "jumper", gc.cameraMover.locationReadout.text.Replace("\n", " | "));
            if (gc.loginCanvas.enabled) Line(sb, "login", "shown");

            // The order of this list is the order in which panels are printed; null entries are
            // allowed because the loop skips them.
            var panels = new List<GameObject>
            {
                gc.acHudPanel, ui.auxilaryPanel, ui.locationChangePanel, ui.searchPanel, ui.experimentalPanel, ui.timeTravelPanel,
                ui.FlightHistoryPanel, ui.traceLengthPanel, ui.autoRefreshAuxPanel, ui.heightFactorPanel, ui.mouseDampeningSliderPanel,
                ui.trafficScalerSliderPanel, ui.UiScaleSliderPanel, ui.mapOptionsPanel, ui.declutterPanel, ui.acLabelsUIPanel,
                ui.popupHelpPanel, ui.favCamsPanel, ui.WatchListPanel, ui.TypeListPanel, gc.acListPanel, ui.EmergencyPanel,
                ui.TFRmainPanel, ui.TFRdeetsPanel, ui.traceColorPickerObjectPanel, gc.SettingsPanelDisplay,
            };
            foreach (var panel in panels)
            {
                // activeInHierarchy leaves out a panel whose parent is inactive, even when the
                // panel's own active flag is on.
                if (panel == null || !panel.activeInHierarchy) continue;
                sb.Append('[').Append(Short(panel.name)).Append(']');
                // A panel that a ResizePanel handle resizes shows its size.
                if (panel.GetComponentInChildren<ResizePanel>() != null)
                {
                    // sizeDelta equals the panel's width and height only when its anchors
                    // coincide; otherwise it is the size relative to the anchors.
                    var size = panel.GetComponent<RectTransform>().sizeDelta;
                    sb.Append(" size ").Append(Num(size.x)).Append('x').Append(Num(size.y));
                }
                sb.Append('\n');
                Dump(panel.transform, sb, "  ");
            }

            // FindGameObjectsWithTag returns only active objects, so inactive markers do not
            // appear; a marker with no shown detail texts prints "-".
            foreach (var go in GameObject.FindGameObjectsWithTag("Traffic"))
            {
                var cube = go.GetComponent<TrafficCube>();
                var texts = new List<string>();
                foreach (var t in cube.acDeetsPanel.GetComponentsInChildren<TMP_Text>()) texts.Add(t.text);
                sb.Append("marker ").Append(go.name).Append(": ").Append(texts.Count == 0 ? "-" : string.Join(" | ", texts))
                    .Append(" @ ").Append(Vec(go.transform.position)).Append(' ').Append(cube.iconSprite.color);
                if (cube.acBoundingBox.activeSelf) sb.Append(" [marked]");
                // [hidden] means the graphics container's own active flag is off, while the marker
                // object itself is still active.
                if (!cube.acGfxContainer.activeSelf) sb.Append(" [hidden]");
                sb.Append('\n');
            }
            foreach (var go in GameObject.FindGameObjectsWithTag("acTrace"))
            {
                var line = go.GetComponent<LineRenderer>();
                sb.Append("trace ").Append(go.name).Append(": ").Append(line.positionCount).Append(" pts ")
                    .Append(line.startColor).Append(" > ").Append(line.endColor).Append('\n');
            }
            foreach (var draw in Object.FindObjectsOfType<TFRGeometryDraw>())
            {
                string details = draw.tfrDetails ?? "";
                // Details are cut to their first 40 characters, and newlines become spaces rather
                // than " | ".
                if (details.Length > 40) details = details.Substring(0, 40);
                sb.Append("tfr ").Append(draw.name).Append(": ").Append(draw.GetComponent<LineRenderer>().positionCount).Append(" pts ")
                    .Append(details.Replace("\n", " ")).Append('\n');
            }
            foreach (var go in GameObject.FindGameObjectsWithTag("gridLine"))
            {
                sb.Append("grid ").Append(go.name).Append(": ").Append(go.GetComponent<LineRenderer>().positionCount).Append(" pts\n");
            }
            if (gc.worldMapGlobe != null)
            {
                var names = new List<string>();
                foreach (var m in gc.worldMapGlobe.Markers)
                {
                    // The null check skips destroyed markers, and only markers active in the
                    // hierarchy are named.
                    if (m != null && m.activeInHierarchy) names.Add(m.name);
                }
                // For example, two active markers A and B give "globe: 2 markers (A, B)", and none
                // gives "globe: 0 markers".
                Line(sb, "globe", names.Count + " markers" + (names.Count > 0 ? " (" + string.Join(", ", names) + ")" : ""));
            }
            // The errors line appears only when at least one error has been recorded.
            if (EngineHost.Errors.Count > 0) Line(sb, "errors", EngineHost.Errors.Count.ToString());
            return sb.ToString().TrimEnd('\n');
        }

        // Elements in sibling order; a plain container prints its name and then its own elements.
        static void Dump(Transform parent, StringBuilder sb, string indent)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                // A child whose own active flag is off is skipped together with its whole subtree.
                if (!child.gameObject.activeSelf) continue;
                string value = Value(child.gameObject);
                // A child with a value is printed as one line and its own children are not
                // visited; a child with no value and no children is left out.
                if (value != null)
                {
                    sb.Append(indent).Append(Short(child.name)).Append(": ").Append(value.Replace("\n", " | ")).Append('\n');
                }
                else if (child.childCount > 0)
                {
                    sb.Append(indent).Append(Short(child.name)).Append(":\n");
                    Dump(child, sb, indent + "  ");
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins: an input field shows as
        /// "[text]", sliders and toggles show their state before any text, and a plain Image shows
        /// its colour only if nothing earlier matched. A null result marks the object as a
        /// container.
        /// </summary>
        static string Value(GameObject go)
        {
            var input = go.GetComponent<TMP_InputField>();
            if (input != null) return "[" + input.text + "]";
            var slider = go.GetComponent<Slider>();
            if (slider != null) return Num(slider.value);
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) return OnOff(toggle.isOn);
            var tmp = go.GetComponent<TMP_Text>();
            if (tmp != null) return tmp.text;
            var text = go.GetComponent<Text>();
            if (text != null) return text.text;
            // A button with no TMP_Text children falls through to its Image colour.
            if (go.GetComponent<Button>() != null)
            {
                var texts = new List<string>();
                foreach (var t in go.GetComponentsInChildren<TMP_Text>()) texts.Add(t.text);
                if (texts.Count > 0) return string.Join(" | ", texts);
            }
            var image = go.GetComponent<Image>();
            if (image != null) return image.color.ToString();
            return null;
        }

        // "Class.field" names print as the field alone.
        static string Short(string name)
        {
            int dot = name.IndexOf('.');
            // "GameController.debugText" becomes "debugText"; a name with a second dot, a space,
            // or a leading dot is kept whole.
            return dot > 0 && name.IndexOf('.', dot + 1) < 0 && name.IndexOf(' ') < 0 ? name.Substring(dot + 1) : name;
        }

        static void Line(StringBuilder sb, string label, string text)
        {
            // Null text prints as empty, and multi-line text is joined with " | " so each entry
            // stays on one line.
            sb.Append(label).Append(": ").Append((text ?? "").Replace("\n", " | ")).Append('\n');
        }

        // Shown airspace meshes of all those under "Airspace" objects, e.g. "2/2".
        static string Airspace()
        {
            // With no "Airspace" objects the result is "0/0"; disabled renderers count toward the
            // total but not toward the shown count.
            int shown = 0, all = 0;
            foreach (var go in GameObject.FindGameObjectsWithTag("Airspace"))
            {
                foreach (var mesh in go.GetComponentsInChildren<MeshRenderer>())
                {
                    all++;
                    if (mesh.enabled) shown++;
                }
            }
            return shown + "/" + all;
        }

        static string OnOff(bool on) { return on ? "on" : "off"; }

        static string Quote(string s) { return "\"" + (s ?? "") + "\""; }

        /// <summary>
        /// Up to three decimals with trailing zeros dropped and rounding applied: 1.23456 prints as
        /// "1.235" and 2.5 as "2.5".
        /// </summary>
        static string Num(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }

        static string Vec(Vector3 v)
        {
            // One decimal per axis: (12.345, 0, -3.96) prints as "(12.3, 0.0, -4.0)".
            return "(" + v.x.ToString("F1", CultureInfo.InvariantCulture) + ", " + v.y.ToString("F1", CultureInfo.InvariantCulture)
                + ", " + v.z.ToString("F1", CultureInfo.InvariantCulture) + ")";
        }
    }
}
