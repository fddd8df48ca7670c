// The player's UI: the panels of the scene, the elements inside them and the events the scene wires to them.
using UnityEngine;
using UnityEngine.UI;

namespace ScenePlayer
{
    public static partial class Scene
    {
        // Elements held by two scripts are one object (e.g. the location input of UIController and of
        // GoogleCloudGeocodeApi). Panels start as the scene saves them; SyncUiPanelStates then applies
        // the preferences.
        static void BuildPanels(GameController.GameController gc, UIController ui, PreferencesSlidersUpdate prefs, MapZoom zoom,
            GoogleCloudGeocodeApi geocode, WatchListManager watch, FlightHistoryProcessing history, TfrProcessing tfr,
            TimeTravelMode timeTravel, PopupHelpManager help, CanvasNav nav, SimpleObjectPool5 emerPool, SimpleObjectPool7 tfrButtonPool)
        {
            // The five list-button colours are plain values on UIController, each fully opaque
            // (alpha 255). They need no objects, so they are set before any panel exists.
            ui.buttonColorNormies = new Color32(77, 178, 255, 255);
            ui.buttonColorMil = new Color32(255, 77, 77, 255);
            ui.buttonColorMasked = new Color32(204, 102, 255, 255);
            ui.buttonColorEmer = new Color32(255, 0, 0, 255);
            ui.buttonColorOff = new Color32(128, 128, 128, 255);

            // The refresh progress bar sits directly on the canvas rather than in a panel. Its
            // fill Image is added to the same object through Add, so it is listed among the
            // scene's components just like the RadialFill.
            var progress = Make<RadialFill>("GameController.timeToRefreshProgressBar", canvas);
            progress.fillImage = Add<Image>(progress.gameObject);
            gc.timeToRefreshProgressBar = progress;

            // The aux panel is parented to the canvas by Panel's default and built active. The
            // same GameObject is also handed to PopupHelpManager as auxPanelObject.
            ui.auxilaryPanel = Panel("UIController.auxilaryPanel", true);
            var aux = ui.auxilaryPanel.transform;
            help.auxPanelObject = ui.auxilaryPanel;
            // Two sliders live on the aux panel. The zoom slider runs 2 to 18 from 4, the same
            // range and start as the map-options zoom slider below. The camera slider runs over
            // negative values, -200 to -5, starting at -37.
            prefs.AUXZoomSlider = Sld("PreferencesSlidersUpdate.AUXZoomSlider", aux, 2f, 18f, 4f, prefs.MapZoomOnDrag);
            gc.UICamRotSlider = Sld("GameController.UICamRotSlider", aux, -200f, -5f, -37f, gc.AdjustUICamRotDstSlider);
            // The refresh button gets its listener at creation because the handler's owner already
            // exists. Its PopupHelperUnit goes on the button's own object with a fixed help text.
            var refresh = Btn("AUXRefreshButton", aux, ui.AUXRefreshButtonPressed);
            Add<PopupHelperUnit>(refresh.gameObject).helpText = "Refresh the traffic now";

            // The experimental panel is hidden and holds one input field with no listeners.
            ui.experimentalPanel = Panel("UIController.experimentalPanel", false);
            ui.testingInputFieldText = Field("UIController.testingInputFieldText", ui.experimentalPanel.transform);

            // One DatePickerControl is shared by TimeTravelMode and GameController, so both hold
            // the same object. Its homeDateText label is a child of the picker, not of the panel.
            ui.timeTravelPanel = Panel("UIController.timeTravelPanel", false);
            var tt = ui.timeTravelPanel.transform;
            var picker = Make<DatePickerControl>("DatePickerControl", tt);
            picker.homeDateText = Label("DatePickerControl.homeDateText", picker.transform);
            timeTravel.datePickerControl = picker;
            gc.datePickerControl = picker;
            // Speed runs 1 to 10 starting at 9, and step runs 1 to 60 starting at 1. Each play
            // button is a Btn, so GetComponent<Image> returns the Image that Btn added beside the
            // Button.
            timeTravel.speedControllerSlider = Sld("TimeTravelMode.speedControllerSlider", tt, 1f, 10f, 9f, timeTravel.SpeedSliderChange);
            timeTravel.timeTravelStepSlider = Sld("TimeTravelMode.timeTravelStepSlider", tt, 1f, 60f, 1f, timeTravel.TimeTravelStepChange);
            timeTravel.playFwdButtonImage = Btn("TimeTravelMode.playFwdButtonImage", tt, timeTravel.StartPlayForward).GetComponent<Image>();
            timeTravel.playRevButtonImage = Btn("TimeTravelMode.playRevButtonImage", tt, timeTravel.StartPlayReverse).GetComponent<Image>();

            // These three panels are built hidden. Only the search panel gets a child here: its
            // input field, which is also added to nav.inputs at the end.
            ui.acLabelsUIPanel = Panel("UIController.acLabelsUIPanel", false);
            ui.declutterPanel = Panel("UIController.declutterPanel", false);
            ui.searchPanel = Panel("UIController.searchPanel", false);
            ui.searchInputfieldText = Field("UIController.searchInputfieldText", ui.searchPanel.transform);

            // One hidden popup panel is shared by UIController and PopupHelpManager, and the help
            // text label is its child.
            ui.popupHelpPanel = Panel("UIController.popupHelpPanel", false);
            help.popupPanel = ui.popupHelpPanel;
            help.popupText = Label("PopupHelpManager.popupText", ui.popupHelpPanel.transform);

            ui.mapOptionsPanel = Panel("UIController.mapOptionsPanel", false);
            // Dragging the zoom slider raises MapZoomDragAcUpdate; its release (an event trigger) calls UpdateZoomLevel.
            zoom.mapSlider = Sld("MapZoom.mapSlider", ui.mapOptionsPanel.transform, 2f, 18f, 4f, zoom.MapZoomDragAcUpdate);

            // The location field calls the geocoder only when editing ends, passing no argument.
            // The lat and lon readouts are labels, not input fields, even where the geocoder's
            // field names say otherwise.
            ui.locationChangePanel = Panel("UIController.locationChangePanel", false);
            var loc = ui.locationChangePanel.transform;
            ui.uiSearchLocInputField = Field("UIController.uiSearchLocInputField", loc, geocode.OnLocationInputComplete);
            geocode.locationInputField = ui.uiSearchLocInputField;
            ui.uiSearchReadoutLat = Label("UIController.uiSearchReadoutLat", loc);
            geocode.latInputField = ui.uiSearchReadoutLat;
            ui.uiSeachReadoutLon = Label("UIController.uiSeachReadoutLon", loc);
            geocode.lonInputField = ui.uiSeachReadoutLon;
            // The search distance slider runs 50 to 500 starting at 150 and calls
            // SearchDistanceOnDrag. UIController and PreferencesSlidersUpdate hold the same slider
            // and the same readout label. The load-all toggle starts off.
            ui.uiSearchDistanctSlider = Sld("UIController.uiSearchDistanctSlider", loc, 50f, 500f, 150f, prefs.SearchDistanceOnDrag);
            prefs.searchDistanceSlider = ui.uiSearchDistanctSlider;
            ui.uiSeachDistanceReadout = Label("UIController.uiSeachDistanceReadout", loc);
            prefs.searchDistanceSliderReadout = ui.uiSeachDistanceReadout;
            ui.loadAllSearchDistanceToggle = Tgl("UIController.loadAllSearchDistanceToggle", loc, false, ui.SetAllToggleChange);

            // The favourite-camera panel is one hidden object, also GameController's
            // camFavButtonPanel.
            ui.favCamsPanel = Panel("UIController.favCamsPanel", false);
            gc.camFavButtonPanel = ui.favCamsPanel;

            // The trace length slider runs 1 to 6 starting at 1, with its readout label beside it
            // in the same panel.
            ui.traceLengthPanel = Panel("UIController.traceLengthPanel", false);
            ui.traceLengthSlider = Sld("UIController.traceLengthSlider", ui.traceLengthPanel.transform, 1f, 6f, 1f, ui.TracesDepthSliderChangeFromUI);
            ui.traceLengthSliderTextReadout = Label("UIController.traceLengthSliderTextReadout", ui.traceLengthPanel.transform);

            // The aux auto-refresh slider runs 5 to 120 from 5, the same range as the settings
            // refresh slider further down. The two are separate sliders with separate handlers.
            ui.autoRefreshAuxPanel = Panel("UIController.autoRefreshAuxPanel", false);
            ui.autoRefreshAuxSlider = Sld("UIController.autoRefreshAuxSlider", ui.autoRefreshAuxPanel.transform, 5f, 120f, 5f, ui.AutoRefreshAuxSliderChange);
            ui.autoRefreshAuxReadout = Label("UIController.autoRefreshAuxReadout", ui.autoRefreshAuxPanel.transform);

            // These four slider panels start active, unlike most top-level panels. Mouse
            // sensitivity runs 0.1 to 5 from 1, and the traffic scaler runs 0.01 to 0.5 from a
            // fixed start inside that range. ResizeUiScale is added but given no references here.
            ui.heightFactorPanel = Panel("UIController.heightFactorPanel", true);
            ui.heightFactorSlider = Sld("UIController.heightFactorSlider", ui.heightFactorPanel.transform, 1f, 50f, 17f, ui.HeightFactorSliderChange);
            ui.mouseDampeningSliderPanel = Panel("UIController.mouseDampeningSliderPanel", true);
            ui.mouseSensitivitySlider = Sld("UIController.mouseSensitivitySlider", ui.mouseDampeningSliderPanel.transform, 0.1f, 5f, 1f, ui.MouseSensitivitySliderChange);
            ui.trafficScalerSliderPanel = Panel("UIController.trafficScalerSliderPanel", true);
            ui.trafficScalerSlider = Sld("UIController.trafficScalerSlider", ui.trafficScalerSliderPanel.transform, 0.01f, 0.5f, 0.06385681f, ui.TrafficCanvasScalerSliderChange);
            ui.UiScaleSliderPanel = Panel("UIController.UiScaleSliderPanel", true);
            Make<ResizeUiScale>("ResizeUiScale", ui.UiScaleSliderPanel.transform);

            BuildColorPicker(gc, ui);

            // The type list panel is the only panel given an explicit size here, 300 by 400.
            // GetComponent finds the RectTransform that Panel added.
            ui.TypeListPanel = Panel("UIController.TypeListPanel", false);
            ui.TypeListPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 400f);
            gc.typeListPanel = ui.TypeListPanel;
            var types = ui.TypeListPanel.transform;
            // The sort button is made with no listeners because its TypeButtonSort does not exist
            // yet. Pressed is attached only after the component is added to the button's object,
            // and the component's image is the button's own Image.
            var sortButton = Btn("TypeButtonSort", types);
            var sort = Add<TypeButtonSort>(sortButton.gameObject);
            sort.image = sortButton.GetComponent<Image>();
            sort.buttonText = Label("Label", sortButton.transform, "sort by count");
            sortButton.onClick.AddPersistentListener(sort.Pressed);
            // The button container is an active child panel carrying a GridLayoutGroup.
            // ResizePanel gets the outer panel, that grid and the container's RectTransform. Its
            // myTag matches the tag TypeButtonPrefab sets on every type button root.
            gc.typeListButtonContainer = Panel("TypeButtons", true, types);
            var grid = Add<GridLayoutGroup>(gc.typeListButtonContainer);
            var resize = Make<ResizePanel>("ResizePanel", types);
            resize.typePanel = ui.TypeListPanel;
            resize.gridLayoutGroup = grid;
            resize.scrollContentRectTrans = gc.typeListButtonContainer.GetComponent<RectTransform>();
            resize.myTag = "typeButton";
            // Size limits run from 100 by 100 to 1000 by 1000, with adjustMaxSize on and 100 units
            // each of top and side space.
            resize.minSize = new Vector2(100f, 100f);
            resize.maxSize = new Vector2(1000f, 1000f);
            resize.adjustMaxSize = true;
            resize.topEmptySpace = 100;
            resize.sideEmptySpace = 100;

