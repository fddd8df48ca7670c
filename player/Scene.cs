// The player's scene: builds "Traffic_FlatMap" / "Traffic_RoundMap" in code, as the two scene files would hold them.
using System;
using System.Collections.Generic;
using Mapbox.Unity.Map;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace ScenePlayer
{
    /// <summary>
    /// Naming: managers are named by class; UI elements "Class.field" after the first field that holds
    /// them; list containers and prefabs by what they hold. The round map is the same scene with
    /// GameController.isRoundMap set and a globe.
    /// </summary>
    public static partial class Scene
    {
        public const string FlatMap = "Traffic_FlatMap";
        public const string RoundMap = "Traffic_RoundMap";
        const string SpriteSheet = "ADSBXspriteSheet1";

        /// <summary>The camera rig's jump action; the player's mouse clicks perform it.</summary>
        public static InputAction JumpAction { get; private set; }

        /// <summary>Builds the named scene inside BeginLoad/EndLoad (Awake runs at the end).</summary>
        public static void Build(string sceneName)
        {
            // Any other name throws before the component lists are cleared, so the previous
            // build's lists stay as they were.
            if (sceneName != FlatMap && sceneName != RoundMap) throw new ArgumentException("no scene named " + sceneName);
            Name = sceneName;
            // Both lists are emptied for each build, so a rebuild through the player's scene
            // loader starts from only this build's components; the wiring at the end of Build
            // walks them.
            sceneComponents.Clear();
            prefabComponents.Clear();
            // A missing API_KEY becomes the empty string, and this one value goes to every key
            // field below: the geocoder, the weather handler, TFR processing and each of the four
            // data sources.
            string key = Environment.GetEnvironmentVariable("API_KEY") ?? "";

            // The project renders with the URP 2D pipeline, so the build holds its sprite shader.
            Shader.InBuild.Add("Universal Render Pipeline/2D/Sprite-Lit-Default");
            EngineHost.BeginLoad();
            // The settings component is made first so it can be handed to the DataController,
            // whose other fields are set here to fixed file names and numbers.
            var settings = Make<PlayerSettings>("PlayerSettings");
            Make<SaveSerial>("SaveSerial");
            var data = Make<DataController.DataController>("DataController");
            data.playerSettings = settings;
            data.playerSettingsFilesName = "PlayerSettings.dat";
            data.playerTraceFileName = "PlayerTraceColors.dat";
            data.playerAcIconsFileName = "AcTypeIcons.csv";
            data.webTimeout = 10;
            data.numGridDivStepsTest = 10;
            data.searchBoxAltitude = 10000;
            data.boxAdjustmentDouble = 1;
            data.gridLineWidth = 0.1f;
            data.overLoadLimit = 1000;
            data.mapConversikonRato = 1;

            // Fixed, fully opaque colours for button states and feed modes, set in code because
            // the scene is built here and not loaded from a file.
            var uiColors = Make<UiColors>("UiColors");
            uiColors.buttonColorOn = new Color(0.2f, 0.8f, 0.2f, 1f);
            uiColors.buttonColorOff = new Color(0.5f, 0.5f, 0.5f, 1f);
            uiColors.buttonColorDirectFeedMode = new Color(1f, 0.5f, 0f, 1f);
            uiColors.buttonColorMilOpsMode = new Color(0.8f, 0.2f, 0.2f, 1f);
            uiColors.buttonColorInternetFeedMode = new Color(0.2f, 0.4f, 1f, 1f);
            uiColors.buttonTextColorOn = Color.white;
            uiColors.buttonTextColorOff = Color.gray;
            uiColors.listButtonFramesOn = Color.yellow;
            uiColors.listButtonFramesNormal = new Color(0.25f, 0.25f, 0.25f, 1f);

            // Each marker category gets a colour, and the icon frames get a frame colour and a
            // darker background for normal, military, masked and emergency.
            var cubeColors = Make<TargetCubeColors>("TargetCubeColors");
            cubeColors.colorNormies = new Color(0.3f, 0.7f, 1f, 1f);
            cubeColors.colorMilOps = new Color(1f, 0.3f, 0.3f, 1f);
            cubeColors.colorPIA = new Color(0.8f, 0.4f, 1f, 1f);
            cubeColors.colorLADD = new Color(1f, 0.6f, 0f, 1f);
            cubeColors.colorInteresting = new Color(1f, 1f, 0f, 1f);
            cubeColors.colorEmer = new Color(1f, 0f, 0f, 1f);
            cubeColors.iconFrameNormies = new Color(0.2f, 0.5f, 0.8f, 1f);
            cubeColors.iconFrameMilOps = new Color(0.8f, 0.2f, 0.2f, 1f);
            cubeColors.iconFrameMasked = new Color(0.6f, 0.3f, 0.8f, 1f);
            cubeColors.iconFrameEmer = new Color(1f, 0f, 0f, 1f);
            cubeColors.iconFrameBgNormies = new Color(0f, 0f, 0.2f, 1f);
            cubeColors.iconFrameBgMilOps = new Color(0.2f, 0f, 0f, 1f);
            cubeColors.iconFrameBgMasked = new Color(0.15f, 0f, 0.2f, 1f);
            cubeColors.iconFrameBgEmer = new Color(0.3f, 0f, 0f, 1f);
            cubeColors.white = Color.white;
            cubeColors.dark = new Color(0.1f, 0.1f, 0.1f, 1f);

            // World: map (and globe), camera rig, light, jumper marker, camera favourites, airspace.
            var map = Make<AbstractMap>("Map");
            // Only the round map gets a globe. On the flat map globe stays null, and that null
            // both selects the ground collider below and is the value GameController.worldMapGlobe
            // receives.
            WPM.WorldMapGlobe globe = sceneName == RoundMap ? Make<WPM.WorldMapGlobe>("WorldMapGlobe") : null;
            // The flat map's ground: its top face is the map plane (y = 0) that a click ray hits.
            if (globe == null)
            {
                var ground = Add<BoxCollider>(map.gameObject);
                ground.center = new Vector3(0f, -0.5f, 0f);
                // With center y at -0.5 and height 1, the box spans local y from -1 to 0. Its
                // 1E+07 width and depth reach 5,000,000 units each way in x and z.
                ground.size = new Vector3(1E+07f, 1f, 1E+07f);
            }
            // CameraContainer holds CameraPitch, which holds MainCamera; the mover gets the outer
            // two as camContainer and camPitchContainer.
            var rig = Go("CameraContainer");
            var mover = Add<NewCameraMover>(rig);
            var pitch = Go("CameraPitch", rig.transform);
            // The rig pitched at 20 degrees, as NewCameraMover.ResetMainCameraPosition sets it.
            pitch.transform.localRotation = Quaternion.Euler(20f, 0f, 0f);
            var cam = Make<Camera>("MainCamera", pitch.transform);
            // The MainCamera tag is what Unity's Camera.main looks for.
            cam.tag = "MainCamera";
            // Up 12 and back 37, the same numbers given below to GameController's
            // UICameraPositionHeight, UICameraPositionRotDistance and UICamRotDistanceHome.
            cam.transform.localPosition = new Vector3(0f, 12f, -37f);
            mover.camContainer = rig;
            mover.camPitchContainer = pitch;
            mover.moveSpeed = 1f;
            mover.rotateSpeed = 1f;
            mover.scroolSpeed = 10f;
            mover.liftSpeed = 10f;
            mover.mouseScrollScaler = 120f;
            mover.currentMouseSensitivityGlobal = 1f;
            mover.lerpSpeed = 10f;
            // Rig height is held between 0.5 and 500, and camera z between -500 and -5, so the
            // starting z of -37 lies inside its range.
            mover.camContainerMinY = 0.5f;
            mover.camContainerMaxY = 500f;
            mover.mainCamZmin = -500f;
            mover.mainCamZmax = -5f;
            var light = Make<Light>("SceneLight");

            var favourites = Go("CamFavorites");
            var camFavorites = new GameObject[3];
            for (int i = 0; i < camFavorites.Length; i++)
            {
                // Named "0", "1"...: the favourite buttons show the name and FlyToFavPosition parses it.
                camFavorites[i] = Go(i.ToString(), favourites.transform);
                // For i = 0, 1, 2 this gives positions (-20, 5, -20), (0, 10, -20) and (20, 15,
                // -20) with yaws 0, 45 and 90; each child Rot then has pitch 20, 30 and 40.
                camFavorites[i].transform.position = new Vector3(i * 20f - 20f, 5f + i * 5f, -20f);
                camFavorites[i].transform.rotation = Quaternion.Euler(0f, i * 45f, 0f);
                var details = Add<CamFavoriteDetails>(camFavorites[i]);
                details.camRotationTransform = Go("Rot", camFavorites[i].transform);
                details.camRotationTransform.transform.rotation = Quaternion.Euler(20f + i * 10f, i * 45f, 0f);
            }
            // The two airspaces are Airspace_1 and Airspace_2, both tagged Airspace and each with
            // a child Mesh holding a MeshRenderer, so a search by tag finds both.
            for (int i = 1; i <= 2; i++)
            {
                var airspace = Go("Airspace_" + i);
                airspace.tag = "Airspace";
                Add<MeshRenderer>(Go("Mesh", airspace.transform));
            }

            // Pools and their prefabs.
            var trafficPool = Pool<SimpleObjectPool>(TrafficMarkerPrefab());
            // Each pool class gets its own prefab. Only the traffic, emergency button and TFR
            // button pools are kept in variables, for the GameController fields and BuildPanels
            // below.
            Pool<SimpleObjectPool2>(TrailMarkerPrefab());
            Pool<SimpleObjectPool3>(TracePrefab());
            Pool<SimpleObjectPool4>(GridLinePrefab());
            var emerPool = Pool<SimpleObjectPool5>(EmergencyButtonPrefab());
            Pool<SimpleObjectPool6>(TfrLinePrefab());
            var tfrButtonPool = Pool<SimpleObjectPool7>(TfrButtonPrefab());

            // Managers found with FindObjectOfType.
            Make<TrafficDataManager>("TrafficDataManager");
            // Each manager sits on its own object named after its class. Player's lookup matches
            // components by class name, so commands such as TfrProcessing.method reach them.
            Make<LoadAdsbxApisData>("LoadAdsbxApisData");
            Make<LoadRapidApiAdsbxData>("LoadRapidApiAdsbxData");
            Make<ADSBFeederProcessing>("ADSBFeederProcessing");
            Make<TypeListManager>("TypeListManager");
            var watch = Make<WatchListManager>("WatchListManager");
            Make<EmergencyListManager>("EmergencyListManager");
            Make<PlaneSpotterProcessing>("PlaneSpotterProcessing");
            Make<PlaneSpotterEvents>("PlaneSpotterEvents");
            var geocode = Make<GoogleCloudGeocodeApi>("GoogleCloudGeocodeApi");
            geocode.googleGeocodeApiKey = key;
            Make<GoogleTimeZoneApi>("GoogleTimeZoneApi");
            Make<OpenWeatherHandler>("OpenWeatherHandler").KeyValue = key;
            var timeTravel = Make<TimeTravelMode>("TimeTravelMode");
            timeTravel.waitForSecondsFloat = 1f;
            timeTravel.timeTravelStep = 1;
            var history = Make<FlightHistoryProcessing>("FlightHistoryProcessing");
            history.histEntryButtonPrefab = HistoryEntryPrefab();
            var tfr = Make<TfrProcessing>("TfrProcessing");
            tfr.KeyName = "user_key";
            tfr.KeyValue = key;
            tfr.altitudeStepAmount = 2000;
            tfr.tfrDescriptionLimit = 60;
            var prefs = Make<PreferencesSlidersUpdate>("PreferencesSlidersUpdate");
            var zoom = Make<MapZoom>("MapZoom");
            var sprites = Make<AcIconSpriteSheetLoader>("AcIconSpriteSheetLoader");
            sprites.adsbxSpriteSheetName = SpriteSheet;
            // Fifteen blank slices named ADSBXspriteSheet1_0 to ADSBXspriteSheet1_14, in the
            // naming used by sprites.adsbxSpriteSheetName.
            sprites.spriteSheetSprites = SpriteSheetSprites(15);
            Make<AcTypeDescriptionsLoader>("AcTypeDescriptionsLoader").acTypeDescriptionsCsv = "AcTypeDescriptions.csv";
            var help = Make<PopupHelpManager>("PopupHelpManager");
            help.popupXOffSet = 200;
            Make<SkyGlassCombuLicenseManager>("SkyGlassCombuLicenseManager");
            Make<SceneChooser>("SceneChooser");
            var nav = Make<CanvasNav>("CanvasNav");
            Make<TouchController>("TouchController");

            // The UI canvas and the panels the scripts show and hide.
            var login = Make<Canvas>("LoginCanvas");
            // The login canvas is made only to fill GameController.loginCanvas, and it starts
            // disabled.
            login.enabled = false;
            var uiCanvas = Make<Canvas>("UICanvas");
            canvas = uiCanvas.transform;
            var scaler = Add<CanvasScaler>(uiCanvas.gameObject);
            scaler.scaleFactor = 0.6f;

            var ui = Make<UIController>("UIController");
            var gc = Make<GameController.GameController>("GameController");
            // isRoundMap and worldMapGlobe come from the same scene-name test, so they always
            // agree: the round map with a globe, the flat map with null.
            gc.isRoundMap = sceneName == RoundMap;
            gc.worldMapGlobe = globe;
            gc.goMap = map;
            gc.loginCanvas = login;
            gc.uiCanvas = uiCanvas;
            gc.canvasScaler = scaler;
            gc.UIMainCamera = cam;
            // One camera fills both UIMainCamera and moveableCam, and one rig fills both
            // cameraContainer and cameraGroup.
            gc.moveableCam = cam;
            gc.cameraContainer = rig;
            gc.cameraGroup = rig;
            gc.sceneLight = light.gameObject;
            gc.CamFavorites = camFavorites;
            gc.targetCubeColors = cubeColors;
            gc.SkyGlassVersionNumberDescription = "Live Traffic";
            gc.SkyGlassVersionNumber = "1.0.0";
            gc.UICameraPositionRotDistance = -37f;
            gc.UICameraPositionHeight = 12f;
            gc.UICamRotDistanceHome = -37f;
            gc.mouseSensitivityGlobal = 1f;
            // A chained assignment that sets all three factors to 1.
            gc.latFactor = gc.lonFactor = gc.altFactor = 1f;
            gc.lastContactThreshold = 60f;
            gc.trailMarkerDestroyTime = 60;
            gc.maxGridSizeMiles = 300;
            gc.traceSkipLength = 1;
            gc.timeToRefreshWx = 600;
            gc.traceHistorySearchInSecs = 1800f;
            gc.updateTimeLimit = 30;
            gc.globalWaitSome = 0.1f;
            gc.CamMoveSpeed = 1f;
            gc.lightChange = 0.1f;
            // Four sources with ids 0 to 3 in array order; each carries its own key name but the
            // same key value.
            gc.dataSources = new[]
            {
                Source(0, "ADSBx Re-API", "api-auth", key),
                Source(1, "Mapbox", "mapbox", key),
                Source(2, "RapidAPI ADSBx", "x-rapidapi-key", key),
                Source(3, "ADSBx API", "api-auth", key),
            };
            gc.onGroundMat = Mat("OnGround", new Color(0.5f, 0.35f, 0.2f, 1f));
            gc.specialMat = Mat("Special", new Color(0.6f, 0.6f, 0.6f, 1f));
            gc.alertMat = Mat("Alert", new Color(1f, 0.5f, 0f, 1f));
            gc.normalMat = Mat("Normal", Color.white);
            gc.lastContactExceededMat = Mat("LastContactExceeded", new Color(0.2f, 0.2f, 0.2f, 1f));
            gc.emergencyMat = Mat("Emergency", Color.red);
            gc.trafficPool = trafficPool;
            gc.emerButtonPool = emerPool;
            gc.typeButtonPrefab = TypeButtonPrefab();
            gc.acButtonPrefab = ListButtonPrefab("AcButton");
            gc.FavAcButtonPrefab = WatchlistButtonPrefab();
            gc.camFavButtonPrefab = CamFavButtonPrefab();
            // The TFR button prefab is the one its pool holds, so list buttons and pooled copies
            // share it; ui.acTypeButtonPrefab likewise reuses the GameController's type button
            // prefab.
            gc.tfrButtonPrefab = tfrButtonPool.prefab;
            ui.acTypeButtonPrefab = gc.typeButtonPrefab;

            // The jumper after the GameController: its Start reads the home and zoom that GameController.Start sets.
            var jumper = Go("Jumper");
            var relocator = Add<JumperRelocator>(jumper);
            // The relocator's target is the jumper object itself, and the mover's placeable object
            // below is the same jumper.
            relocator.thisTarget = jumper;
            var jumperScaler = Add<GeneralDynamicScaler>(jumper);
            jumperScaler.scaleContainer = Go("JumperGfx", jumper.transform);
            Add<MeshRenderer>(jumperScaler.scaleContainer);
            mover.currentPlaceableObject = jumper;
            // The rig's jump action, on a mouse click: JumpToNewPositionFromRay acts on a double click.
            JumpAction = new InputAction();
            // Each perform calls JumpToNewPositionFromRay. Player.MouseClick sets the pointer
            // position and click count before calling Perform, so those values are in place when
            // the method runs.
            JumpAction.performed += context => mover.JumpToNewPositionFromRay();
            JumpAction.Enable();
            ui.jumper = jumper;
            mover.locationReadout = Label("NewCameraMover.locationReadout", jumper.transform);

            // Panels, HUD and extra buttons are built after every manager and pool exists, because
            // BuildPanels is handed them.
            BuildPanels(gc, ui, prefs, zoom, geocode, watch, history, tfr, timeTravel, help, nav, emerPool, tfrButtonPool);
            BuildHud(gc, ui);
            BuildAuxButtons(ui);

            WireSingletons();
            // Both wiring passes walk copies of the lists taken here. The scene pass is given a
            // function that returns the UI canvas for every component, and the prefab pass is
            // given Root.
            WireLeaves(new List<Component>(sceneComponents), c => canvas);
            // inPrefab is true only during the prefab pass and is cleared again before EndLoad.
            inPrefab = true;
            WireLeaves(new List<Component>(prefabComponents), Root);
            inPrefab = false;
            EngineHost.EndLoad();
        }

        static DataSources Source(int id, string name, string keyName, string keyValue)
        {
            // Builds one data source with its key name and value nested in a SourceKeys.
            return new DataSources { id = id, sourceName = name, sourceKeys = new SourceKeys { keyName = keyName, keyValue = keyValue } };
        }

        static T Pool<T>(GameObject prefab) where T : SimpleObjectPoolBase
        {
            var pool = Make<T>(typeof(T).Name);
            // Every pool is tagged Pool and named after its class, so two pools of the same class
            // would share a name.
            pool.tag = "Pool";
            pool.prefab = prefab;
            // The copies go under the pool itself (else the leaf wiring gives the empty field a panel of
            // its own); the list pools set their containers later.
            pool.container = pool.gameObject;
            return pool;
        }

        // Blank placeholder slices named as Unity names the slices of a sprite sheet.
        static Sprite[] SpriteSheetSprites(int count)
        {
            var texture = new Texture2D(1, 1);
            var list = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                // Every slice uses the one shared 1x1 texture: a 1x1 rect, a centred pivot and 100
                // pixels per unit.
                list[i] = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 100f);
                list[i].name = SpriteSheet + "_" + i;
            }
            return list;
        }
    }
}
