/*
 * Drives the app end to end through a Harness: each test sends text commands with Do and inspects
 * the returned screen text, scene objects or files under DataPath. Restart starts the scene again
 * from the same data folder, so anything seen afterwards must have been written out and read back.
 * Has and Lacks assert that every listed fragment is, or is not, in the screen text. Each harness
 * is disposed when its test ends through using.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using GC = GameController.GameController;

namespace Tests
{
    // Start-up, reset and logout, preferences, sliders, panels, camera, screenshot, popup help.
    public class StartupTests
    {
        /// <summary>
        /// Button colours exactly as Color.ToString prints them, used to tell a switched-on panel
        /// button from a switched-off one.
        /// </summary>
        const string On = "RGBA(0.200, 0.800, 0.200, 1.000)", Off = "RGBA(0.500, 0.500, 0.500, 1.000)";

        /// <summary>
        /// Returns the first active object of type T in the scene, or null when there is none.
        /// </summary>
        static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        /// <summary>
        /// Fails on the first listed fragment missing from the screen; an empty list always passes.
        /// </summary>
        static void Has(string screen, params string[] parts) { foreach (var p in parts) Assert.Contains(p, screen); }

        static void Lacks(string screen, params string[] parts) { foreach (var p in parts) Assert.DoesNotContain(p, screen); }

        [Fact]
        public void FirstStartShowsDefaultsAndWritesFiles_SecondStartRestoresThem()
        {
            using var h = new Harness();
            // A fresh data folder must give the default home and its resolved place name, and the
            // default preference flags, and must create both settings files.
            Has(h.Player.Show(), "home: ENTER NEW LOCATION... | 37.09024 -95.712891", "location: Coffeyville, Kansas, United States",
                "prefs: mil on | direct off | load-all off | auto-refresh off 5s | search 150");
            Assert.True(File.Exists(Path.Combine(h.DataPath, "PlayerSettings.dat")));
            Assert.True(File.Exists(Path.Combine(h.DataPath, "PlayerTraceColors.dat")));

            // Changes home, a panel switch, the callsign label, a slider, the C17 trace colour and
            // a watchlist entry, so the restart below has something to restore in each saved area.
            h.Do("UIController.uiSearchLocInputField = Coffeyville", "GameController.UpdateNewLocationFromInput",
                "UIController.AUXShowSearchPanelSwitch searchPanelButtonImage", "UIController.ShowAcLblCallstch acLabelCallImage",
                "UIController.heightFactorSlider = 25", "UIController.AUXRefreshButtonPressed",
                "UIController.ShowTypeListPanelSwitch typeListPanelAuxButtonImage", "press TypeButton_C17/Color", "press Palette3",
                "press TypeButton_C17/ColorClose", "UIController.CloseTraceColorPicker", "UIController.WatchListAuxPanelButtonPress",
                "UIController.watchlistAddFromInput = ae0002", "UIController.AddToWatchlistFromHexInput watchlistAddFromInput",
                "UIController.WatchListAuxPanelButtonPress");
            h.Restart();
            // The typed home now shows its resolved coordinates, and the C17 start swatch must
            // read back the colour picked before the restart.
            Has(h.Do("UIController.AUXRefreshButtonPressed", "press TypeButton_C17/Color"), "home: Coffeyville | 37.0373 -95.6164",
                "watchlist \"ae0002,", "labels: call on", "[searchPanel]", "heightFactorSlider: 25",
                "StartSwatch: RGBA(0.000, 1.000, 0.000, 1.000)");
        }

        [Fact]
        public void PreferencesSaveSurvivesRestart_CloseWithoutSaveKeepsThem()
        {
            using var h = new Harness();
            // Auto-refresh is switched on first so the next screen can show that opening
            // preferences and editing leaves it off.
            Assert.Contains("auto-refresh on", h.Do("UIController.AUXAutoRefeshButtonSwitch"));
            // The refresh slider value 23 reads back as 25, so the panel snaps the interval to the
            // step shown.
            Has(h.Do("UIController.PreferecnesButtonPressed", "PreferencesSlidersUpdate.directFeedIpAddressInput = 127.0.0.1:1",
                "PreferencesSlidersUpdate.directFeedIP_UiToggle = on", "PreferencesSlidersUpdate.prefPanelRefreshSlider = 23"),
                "direct on | load-all off | auto-refresh off 25s", "prefPanelRefreshSliderReadout: 25");
            Lacks(h.Do("PreferencesSlidersUpdate.SavePreferenceFromPanelButtonClick"), "[SettingsPanelDisplay]");

            h.Restart();
            // After restart the panel shows the saved direct-feed toggle and address.
            Has(h.Do("UIController.PreferecnesButtonPressed"), "directFeedIP_UiToggle: on", "directFeedIpAddressInput: [127.0.0.1:1]");
            // Closing without saving keeps the values saved before the restart, which still show
            // in the prefs line.
            string screen = h.Do("UIController.PreferencesCloseWoSave");
            Lacks(screen, "[SettingsPanelDisplay]");
            Has(screen, "direct on | load-all off | auto-refresh off 25s");
        }

        [Fact]
        public void SlidersRescaleMarkersAndTraces_UiScaleClamped_AllSaved()
        {
            using var h = new Harness();
            // Loads traffic, turns traces on and clicks a marker, so that one acTrace line exists
            // to measure.
            h.Do("UIController.AUXRefreshButtonPressed", "UIController.AUXShowTraceToggleChange", "click ae0001");
            var cube = GameObject.Find("ae0001").GetComponent<TrafficCube>();
            var trace = GameObject.FindGameObjectsWithTag("acTrace")[0].GetComponent<LineRenderer>();
            // Heights before the change; the default height factor is 17 (see the reset test), so
            // setting 34 must double every y, marker and trace alike.
            float y = cube.transform.position.y, traceY = trace.GetPosition(0).y;
            h.Do("UIController.heightFactorSlider = 34", "UIController.trafficScalerSlider = 0.2", "UIController.mouseSensitivitySlider = 2.5");
            Assert.Equal(2 * y, cube.transform.position.y, 3);
            Assert.Equal(2 * traceY, trace.GetPosition(0).y, 3);
            // Traffic scaler 0.2 must set both the marker's scale container and the trace's start
            // width to that same value.
            Assert.Equal(0.2f, cube.GetComponent<TrafficCubeScaler>().scaleContainer.transform.localScale.x);
            Assert.Equal(0.2f, trace.startWidth);
            Assert.Equal(2.5f, Find<NewCameraMover>().currentMouseSensitivityGlobal);

            // Pointer down on the resize handle puts the status into resizing mode; the drag
            // events that follow change the canvas scale.
            Assert.Contains("status: [ RESIZING UI ]", h.Do("ResizeUiScale.OnPointerDown 0,1"));
            // One hundred drags up must stop at 1.5 and one hundred fifty drags down must stop at
            // 0.4, so the scale is clamped to that range.
            for (int i = 0; i < 100; i++) h.Player.Run("ResizeUiScale.OnDrag 0,1");
            Assert.Equal(1.5f, Find<GC>().canvasScaler.scaleFactor, 3);
            for (int i = 0; i < 150; i++) h.Player.Run("ResizeUiScale.OnDrag 0,-1");
            Assert.Equal(0.4f, Find<GC>().canvasScaler.scaleFactor, 3);

            // After restart the three sliders, the camera sensitivity and the clamped UI scale
            // must all come back from the saved settings.
            h.Restart();
            Has(h.Player.Show(), "heightFactorSlider: 34", "trafficScalerSlider: 0.2", "mouseSensitivitySlider: 2.5");
            Assert.Equal(2.5f, Find<NewCameraMover>().currentMouseSensitivityGlobal);
            Assert.Equal(0.4f, Find<GC>().canvasScaler.scaleFactor, 3);
        }

        [Fact]
        public void DestroyedMarker_IsLeftOutOfLaterScaleAndHomeChanges()
        {
            using var h = new Harness();
            h.Do("UIController.AUXRefreshButtonPressed");
            // The marker is destroyed outside the app's own removal, so the rescale and zoom below
            // must pass over the missing object while the other marker still takes the new scale.
            UnityEngine.Object.DestroyImmediate(GameObject.Find("ae0002"));
            h.Do("UIController.trafficScalerSlider = 0.2", "MapZoom.UpdateZoomLevel");
            Assert.Equal(0.2f, GameObject.Find("ae0001").GetComponent<TrafficCubeScaler>().scaleContainer.transform.localScale.x);
        }

        [Fact]
        public void ResetAllRestoresDefaultsClearsTrafficShowsLoginAndForgetsLogin()
        {
            using var h = new Harness();
            string file = Path.Combine(h.DataPath, "PlayerSettings.dat");
            // Sets the login memory and non-default values so the reset has something to undo; the
            // saved file must hold the user name before the reset.
            h.Do("PlayerSettings.autologin = true", "PlayerSettings.combuRememberLogin = True", "PlayerSettings.combuSavedUsername = pilot",
                "UIController.heightFactorSlider = 30", "UIController.AUXSetMilFlagButtonPress milFlagButtonImage", "UIController.AUXRefreshButtonPressed");
            Assert.Contains("pilot", File.ReadAllText(file));
            // With autologin on, the login screen is not shown before the reset.
            Lacks(h.Player.Show(), "login: shown");

            string screen = h.Do("UIController.PreferecnesButtonPressed", "UIController.ResetAllPrefsFromPreferencesButtonPress");
            // Reset restores mil on and height factor 17, removes every marker, closes the
            // settings panel and shows login.
            Has(screen, "login: shown", "prefs: mil on", "heightFactorSlider: 17");
            Lacks(screen, "marker ", "[SettingsPanelDisplay]");
            string saved = File.ReadAllText(file);
            Assert.DoesNotContain("pilot", saved);
            // The saved JSON must hold autologin as false and remember-login as the string False,
            // with the user name gone.
            Assert.Contains("\"autologin\":false,\"combuRememberLogin\":\"False\"", saved);
        }

        [Fact]
        public void PanelSwitchesShowPanelsColourButtonsAndAreRestored()
        {
            using var h = new Harness();
            // Presses seven panel buttons once each; the first five open their panels, the
            // experimental button turns a yellow shade, and the other three show Off with their
            // panels hidden.
            string screen = h.Do("press UIController.searchPanelButtonImage", "press UIController.mapOptionsAuxButtonImage",
                "press AUXExperimentalButton", "press UIController.showLabelnDeclutterImage", "press UIController.uiSliderPanelButtonImage",
                "press UIController.locationChangeAuxPanelButtonImage", "press UIController.showJumpterAudButtonImage");
            Has(screen, "[searchPanel]", "[mapOptionsPanel]", "[experimentalPanel]", "[declutterPanel]", "[acLabelsUIPanel]",
                "searchPanelButtonImage: " + On, "AUXExperimentalButton: RGBA(1.000, 0.922, 0.016", "uiSliderPanelButtonImage: " + Off,
                "locationChangeAuxPanelButtonImage: " + Off, "showJumpterAudButtonImage: " + Off);
            Lacks(screen, "[heightFactorPanel]", "[locationChangePanel]", "jumper:");
            // The auxiliary switch hides the auxiliary panel, and that hidden state must also hold
            // after restart.
            Lacks(h.Do("UIController.AuxiliaryPanelSwitch auxPanelButtonImage"), "[auxilaryPanel]");

            h.Restart();
            Lacks(h.Player.Show(), "[auxilaryPanel]");
            // Reopening the auxiliary panel after restart must bring back the sub-panels and
            // button colours from before.
            screen = h.Do("UIController.AuxiliaryPanelSwitch auxPanelButtonImage");
            Has(screen, "[mapOptionsPanel]", "searchPanelButtonImage: " + On, "uiSliderPanelButtonImage: " + Off);
            Lacks(screen, "[heightFactorPanel]", "[locationChangePanel]", "jumper:");
        }

        [Fact]
        public void CameraMovesTurnsWithinPitchLimitsResetsAndFliesToFavourite()
        {
            using var h = new Harness();
            var rig = Find<GC>().cameraContainer.transform;
            // Holding w with a forward move input, then e with lift input, for 0.2 s each must
            // move the rig forward on z and up on y.
            h.Do("key w down", "NewCameraMover.OnMove 0,1", "wait 0.2", "key w up", "NewCameraMover.OnMove 0,0",
                "key e down", "NewCameraMover.OnLiftUp 1", "wait 0.2", "key e up", "NewCameraMover.OnLiftUp 0");
            Assert.True(rig.position.z > 1 && rig.position.y > 1);
            var pitch = Find<NewCameraMover>().camPitchContainer.transform;
            // Looking far down with the right mouse held pins pitch at 89 degrees; looking far up
            // stops at 330, that is -30 degrees, since localEulerAngles reports 0 to 360.
            h.Do("key mouseright down", "NewCameraMover.OnLook 0,-500", "wait 1");
            Assert.Equal(89f, pitch.localEulerAngles.x, 2);
            h.Do("NewCameraMover.OnLook 0,500", "wait 1", "NewCameraMover.OnLook 0,0", "key mouseright up");
            Assert.Equal(330f, pitch.localEulerAngles.x, 2);
            var cam = Find<GC>().UIMainCamera.transform;
            // After 0.2 s of scrolling in, the camera's local z has risen above -36.5.
            h.Do("NewCameraMover.OnScroll 0,1", "wait 0.2");
            Assert.True(cam.localPosition.z > -36.5f);
            // Zooming in stops at the near limit (local z -5).
            h.Do("wait 4", "NewCameraMover.OnScroll 0,0");
            Assert.InRange(cam.localPosition.z, -5.2f, -5f);

            // Reset returns the rig to the origin; the favourites panel then shows a CamFavButton
            // entry 2, and pressing 2 flies to its stored position and distance within 3 s.
            Assert.Contains("camera: (0.0, 0.0, 0.0)", h.Do("NewCameraMover.ResetMainCameraPosition"));
            Assert.Contains("CamFavButton(Clone): 2", h.Do("UIController.FavCamsPanelSwitch"));
            Assert.Contains("camera: (20.0, 15.0, -20.0) dist -37", h.Do("press 2", "wait 3"));
        }

        [Fact]
        public void ScreenshotGoesToChosenFolder_CancelledDialogGivesEmptyFolder()
        {
            using var h = new Harness();
            string dir = Path.Combine(h.DataPath, "shots");
            // In this setup the folder dialog's answer comes from FOLDER_DIALOG_RESULT.
            Environment.SetEnvironmentVariable("FOLDER_DIALOG_RESULT", dir);
            // The file name carries a six-digit date and a six-digit time stamp, under the chosen
            // folder.
            Assert.Matches(@"Screenshot saved to path: .*/shots/SkyGlass_\d{6}-\d{6}\.png", h.Do("UIController.TakeScreenshotButtonPress"));
            Assert.Single(Directory.GetFiles(dir, "SkyGlass_*.png"));
            // The chosen folder is kept and shown in the preferences panel.
            Assert.Contains("prefsPanel_fileSavePathText: " + dir, h.Do("UIController.PreferecnesButtonPressed"));
            // Reset all forgets the folder, so the next screenshot asks for one again.
            Environment.SetEnvironmentVariable("FOLDER_DIALOG_RESULT", dir + "2");
            h.Do("UIController.ResetAllPrefsFromPreferencesButtonPress", "UIController.TakeScreenshotButtonPress");
            Assert.Single(Directory.GetFiles(dir + "2", "SkyGlass_*.png"));

            using var cancelled = new Harness();
            // This harness's dialog gives no folder, so the second screen line, the status, ends
            // with an empty path.
            Assert.Equal("status: <b>Selected folder</b>: ", cancelled.Do("UIController.TakeScreenshotButtonPress").Split('\n')[1]);
        }

        [Fact]
        public void PopupHelpShowsOnlyWhileHelpIsOn()
        {
            using var h = new Harness();
            // With help on, the pop-up shows the control's help text, and popping down hides it.
            Assert.Contains("popupText: Refresh the traffic now", h.Do("PopupHelperUnit.PopUpTheHelp"));
            Lacks(h.Do("PopupHelperUnit.PopDownTheHelp"), "[popupHelpPanel]");
            // Turning help off greys its button, after which a pop-up call shows nothing.
            string screen = h.Do("press UIController.popupHelpButtonImage", "PopupHelperUnit.PopUpTheHelp");
            Lacks(screen, "[popupHelpPanel]");
            Has(screen, "popupHelpButtonImage: " + Off);
        }
    }
}