            // As with the other lists, the aircraft list pairs a hidden outer panel with a child
            // container built active for its buttons.
            gc.acListPanel = Panel("GameController.acListPanel", false);
            gc.acListButtonContainer = Panel("AcButtons", true, gc.acListPanel.transform);

            // The watchlist field has no end-edit handler; MakeICaoLowerCase runs on every value
            // change. The same field is WatchListManager's icao_InputField.
            ui.WatchListPanel = Panel("UIController.WatchListPanel", false);
            gc.FavAcListPanel = ui.WatchListPanel;
            ui.watchlistAddFromInput = Field("UIController.watchlistAddFromInput", ui.WatchListPanel.transform, null, watch.MakeICaoLowerCase);
            watch.icao_InputField = ui.watchlistAddFromInput;
            gc.FavAcListButtonContainer = Panel("WatchlistButtons", true, ui.WatchListPanel.transform);

            // The hex code field carries no listeners. The days-back field calls
            // UpdateDaysBackInput on each change, and the history buttons go into their own active
            // container.
            ui.FlightHistoryPanel = Panel("UIController.FlightHistoryPanel", false);
            var fh = ui.FlightHistoryPanel.transform;
            history.hexCodeInput = Field("FlightHistoryProcessing.hexCodeInput", fh);
            history.daysBackInput = Field("FlightHistoryProcessing.daysBackInput", fh, null, history.UpdateDaysBackInput);
            history.countTextReadout = Label("FlightHistoryProcessing.countTextReadout", fh);
            history.histEntryButtonPrefabContainer = Panel("HistoryButtons", true, fh);

