/*
 * Checks how traffic reaches the map: refreshes from the military and internet feeds, raw batches
 * pushed into DataController coroutines, load-all, a direct receiver, auto-refresh, manual loads,
 * search, declutter filters, labels, full stop, clear all and pool reset. Markers pulls the hex
 * from every marker line of the screen and sorts them, so sets compare regardless of draw order.
 * MilOff toggles the mil flag, which starts on, so later refreshes use the wider feed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Tests
{
    // Loading and searching traffic, declutter and labels, full stop, clear all.
    public class TrafficTests
    {
        const string Refresh = "UIController.AUXRefreshButtonPressed", MilOff = "UIController.AUXSetMilFlagButtonPress milFlagButtonImage";

        /// <summary>
        /// Multiline makes ^ match at each line start, so only lines beginning with "marker "
        /// count; "marker ae0001: ..." yields ae0001.
        /// </summary>
        static string[] Markers(string screen) =>
            Regex.Matches(screen, @"^marker (\w+):", RegexOptions.Multiline).Select(m => m.Groups[1].Value).OrderBy(s => s).ToArray();

        /// <summary>
        /// Returns the first line with that start; First throws if none matches, which fails the
        /// test.
        /// </summary>
        static string Line(string screen, string start) => screen.Split('\n').First(l => l.StartsWith(start));

        [Fact]
        public void Refresh_MilFeedMovesMarkers_InternetFeedKeepsToDistance()
        {
            using var h = new Harness();
            // With the mil flag on, only the two military aircraft load.
            string screen = h.Do(Refresh);
            Assert.Equal(new[] { "ae0001", "ae0002" }, Markers(screen));
            Assert.Contains("count: Total AC Loaded 2 : 2 Showing", screen);
            // The marker is moved to the origin by hand, and the next refresh must put it back on
            // exactly the same screen line.
            string placed = Line(screen, "marker ae0001");
            GameObject.Find("ae0001").transform.position = Vector3.zero;
            screen = h.Do(Refresh);
            Assert.Equal(placed, Line(screen, "marker ae0001"));
            Assert.Equal(new[] { "ae0001", "ae0002" }, Markers(screen));

            // With mil off, five aircraft within the search distance load: two military and one
            // masked.
            screen = h.Do(MilOff, Refresh);
            Assert.Equal(new[] { "a00001", "a00002", "a00004", "ae0001", "ae0002" }, Markers(screen));
            Assert.Contains("count: Total AC Loaded 5 : 5 Showing [ Mil: 2 | Msk: 1 | Spc: 0 ]", screen);
            // The one 7700 aircraft counts once.
            Assert.Equal(1, Object.FindObjectOfType<GameController.GameController>().emergencyGeneralCount);
        }

        [Fact]
        public void Batches_WithoutAltitudeSpeedOrFlight_KeepOneMarkerPerAircraft()
        {
            using var h = new Harness();
            var data = Object.FindObjectOfType<DataController.DataController>();
            // A military-feed record with a position only, and a first-format aircraft with empty flight text, each seen twice.
            const string Mil = "{\"ac\":[{\"icao\":\"AE0009\",\"lat\":\"37.2\",\"lon\":\"-95.6\"}],\"total\":1}";
            const string First = "{\"aircraft\":[{\"hex\":\"a00009\",\"flight\":\"\",\"lat\":37.2,\"lon\":-95.6,\"seen_pos\":0.2}]}";
            // Error count before the batches, so any engine error logged during them fails the
            // final check.
            int errors = EngineHost.Errors.Count;
            // Two rounds: the second must update the same two markers rather than add duplicates.
            for (int round = 0; round < 2; round++)
            {
                // Each batch runs as a coroutine and gets a second to finish before the marker set
                // is read.
                data.StartCoroutine(data.ProcessRapidData(Mil, TimeSpan.Zero, DateTime.Now, false));
                h.Do("wait 1");
                data.StartCoroutine(data.ProcessAdsbxApiData(First, TimeSpan.Zero, false));
                Assert.Equal(new[] { "a00009", "ae0009" }, Markers(h.Do("wait 1")));
            }
            // The coroutines run to their first yield at once, so their errors come before the command.
            Assert.Equal(errors, EngineHost.Errors.Count);
        }

        [Fact]
        public void LoadAll_LoadsEveryAircraft_LocksDistanceSlider()
        {
            using var h = new Harness();
            // Load-all ignores distance: all nine aircraft load, the distance slider is disabled,
            // and the 7700 aircraft still counts once.
            string screen = h.Do(MilOff, "UIController.loadAllSearchDistanceToggle = on", Refresh);
            Assert.Equal(new[] { "a00001", "a00002", "a00003", "a00004", "ae0001", "ae0002", "c00001", "c00002", "c00003" }, Markers(screen));
            Assert.False(Object.FindObjectOfType<UIController>().uiSearchDistanctSlider.interactable);
            Assert.Equal(1, Object.FindObjectOfType<GameController.GameController>().emergencyGeneralCount);
        }

        [Fact]
        public void DirectFeed_NoReceiverFails_ReceiverShowsAll()
        {
            using var h = new Harness();
            // A receiver address on this machine where nothing listens (the default address is not called).
            string screen = h.Do("UIController.PreferecnesButtonPressed", "PreferencesSlidersUpdate.directFeedIpAddressInput = 127.0.0.1:1",
                "PreferencesSlidersUpdate.directFeedIP_UiToggle = on", Refresh);
            // The failed connection shows as a download error and leaves the map empty.
            Assert.StartsWith("status: [ DOWNLOADING ERROR : ", Line(screen, "status:"));
            Assert.Empty(Markers(screen));

            // Typed with its scheme, the receiver's address is used as it is.
            screen = h.Do("PreferencesSlidersUpdate.directFeedIpAddressInput = http://" + h.ServerAddress, Refresh);
            Assert.Equal(9, Markers(screen).Length);
        }

        [Fact]
        public void AutoRefresh_SnapsInterval_RunsRoundsUntilSwitchedOff()
        {
            using var h = new Harness();
            // Slider value 13 snaps to a 15 s interval.
            string screen = h.Do("UIController.autoRefreshAuxSlider = 13", "UIController.AUXAutoRefeshButtonSwitch");
            Assert.Contains("autoRefreshAuxReadout: Auto Refresh: 15 sec", screen);
            // The count text is overwritten with "none", so a count line showing later proves a
            // round ran within 20 s; after switching off, "none" remains.
            screen = h.Do("wait 1", "GameController.trafficCountDisplayText = none", "wait 20");
            Assert.Contains("count: Total AC Loaded 2 : 2", screen);
            screen = h.Do("UIController.AUXAutoRefeshButtonSwitch", "GameController.trafficCountDisplayText = none", "wait 20");
            Assert.Contains("count: none", screen);
        }

        [Fact]
        public void ManualLoads_MilitaryFeed_GridAroundHome_AndV2ByType()
        {
            using var h = new Harness();
            // The XS button loads the military feed alone; with mil off the XS API grid around
            // home gives five; the V2 type query for A320 adds a00003.
            Assert.Equal(new[] { "ae0001", "ae0002" }, Markers(h.Do("UIController.AUXLoadXSButtonPress")));
            Assert.Equal(5, Markers(h.Do(MilOff, "UIController.AUXLoadXSApiButtonPress")).Length);
            Assert.Contains("marker a00003:", h.Do("UIController.testingInputFieldText = A320", "UIController.ApiV2Testing type"));
        }

        [Fact]
        public void Search_ByEachKey_AddsOnlyTheMatch_UnknownShowsNoData()
        {
            using var h = new Harness();
            const string Field = "UIController.searchInputfieldText = ";
            // Searches add only their matches to what is already shown, so markers pile up: the
            // callsign gives a00003, then the hex adds ae0002.
            Assert.Equal(new[] { "a00003" }, Markers(h.Do(Field + "AAL300", "UIController.AUXSearchCallsignButtonPress")));
            Assert.Equal(new[] { "a00003", "ae0002" }, Markers(h.Do(Field + "ae0002", "UIController.AUXSearchIcaoButtonPress")));
            Assert.Contains("marker a00004:", h.Do(Field + "N44PC", "UIController.AUXSearchRegistrationButtonPress"));
            Assert.Contains("marker a00001:", h.Do(Field + "7700", "UIController.AUXSearchSquakButtonPress"));
            // A callsign with no match keeps the four earlier markers and reports no returns; an
            // unknown registration reports that no aircraft came back.
            string screen = h.Do(Field + "NOBODY1", "UIController.AUXSearchCallsignButtonPress");
            Assert.Contains("[ NO RETURNS ]", Line(screen, "status:"));
            Assert.Equal(4, Markers(screen).Length);
            Assert.StartsWith("status: No Aircraft Returned", Line(h.Do(Field + "N0000", "UIController.AUXSearchRegistrationButtonPress"), "status:"));
        }

        [Fact]
        public void Declutter_NoDataBeforeLoad_DropsEachCategory_KeepsEmergency()
        {
            using var h = new Harness();
            // Before any load the filter switch has nothing to reload; after a refresh, with the
            // first filter off, a00001, a00004 and the military pair remain.
            Assert.Contains("status: [ No Data to Reload ]", h.Do(MilOff, "UIController.ShowDbFlagNormiesSwitch acLabelNormiesImage"));
            Assert.Equal(new[] { "a00001", "a00004", "ae0001", "ae0002" }, Markers(h.Do(Refresh)));
            // Dropping mil ops leaves a00001 and a00004; dropping masked leaves only a00001, the
            // emergency aircraft, whose list button shows callsign SWA100.
            Assert.Equal(new[] { "a00001", "a00004" }, Markers(h.Do("UIController.ShowDbFlagMilOpsSwitch acLabelsMilOpsImage")));
            string screen = h.Do("UIController.ShowDbFlagMaskedSwitch acLabelsMaskedImage");
            Assert.Equal(new[] { "a00001" }, Markers(screen));
            Assert.Contains("EmerButton_a00001: SWA100", screen);
            // Emergency off closes the list; an emergency aircraft is never filtered out.
            screen = h.Do("UIController.ShowFlagEMERSwitch acLabelEmergencyImage");
            Assert.DoesNotContain("[EmergencyPanel]", screen);
            Assert.Equal(new[] { "a00001" }, Markers(screen));
        }

        [Fact]
        public void LabelToggles_ChangeThePartsOnEveryMarker()
        {
            using var h = new Harness();
            // By default the label has no parts and shows "-".
            Assert.StartsWith("marker ae0001: - @", Line(h.Do(Refresh), "marker ae0001"));
            // Turning on call, type and stats gives the callsign, type and altitude joined by
            // bars.
            Assert.StartsWith("marker ae0002: TANKR2 | K35R | 25000'", Line(h.Do("UIController.ShowAcLblCallstch acLabelCallImage",
                "UIController.ShowAcLblTypeSwitch acLabelTypeButtonImage", "UIController.ShowAcLblStatsSwitch acLabelStatsButtonImage"), "marker ae0002"));
            // With call off and the icon toggled, ae0001 shows type and altitude and its detail
            // icon object is hidden.
            string screen = h.Do("UIController.ShowAcLblCallstch acLabelCallImage", "UIController.ShowAcIconSwitch1 acLabelIconButtonImage");
            Assert.StartsWith("marker ae0001: C17 | 20000'", Line(screen, "marker ae0001"));
            Assert.False(GameObject.Find("ae0001").GetComponent<TrafficCube>().acDeetsIcon.activeSelf);
        }

        [Fact]
        public void FullStop_SwitchesAutoRefreshOff_ClearAll_EmptiesMapAndHud()
        {
            using var h = new Harness();
            // Full stop turns auto-refresh off, so no count returns within 8 s, yet the markers
            // stay and can still be hovered.
            string screen = h.Do(Refresh, "UIController.AUXAutoRefeshButtonSwitch", "UIController.AUXFullSTOPButtonPress",
                "GameController.trafficCountDisplayText = none", "wait 8");
            Assert.Contains("auto-refresh off", screen);
            Assert.Contains("count: none", screen);
            Assert.Contains("[acHudPanel]", h.Do("hover ae0001"));
            // Read at once: the re-sync's time-zone lookup may write the status last.
            Object.FindObjectOfType<UIController>().AUXClearAllTrafficButtonPress();
            Assert.Equal("[ CLEARING COMPLETE ]", Object.FindObjectOfType<GameController.GameController>().debugText.text);
            // A second after clearing, the markers and the HUD are gone.
            screen = h.Do("wait 1");
            Assert.Empty(Markers(screen));
            Assert.DoesNotContain("[acHudPanel]", screen);

            // A full stop in the middle of the next batch leaves its types uncounted; a trace still takes colours.
            var ui = Object.FindObjectOfType<UIController>();
            // The refresh is started without waiting; the loop polls in 0.02 s steps, up to 500
            // times, until the first marker appears, then full stop cuts the batch short.
            ui.AUXRefreshButtonPressed();
            for (int i = 0; i < 500 && GameObject.FindGameObjectsWithTag("Traffic").Length == 0; i++) h.Do("wait 0.02");
            ui.AUXFullSTOPButtonPress();
            string hex = GameObject.FindGameObjectsWithTag("Traffic")[0].name;
            Assert.Contains("trace " + hex + "_", h.Do("UIController.AUXShowTraceToggleChange", "click " + hex));

            // Resetting the pools destroys the copies in use (the grid line); the pools stay and make new ones.
            h.Do("PreferencesSlidersUpdate.searchDistanceSlider = 200");
            // A search distance of 200 draws one grid line, found here before the pool reset.
            var grid = GameObject.FindGameObjectsWithTag("gridLine").Single();
            int pools = GameObject.FindGameObjectsWithTag("Pool").Length;
            Assert.DoesNotContain("grid ", h.Do("GameController.ResetPools"));
            // A destroyed Unity object compares equal to null through its overloaded ==.
            Assert.True(grid == null);
            Assert.Equal(pools, GameObject.FindGameObjectsWithTag("Pool").Length);
            // Changing the distance again draws a fresh five-point grid line from the same pools.
            Assert.Contains("grid gridLine(Clone): 5 pts", h.Do("PreferencesSlidersUpdate.searchDistanceSlider = 250"));
        }

        [Fact]
        public void RefreshWithoutKey_IsRefused()
        {
            using var h = new Harness();
            // The key is removed from the environment before restart, so with mil off the refresh
            // fails and loads nothing.
            Environment.SetEnvironmentVariable("API_KEY", null);
            h.Restart();
            string screen = h.Do(MilOff, Refresh);
            Assert.StartsWith("status: [ DOWNLOADING ERROR : ", Line(screen, "status:"));
            Assert.Empty(Markers(screen));
        }
    }
}
