/*
 * Checks TFR drawing, time travel, playback and flight history against the harness's served data.
 * Expected positions come from the GameController's own coordinate conversions, so they follow any
 * change of home or height factor. Dates are built relative to today in UTC, so the served history
 * must lie one and three days back. Each test drives the app with command strings and reads the
 * screen text or scene objects.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // TFRs, time travel, playback, flight history, history traces.
    public class TfrHistoryTests
    {
        /// <summary>
        /// Today's UTC date minus back days in the given format; for example, Day(1, "MMddyy") is
        /// yesterday as six digits, as used in history button names.
        /// </summary>
        static string Day(int back, string format) => DateTime.UtcNow.Date.AddDays(-back).ToString(format);

        /// <summary>
        /// F prefixes FlightHistoryProcessing commands; Panel opens the flight history panel.
        /// </summary>
        const string F = "FlightHistoryProcessing.", Panel = "UIController.AUXShowFlightHistoryPanel flightHistoryAuxButtonImage";

        /// <summary>
        /// Builds the command that sets the date picker to yesterday at the given UTC time; for
        /// example, Pick("11:00:00").
        /// </summary>
        static string Pick(string time) => "DatePickerControl.DateGlobal = " + Day(1, "yyyy-MM-dd") + "T" + time;

        /// <summary>
        /// Two decimals per axis, so float noise below the printed precision doesn't break string
        /// comparisons.
        /// </summary>
        static string At(Vector3 p) => p.x.ToString("F2") + "," + p.y.ToString("F2") + "," + p.z.ToString("F2");

        // The first point of every outline and ring, lowest first.
        static string Rings() => string.Join(" ", Object.FindObjectsOfType<TFRGeometryDraw>()
            .Select(d => d.GetComponent<LineRenderer>().GetPosition(0)).OrderBy(p => p.y).Select(At));

        /// <summary>
        /// One horizontal spot for the TFR at 37.2, -95.8, with heights for 0, 1000, 3000 and 5000
        /// ft in rising order to match the y ordering in Rings.
        /// </summary>
        static string Expected(GameController.GameController gc)
        {
            var xz = gc.GetWorldPositionsFromData(37.2, -95.8);
            return string.Join(" ", new[] { 0, 1000, 3000, 5000 }.Select(ft =>
                At(new Vector3((float)xz.x, (float)gc.GetWorldAltitudeFromData(ft), (float)xz.y))));
        }

        [Fact]
        public void Tfrs_DrawListFlyToAndKeepTheirPlaceOnHeightChange()
        {
            using var h = new Harness();
            // A direct load must report completion, list the TFR button and draw its five-point
            // shape with rings at four heights.
            string screen = h.Do("TfrProcessing.LoadTFRsDirect");
            Assert.Contains("status: DOWNLOADING TFR DATA COMPLETE [LaminarData]", screen);
            Assert.Contains("TFRButton_4/0101: ZKC | TEMPORARY FLIGHT RESTRICTIONS NEAR INDEPENDENCE KS", screen);
            Assert.Contains("tfr 4/0101_sw1: 5 pts", screen);
            var gc = Object.FindObjectOfType<GameController.GameController>();
            Assert.Equal(Expected(gc), Rings());

            // Pressing the TFR shows its details, SFC to FL050, and moves the camera to the TFR's
            // x and the 5000 ft height.
            screen = h.Do("press TFRButton_4/0101");
            Assert.Contains("TFRdeetsPanelText: SECURITY | ZKC | SFC ft TO FL050 ft | 2026-12-01T12:00:00Z TO", screen);
            Assert.Contains("camera: (" + gc.GetWorldPositionsFromData(37.2, -95.8).x.ToString("F1") + ", " + gc.GetWorldAltitudeFromData(5000).ToString("F1"), screen);

            // After the height factor changes the rings must be redrawn at the new scale; Expected
            // reads the new factor through the controller.
            h.Do("UIController.heightFactorSlider = 3");
            Assert.Equal(Expected(gc), Rings());

            // A second load lists each TFR once.
            Assert.Single(Regex.Matches(h.Do("TfrProcessing.LoadTFRsDirect"), "TFRButton_4/0101:"));

            // Closing must hide both the list and the details panels.
            screen = h.Do("UIController.TFRPanelClose");
            Assert.DoesNotContain("[TFRmainPanel]", screen);
            Assert.DoesNotContain("[TFRdeetsPanel]", screen);
        }

        [Fact]
        public void Tfrs_WithoutKey_ShowTheErrorAndDrawNothing()
        {
            using var h = new Harness();
            // Assigning nothing clears the key, so the download fails with a protocol error and no
            // TFR or button is made.
            string screen = h.Do("TfrProcessing.KeyValue =", "TfrProcessing.LoadTFRsDirect");
            Assert.Contains("status: DOWNLOADING TFR DATA [LaminarData] ERRORProtocolError", screen);
            Assert.DoesNotContain("tfr ", screen);
            Assert.DoesNotContain("TFRButton_", screen);
        }

        [Fact]
        public void TimeTravel_ShowsTrafficAtPickedTime_AndTraceUpToIt()
        {
            using var h = new Harness();
            string screen = h.Do("UIController.AUXShowTimeTravelPanelSwitch timeTravelModeAuxButtonImage",
                Pick("11:00:00"), "UIController.AUXRefreshButtonPressed");
            // Entering time travel turns the mil-only filter off.
            Assert.Contains("mil off", screen);
            var gc = Object.FindObjectOfType<GameController.GameController>();
            var xz = gc.GetWorldPositionsFromData(37.6, -95.4);
            // The marker sits where the served history puts a00005 at 11:00: 37.6, -95.4 at 24000
            // ft.
            Assert.Contains("marker a00005: - @ (" + xz.x.ToString("F1") + ", " + gc.GetWorldAltitudeFromData(24000).ToString("F1"), screen);

            screen = h.Do("UIController.AUXShowTraceToggleChange", "click a00005");
            // end is 11:00 yesterday in Unix seconds; the trace name carries end minus 1800, so
            // the trace covers the 30 minutes before the picked time in 30 points (if end were
            // 1000000 the name would hold 998200).
            long end = (long)(DateTime.UtcNow.Date.AddDays(-1).AddHours(11) - DateTime.UnixEpoch).TotalSeconds;
            Assert.Contains("trace a00005_" + (end - 1800) + ": 30 pts", screen);
        }

        [Fact]
        public void Playback_StepsTheDateAndTraffic_ForwardStopsAtNow()
        {
            using var h = new Harness();
            // Step slider 60 with a 10:30 start; two seconds of forward play must move the picked
            // time past 10:30 and move the marker.
            h.Do("UIController.AUXShowTimeTravelPanelSwitch timeTravelModeAuxButtonImage", "TimeTravelMode.timeTravelStepSlider = 60",
                Pick("10:30:00"), "UIController.AUXRefreshButtonPressed");
            var picker = Object.FindObjectOfType<DatePickerControl>();
            var marker = GameObject.Find("a00005").transform;
            Vector3 start = marker.position;

            // The step-change call lets the last tick's round finish before play stops.
            string screen = h.Do("TimeTravelMode.StartPlayForward", "wait 2", "TimeTravelMode.TimeTravelStepChange", "TimeTravelMode.StopPlay");
            // Home time: the home's UTC offset (Coffeyville, -6 h) applied to the picked UTC time.
            Assert.Contains("homeDateText: " + picker.DateGlobal.AddHours(-6).ToString("g"), screen);
            Assert.True(picker.DateGlobal > DateTime.Parse(Day(1, "yyyy-MM-dd") + "T10:30:00"));
            Assert.NotEqual(start, marker.position);

            DateTime before = picker.DateGlobal;
            // Speed 10 in reverse for 2 s must move the date back from where forward play stopped.
            h.Do("TimeTravelMode.speedControllerSlider = 10", "TimeTravelMode.StartPlayReverse", "wait 2", "TimeTravelMode.StopPlay");
            Assert.True(picker.DateGlobal < before);

            // From now, forward play can't pass the present: the date stays within a second of
            // UtcNow and the forward button returns to white.
            screen = h.Do("TimeTravelMode.ResetTimeToUtcNow", "TimeTravelMode.StartPlayForward", "wait 3", "TimeTravelMode.StopPlay");
            Assert.Contains("playFwdButtonImage: RGBA(1.000, 1.000, 1.000, 1.000)", screen);
            Assert.True(picker.DateGlobal <= DateTime.UtcNow.AddSeconds(1));
        }

        [Fact]
        public void FlightHistory_ListsEachDayTheHexFlew_NewestFirst()
        {
            using var h = new Harness();
            // The hex typed as A00005 lists under a00005; four days back gives two flights, newest
            // first, each from 10:00 to 12:00 lasting 2h 0 m.
            string screen = h.Do(Panel, F + "hexCodeInput = A00005", F + "daysBackInput = 4", F + "StartFlightHistoryProcessing");
            Assert.Contains("countTextReadout: 2\n  HistoryButtons:\n    a00005" + Day(1, "MMddyy") + ":  | " + Day(1, "MM/dd/yyyy")
                + " | 10:00 | 12:00 | 2h 0 m\n    a00005" + Day(3, "MMddyy") + ":  | " + Day(3, "MM/dd/yyyy") + " | 10:00 | 12:00 | 2h 0 m", screen);
        }

        [Fact]
        public void FlightHistory_UnparsableDaysOrUnknownHex_GiveNoButton()
        {
            using var h = new Harness();
            // A days value that isn't a number gives no results, and an unknown hex gives zero and
            // no button list.
            string screen = h.Do(Panel, F + "hexCodeInput = a00005", F + "daysBackInput = four", F + "StartFlightHistoryProcessing");
            Assert.Contains("countTextReadout: 0", screen);
            screen = h.Do(F + "hexCodeInput = ffffff", F + "daysBackInput = 4", F + "StartFlightHistoryProcessing");
            Assert.Contains("countTextReadout: 0", screen);
            Assert.DoesNotContain("HistoryButtons:", screen);
        }

        [Fact]
        public void HistoryTrace_FlipsOnAndOff_ClearEmptiesListTracesAndDate()
        {
            using var h = new Harness();
            // Turns the mil flag off, loads traffic at 11:00 yesterday and lists the a00005
            // history over four days.
            h.Do(Panel, "UIController.AUXSetMilFlagButtonPress milFlagButtonImage",
                Pick("11:00:00"), "UIController.AUXRefreshButtonPressed",
                F + "hexCodeInput = a00005", F + "daysBackInput = 4", F + "StartFlightHistoryProcessing");
            // dayStart is 10:00 yesterday; the history trace is named after its start and holds
            // 121 points over the two hours.
            long dayStart = (long)(DateTime.UtcNow.Date.AddDays(-1).AddHours(10) - DateTime.UnixEpoch).TotalSeconds;
            var entry = GameObject.Find("a00005" + Day(1, "MMddyy")).GetComponent<AcFlightHistoryEntry>();

            // The first press draws the trace and turns the entry border green; the second press
            // removes the trace.
            Assert.Contains("trace a00005_" + dayStart + ": 121 pts", h.Do("press " + entry.name));
            Assert.Equal(Color.green, entry.buttonBorderImage.color);
            Assert.DoesNotContain("trace ", h.Do("press " + entry.name));

            // Clearing removes the buttons and the drawn traces and resets the picker to today's
            // UTC date, even after the three-day entry was pressed.
            string screen = h.Do("press a00005" + Day(3, "MMddyy"), F + "ClearFlightHistoryUI");
            Assert.DoesNotContain("HistoryButtons:", screen);
            Assert.DoesNotContain("trace ", screen);
            Assert.Equal(DateTime.UtcNow.Date, Object.FindObjectOfType<DatePickerControl>().DateGlobal.Date);
        }
    }
}