            // The emergency button pool's container is set here, as an active child of the hidden
            // emergency panel.
            ui.EmergencyPanel = Panel("UIController.EmergencyPanel", false);
            emerPool.container = Panel("EmerButtons", true, ui.EmergencyPanel.transform);

            // The TFR list panel is shared by TfrProcessing and GameController. Its button
            // container is both the pool's container and GameController's tftListButtonContainer.
            // The details panel is a separate hidden panel with one text label.
            ui.TFRmainPanel = Panel("UIController.TFRmainPanel", false);
            tfr.mainTFRPanel = ui.TFRmainPanel;
            gc.tfrListPanel = ui.TFRmainPanel;
            tfrButtonPool.container = Panel("TfrButtons", true, ui.TFRmainPanel.transform);
            gc.tftListButtonContainer = tfrButtonPool.container;
            ui.TFRdeetsPanel = Panel("UIController.TFRdeetsPanel", false);
            tfr.tfrDeetsPanel = ui.TFRdeetsPanel;
            ui.TFRdeetsPanelText = Label("UIController.TFRdeetsPanelText", ui.TFRdeetsPanel.transform);

            // The settings refresh slider repeats the 5 to 120 range. The internet feed toggle
            // starts on and has no handler. Both direct feed toggles start off and call the same
            // DirectFeedToggleSwitchCheck. The two address fields report on end edit.
            gc.SettingsPanelDisplay = Panel("GameController.SettingsPanelDisplay", false);
            var set = gc.SettingsPanelDisplay.transform;
            prefs.prefPanelRefreshSlider = Sld("PreferencesSlidersUpdate.prefPanelRefreshSlider", set, 5f, 120f, 5f, prefs.RefreshSliderOnDrag);
            prefs.prefPanelRefreshSliderReadout = Label("PreferencesSlidersUpdate.prefPanelRefreshSliderReadout", set);
            prefs.internetFeedToggle = Tgl("PreferencesSlidersUpdate.internetFeedToggle", set, true, null);
            prefs.directFeedIP_UiToggle = Tgl("PreferencesSlidersUpdate.directFeedIP_UiToggle", set, false, prefs.DirectFeedToggleSwitchCheck);
            prefs.directFeedUUID_UiToggle = Tgl("PreferencesSlidersUpdate.directFeedUUID_UiToggle", set, false, prefs.DirectFeedToggleSwitchCheck);
            prefs.directFeedIpAddressInput = Field("PreferencesSlidersUpdate.directFeedIpAddressInput", set, prefs.DirectFeedIpAddressChange);
            prefs.directFeedUUIDAddressInput = Field("PreferencesSlidersUpdate.directFeedUUIDAddressInput", set, prefs.DirectFeedUUIDAddressChange);
            ui.prefsPanel_fileSavePathText = Label("UIController.prefsPanel_fileSavePathText", set);

