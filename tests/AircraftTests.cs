/*
 * Drives the player through a Harness with text commands and checks the screen text and scene
 * objects for the aircraft HUD, trace drawing and trace colours. Each test starts a fresh Harness,
 * presses the military-flag button and refreshes so that test-world traffic is drawn, then sends
 * hover, click, tap or button commands. Harness.Do runs the commands in order, fails on any error
 * or exception line, and returns the screen after the last one. Assertions search that screen with
 * plain substrings or regular expressions.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Hover HUD, traces on click, HUD extras, trace depth, bulk traces, trace colours.
    public class AircraftTests
    {
        /// <summary>
        /// Command strings name a component member, with its argument if it takes one; MilOff is
        /// sent before the first refresh in every test here.
        /// </summary>
        const string MilOff = "UIController.AUXSetMilFlagButtonPress milFlagButtonImage";
        const string Refresh = "UIController.AUXRefreshButtonPressed";
        const string Traces = "UIController.AUXShowTraceToggleChange";
        const string TypePanel = "UIController.ShowTypeListPanelSwitch typeListPanelAuxButtonImage";

        /// <summary>
        /// True when the hex's marker line carries [marked] before the line ends; [^\n]* keeps the
        /// match from running on into a later marker's line.
        /// </summary>
        static bool Marked(string screen, string hex) => Regex.IsMatch(screen, "marker " + hex + ": [^\n]*\\[marked\\]");

        /// <summary>
        /// Looked up on each use, so after Harness.Restart it finds the controller of the new
        /// player instance.
        /// </summary>
        static DataController.DataController Data => Object.FindObjectOfType<DataController.DataController>();

        [Fact]
        public void HoverFillsHudWithPhotoAndPlace_OthersShowFallbacks()
        {
            using var h = new Harness();
            string s = h.Do(MilOff, Refresh, "hover ae0001");
            foreach (string line in new[] { "acHudCallsign: RCH101", "acHudType: C17", "acHudAltitude: 20000'", "acHudHeading: 90°",
                "acHudSpeed: 300kt", "acHudIcao: ae0001", "acHudRegCountry: 05-5140|[NA]", "acHudSqk: 4401",
                "deeperDeetLocationLookupText: Coffeyville, Kansas, United States",
                "deeperDeetsLongTypeDescriptiopn: C-17 Globemaster 3 | BOEING", "planeSpotterImageLarge:",
                "photographerCredit: image by Test Photographer" })
                Assert.Contains(line, s);
            // Hovering also marks the hovered aircraft's marker.
            Assert.True(Marked(s, "ae0001"));
            HudElements hud = Object.FindObjectOfType<HudElements>();
            // Both sprites are kept so that later lines can check the next photo releases them.
            Sprite small = hud.planeSpotterImageSmall.GetComponent<UnityEngine.UI.Image>().sprite;
            Sprite large = hud.planeSpotterImageLarge.GetComponent<UnityEngine.UI.Image>().sprite;
            Assert.True(small != null && large != null);

            // a00002 gets the fallback image slug, and the mark moves to it from ae0001.
            s = h.Do("hover a00002");
            Assert.Contains("imageNotAvailableSm", s);
            Assert.True(Marked(s, "a00002") && !Marked(s, "ae0001"));

            // a00003 is first loaded by an ICAO search; with no place found for it, its location
            // line reads [na].
            s = h.Do("UIController.searchInputfieldText = a00003", "UIController.AUXSearchIcaoButtonPress", "hover a00003");
            Assert.Contains("deeperDeetLocationLookupText: [na]", s);

            // A new photo releases the one it replaces; a failed lookup shows the slugs.
            h.Do("hover ae0001");
            // Unity's == compares a destroyed object as equal to null, so the sprites from the
            // first hover read as null once they are destroyed.
            Assert.True(small == null && large == null && small.texture == null && large.texture == null);
            // A /down path on the same server makes the photo lookup fail; the change lasts until
            // the next Harness constructor sets the URL again.
            System.Environment.SetEnvironmentVariable("WEB_SERVICES_URL", "http://" + h.ServerAddress + "/down");
            s = h.Do("hover a00001");
            Assert.Contains("imageNotAvailableSm", s);
            Assert.DoesNotContain("planeSpotterImageSmall:", s);
        }

        [Fact]
        public void TapOnAMarkerShowsItsHud_TapOnEmptyMapDoesNothing()
        {
            using var h = new Harness();
            h.Do(MilOff, Refresh);
            // A tap on a spot with no marker leaves the HUD panel closed.
            Assert.DoesNotContain("[acHudPanel]", h.Do("tap 960,100"));
            // The marker's screen point through the main camera (60 degrees vertical field of view).
            var cam = Camera.main.transform;
            // d is the marker's offset in the camera's own axes, so d.z is its depth in front of
            // the camera.
            Vector3 d = Quaternion.Inverse(cam.rotation) * (GameObject.Find("ae0001").transform.position - cam.position);
            float tan = (float)System.Math.Tan(System.Math.PI / 6);
            // Perspective projection: x/z over tan(30°) times the aspect ratio and y/z over
            // tan(30°) give coordinates from -1 to 1, and (n + 1) * size / 2 turns them into
            // pixels; a marker straight ahead maps to the screen centre, e.g. 960,540 on a
            // 1920x1080 screen. Invariant formatting keeps a decimal point in every culture.
            string s = h.Do(System.FormattableString.Invariant($"tap {(d.x / d.z / (tan * Screen.width / Screen.height) + 1f) * Screen.width / 2f},{(d.y / d.z / tan + 1f) * Screen.height / 2f}"));
            Assert.Contains("[acHudPanel]", s);
            Assert.Contains("acHudIcao: ae0001", s);
        }

        [Fact]
        public void ClickTogglesTraceInTypeColours_AndFliesToTheAircraft()
        {
            using var h = new Harness();
            // With traces toggled on, a click on a marker draws its trace.
            string s = h.Do(MilOff, Refresh, Traces, "click ae0001");
            var row = Data.acTypeCountList.Find(x => x.ACType == "C17");
            // The trace line shows the end colour first, then the start colour; Regex.Escape is
            // needed because the colour text holds parentheses and dots.
            Assert.Matches("trace ae0001_\\d+: 30 pts " + Regex.Escape(row.traceColorEnd + " > " + row.traceColorStart), s);
            // The capture takes the first parenthesised vector after @ on the marker line, so the
            // camera line must show the marker's own position.
            Assert.Contains("camera: " + Regex.Match(s, "marker ae0001: .* @ (\\(.*?\\))").Groups[1].Value, s);

            // A second click on the same aircraft removes its trace.
            Assert.DoesNotContain("trace ae0001_", h.Do("click ae0001"));
        }

        [Fact]
        public void TraceDepthSetsReadoutAndRows_TracesOffClearsAll()
        {
            using var h = new Harness();
            // Slider value 6 reads as 24 hours, 86400 s, and the trace then has 1440 points, one
            // every 60 s over that span.
            string s = h.Do(MilOff, Refresh, Traces, "UIController.traceLengthSlider = 6", "click ae0001");
            Assert.Contains("trace depth 24 hrs", s);
            Assert.Contains("traces on 86400s", s);
            Assert.Matches("trace ae0001_\\d+: 1440 pts", s);

            // Slider value 2 sets 3600 s; turning traces off removes every trace, and the leading
            // newline matches only lines that begin with trace.
            s = h.Do("UIController.traceLengthSlider = 2", Traces);
            Assert.Contains("traces off 3600s", s);
            Assert.DoesNotContain("\ntrace ", s);
        }

        [Fact]
        public void BulkTraces_TypeButtonWatchlistAndNoHistory()
        {
            using var h = new Harness();
            // The Trace button on a type's row traces every aircraft of that type, and a second
            // press removes those traces.
            string s = h.Do(MilOff, Refresh, TypePanel, "press TypeButton_C172/Trace");
            Assert.Contains("traces on", s);
            Assert.Matches("trace a00002_\\d+: 30 pts", s);
            Assert.DoesNotContain("trace a00002_", h.Do("press TypeButton_C172/Trace"));

            h.Do("UIController.WatchListAuxPanelButtonPress");
            foreach (string hex in new[] { "ae0001", "a00001", "c0ffee" })
                h.Do("UIController.watchlistAddFromInput = " + hex, "UIController.AddToWatchlistFromHexInput watchlistAddFromInput");
            // Reopening the panel looks each entry up again, which rebuilds the type list from one aircraft.
            s = h.Do("UIController.WatchListAuxPanelButtonPress", "UIController.WatchListAuxPanelButtonPress",
                "UIController.ShowAllWatchListTracesButtonPress");
            Assert.Contains("status: [ TRACE PROCESSING COMPLETE in", s);
            Assert.Contains("trace ae0001_", s);
            Assert.Contains("trace a00001_", s);
            Assert.DoesNotContain("trace c0ffee_", s);

            // The per-entry Trace button reports the hex when no track is found for it.
            Assert.Contains("status: No Track Found | c0ffee", h.Do("press favAcButtonc0ffee/Trace"));
        }

        [Fact]
        public void PickedTraceColoursColourTheNextTrace_SurviveRestart_RebuildMakesNewOnes()
        {
            using var h = new Harness();
            // The trace line lists the end colour first, so this is end green and start red, the
            // pair the swatch presses below pick.
            const string GreenRed = ": 30 pts RGBA(0.000, 1.000, 0.000, 1.000) > RGBA(1.000, 0.000, 0.000, 1.000)";
            // The Color button opens the picker for the B738 row, and the readout names that type.
            Assert.Contains("typeReadout: B738", h.Do(MilOff, Refresh, TypePanel, "press TypeButton_B738/Color"));
            string s = h.Do("press StartSwatch", "press Palette0", "press EndSwatch", "press Palette3",
                "press TypeButton_B738/ColorClose", "UIController.CloseTraceColorPicker", "press TypeButton_B738/Trace");
            Assert.DoesNotContain("[colorPickerButtonPanel]", s);
            Assert.Contains(GreenRed, s);

            // Restart keeps the data folder, so the picked colours are read back from the saved
            // data.
            h.Restart();
            Assert.Contains(GreenRed, h.Do(Refresh, "press TypeButton_B738/Trace"));

            // Clearing and rebuilding makes new colours, so after the restart the B738 start
            // colour is no longer the red picked above; 19 types have icons, and each has a
            // colour.
            h.Do("SaveSerial.ClearIconsAndColors", "SaveSerial.RebuildIconsAndColors");
            h.Restart();
            Assert.Equal(19, Data.acTypeIcons.Count);
            Assert.Equal(Data.acTypeIcons.Count, Data.typeTraceColors.Count);
            Assert.NotEqual(Color.red, Data.typeTraceColors.Find(x => x.acType == "B738").traceColorStart);

            // An empty colour list is saved and read back; the colours are then made again.
            h.Do("SaveSerial.ClearIconsAndColors", "SaveSerial.SavePlayerTraceColorData");
            h.Restart();
            Assert.Equal(19, Data.typeTraceColors.Count);
        }

        [Fact]
        public void HudExtrasToggleDetailsAndButtons_AndCopyHexToFlightHistory()
        {
            using var h = new Harness();
            // One press each of the details and flip buttons hides the details panel and the HUD
            // buttons panel; a second press of each shows them again, with the details button
            // drawn green.
            string s = h.Do(MilOff, Refresh, "hover a00001", "UIController.HudDeeperDeetsButtonPress hudMfdDeeperDeetsButtonImage",
                "UIController.FlipHudMfdButtonPress");
            Assert.DoesNotContain("deeperDeetsPanel:", s);
            Assert.DoesNotContain("HudMdfButtonsPanel:", s);

            s = h.Do("UIController.HudDeeperDeetsButtonPress hudMfdDeeperDeetsButtonImage", "UIController.FlipHudMfdButtonPress",
                "UIController.HudFlightHistoryButtonPress");
            // The flight history button copies the hovered hex into the history panel's input and
            // turns time travel on.
            Assert.Contains("deeperDeetsPanel:", s);
            Assert.Contains("hudMfdDeeperDeetsButtonImage: RGBA(0.200, 0.800, 0.200, 1.000)", s);
            Assert.Contains("[FlightHistoryPanel]\n  hexCodeInput: [a00001]", s);
            Assert.Contains("time-travel on", s);
        }
    }
}