            // Three input fields are added to nav.inputs, in this order: location, search, then
            // watchlist.
            nav.inputs.Add(ui.uiSearchLocInputField);
            nav.inputs.Add(ui.searchInputfieldText);
            nav.inputs.Add(ui.watchlistAddFromInput);
        }

        // The trace-colour picker panel (shared by every type button). The ColorPicker itself sits on
        // an always-active object, so the buttons' FindObjectOfType finds it while the panel is hidden.
        static void BuildColorPicker(GameController.GameController gc, UIController ui)
        {
            // One hidden panel serves as both GameController's colorPickerButtonPanel and
            // UIController's traceColorPickerObjectPanel. All of the picker's controls are its
            // children.
            var panel = Panel("GameController.colorPickerButtonPanel", false);
            gc.colorPickerButtonPanel = panel;
            ui.traceColorPickerObjectPanel = panel;
            var cp = Make<ColorPicker>("ColorPicker", canvas);
            // The type readout lives on the hidden panel, not on the picker's own object.
            cp.typeReadout = Label("ColorPicker.typeReadout", panel.transform);
            var start = Btn("StartSwatch", panel.transform);
            cp.startColorImage = start.GetComponent<Image>();
            // The lambda reads cp.startColorImage at click time, which is this swatch's own Image,
            // set just above. The end swatch works the same way.
            start.onClick.AddPersistentListener(() => cp.SelectSwatch(cp.startColorImage));
            var end = Btn("EndSwatch", panel.transform);
            cp.endColorImage = end.GetComponent<Image>();
            end.onClick.AddPersistentListener(() => cp.SelectSwatch(cp.endColorImage));
            // There are eight palette entries, each turned into one swatch button named Palette0
            // to Palette7.
            var palette = new[] { Color.red, new Color(1f, 0.5f, 0f, 1f), Color.yellow, Color.green, Color.cyan, new Color(0f, 0f, 1f, 1f), new Color(1f, 0f, 1f, 1f), Color.white };
            for (int i = 0; i < palette.Length; i++)
            {
                var swatch = Btn("Palette" + i, panel.transform);
                var image = swatch.GetComponent<Image>();
                image.color = palette[i];
                // image is declared inside the loop body, so each lambda captures its own swatch's
                // Image. Capturing i instead would see its final value, 8, which is past the end
                // of the palette.
                swatch.onClick.AddPersistentListener(() => cp.PickColor(image));
            }
            // The sample object carries both the ColorPickerUpdater and its sampleImage, and
            // points back at the picker. Its plain Text child named Readout is not assigned here.
            var sample = Make<ColorPickerUpdater>("ColorSample", panel.transform);
            sample.cPicker = cp;
            sample.sampleImage = Add<Image>(sample.gameObject);
            Make<Text>("Readout", sample.transform);
            // Close is a plain Btn whose only listener is UIController.CloseTraceColorPicker.
            Btn("Close", panel.transform, ui.CloseTraceColorPicker);
        }

        // The aircraft HUD: GameController's texts, the HudElements extras, the photo panels and the
        // MFD buttons.
        static void BuildHud(GameController.GameController gc, UIController ui)
        {
            // The HUD panel starts hidden. Its ten GameController labels and the sprite image are
            // direct children.
            gc.acHudPanel = Panel("GameController.acHudPanel", false);
            var hud = gc.acHudPanel.transform;
            gc.acHudCallsign = Label("GameController.acHudCallsign", hud);
            gc.acHudType = Label("GameController.acHudType", hud);
            gc.acHudAltitude = Label("GameController.acHudAltitude", hud);
            gc.acHudAltChange = Label("GameController.acHudAltChange", hud);
            gc.acHudALtIcon = Label("GameController.acHudALtIcon", hud);
            gc.acHudHeading = Label("GameController.acHudHeading", hud);
            gc.acHudSpeed = Label("GameController.acHudSpeed", hud);
            gc.acHudIcao = Label("GameController.acHudIcao", hud);
            // The ICAO label is one object held by both GameController and UIController.
            ui.icaoFromHud = gc.acHudIcao;
            gc.acHudRegCountry = Label("GameController.acHudRegCountry", hud);
            gc.acHudSqk = Label("GameController.acHudSqk", hud);
            gc.hudSpriteImage = Img("GameController.hudSpriteImage", hud, Color.white);

            // HudElements sits on the HUD panel's own object, not on a child, and UIController
            // holds it as hudElements.
            var elements = Add<HudElements>(gc.acHudPanel);
            ui.hudElements = elements;
            // The deeper details panel is built active inside the hidden HUD, with four labels as
            // its children.
            elements.deeperDeetsPanel = Panel("HudElements.deeperDeetsPanel", true, hud);
            var deets = elements.deeperDeetsPanel.transform;
            elements.deeperDeetsLatText = Label("HudElements.deeperDeetsLatText", deets);
            elements.deeperDeetsLonText = Label("HudElements.deeperDeetsLonText", deets);
            elements.deeperDeetLocationLookupText = Label("HudElements.deeperDeetLocationLookupText", deets);
            elements.deeperDeetsLongTypeDescriptiopn = Label("HudElements.deeperDeetsLongTypeDescriptiopn", deets);

            ui.HudMdfImagePanel = Panel("UIController.HudMdfImagePanel", true, hud);
            var photos = ui.HudMdfImagePanel.transform;
            // In both the small and large photo sets, the photo and the not-available image are
            // created inactive and the slug active. The fields keep the GameObjects, not the
            // Images.
            elements.planeSpotterImageSmall = Make<Image>("HudElements.planeSpotterImageSmall", photos, false).gameObject;
            elements.imageNotAvailableSm = Make<Image>("HudElements.imageNotAvailableSm", photos, false).gameObject;
            elements.imageSlugSm = Make<Image>("HudElements.imageSlugSm", photos).gameObject;
            elements.planeSpotterImageLgPanel = Panel("HudElements.planeSpotterImageLgPanel", true, photos);
            var large = elements.planeSpotterImageLgPanel.transform;
            elements.planeSpotterImageLarge = Make<Image>("HudElements.planeSpotterImageLarge", large, false).gameObject;
            elements.imageNotAvailableLg = Make<Image>("HudElements.imageNotAvailableLg", large, false).gameObject;
            elements.imageSlugLg = Make<Image>("HudElements.imageSlugLg", large).gameObject;
            // The photographer credit label sits in the large photo panel.
            elements.photographerCredit = Label("HudElements.photographerCredit", large);

            ui.HudMdfButtonsPanel = Panel("UIController.HudMdfButtonsPanel", true, hud);
            var mfd = ui.HudMdfButtonsPanel.transform;
            // The make-favourite button passes nothing to its handler. The deeper-details button
            // below passes its own Image, read from the UIController field at click time.
            ui.hudMfdMakeFavButtonImage = Btn("UIController.hudMfdMakeFavButtonImage", mfd, ui.HudMfdAddToWatchList).GetComponent<Image>();
            var deeper = Btn("UIController.hudMfdDeeperDeetsButtonImage", mfd);
            ui.hudMfdDeeperDeetsButtonImage = deeper.GetComponent<Image>();
            deeper.onClick.AddPersistentListener(() => ui.HudDeeperDeetsButtonPress(ui.hudMfdDeeperDeetsButtonImage));
            // The flight history button is wired at creation and keeps only its Image.
            ui.hudMfdFlightHistoryButtonImage = Btn("UIController.hudMfdFlightHistoryButtonImage", mfd, ui.HudFlightHistoryButtonPress).GetComponent<Image>();
        }
    }
}
