// The player's prefabs: the objects the pools and Instantiate calls clone, with the components the scripts GetComponent on.
using UnityEngine;
using UnityEngine.UI;

namespace ScenePlayer
{
    public static partial class Scene
    {
        // Traffic marker (tag "Traffic"): the cube and its helpers on the root, the model and the
        // labels under acGfxContainer (hidden as one by the type filters).
        static GameObject TrafficMarkerPrefab()
        {
            // Prefab runs this fill with inPrefab set, so every Add here is recorded in the prefab
            // list rather than in Components.
            return Prefab("TrafficMarker", root =>
            {
                root.tag = "Traffic";
                // Nine scripts share the root. The height adjuster is wired on the line it is
                // added; the others are wired further down, once the child objects they point at
                // exist.
                var cube = Add<TrafficCube>(root);
                var labels = Add<TrafficCubeLabelsUpdater>(root);
                var colorizer = Add<TrafficCubeColorizer>(root);
                var kill = Add<TrafficCubeKillMonitor>(root);
                var swap = Add<AcTypeSpriteSwap>(root);
                var scaler = Add<TrafficCubeScaler>(root);
                var mover = Add<TrafficMover>(root);
                Add<TrafficHeightAdjuster>(root).trafficCube = cube;
                var relocater = Add<TrafficCubeRelocater>(root);

                // acGfxContainer holds the model and the label panel. The model gets a
                // MeshRenderer and a 4 by 4 by 4 BoxCollider on the same child object.
                var gfx = Go("acGfxContainer", root.transform);
                var model = Go("Aircraft", gfx.transform);
                var modelRenderer = Add<MeshRenderer>(model);
                Add<BoxCollider>(model).size = new Vector3(4f, 4f, 4f);
                // The details panel splits into top-right, top-left, bottom and icon groups. Each
                // text is created under its group, and TrafficCube keeps the groups as well as the
                // texts.
                var deets = Go("acDeetsPanel", gfx.transform);
                cube.acDeetsPanel = deets;
                cube.acDeetsTopRight = Go("acDeetsTopRight", deets.transform);
                cube.callsignText = Label("callsignText", cube.acDeetsTopRight.transform);
                cube.acDeetsTopLeft = Go("acDeetsTopLeft", deets.transform);
                cube.typeText = Label("typeText", cube.acDeetsTopLeft.transform);
                cube.acDeetsBottom = Go("acDeetsBottom", deets.transform);
                var bottom = cube.acDeetsBottom.transform;
                cube.altNumTxt = Label("altNumTxt", bottom);
                cube.altCngTxt = Label("altCngTxt", bottom);
                cube.altIconTxt = Label("altIconTxt", bottom);
                cube.headingTxt = Label("headingTxt", bottom);
                cube.speedTxt = Label("speedTxt", bottom);
                cube.registrationText = Label("registrationText", bottom);
                cube.icaoTxt = Label("icaoTxt", bottom);
                cube.squakText = Label("squakText", bottom);
                cube.acDeetsIcon = Go("acDeetsIcon", deets.transform);
                // Three sprite renderers sit on separate children of the icon group, created in
                // this order. iconSprite is reused below by AcTypeSpriteSwap, both as its renderer
                // and as its object.
                cube.iconOctagonOpaque = Make<SpriteRenderer>("iconOctagonOpaque", cube.acDeetsIcon.transform);
                cube.iconOctagon = Make<SpriteRenderer>("iconOctagon", cube.acDeetsIcon.transform);
                cube.iconSprite = Make<SpriteRenderer>("iconSprite", cube.acDeetsIcon.transform);
                // The bounding box is an inactive child of the root, outside acGfxContainer, so
                // hiding the container does not reach it.
                cube.acBoundingBox = Go("acBoundingBox", root.transform, false);
                Add<MeshRenderer>(cube.acBoundingBox);
                cube.acGfxContainer = gfx;

                // Every helper receives the same TrafficCube. The labels updater also gets the
                // colorizer and the kill monitor.
                labels.trafficCube = cube;
                labels.trafficCubeColorizer = colorizer;
                labels.trafficCubeKillMonitor = kill;
                colorizer.TargetCube = cube;
                // The colorizer gets a 0.5 strobe time and two emergency materials from Mat, which
                // builds a Material with a null shader and only a name and colour.
                colorizer.frameStrobeTime = 0.5f;
                colorizer.emerMat1 = Mat("Emergency1", Color.red);
                colorizer.emerMat2 = Mat("Emergency2", Color.black);
                kill.trafficCube = cube;
                swap.trafficCube = cube;
                swap.spriteRenderer = cube.iconSprite;
                swap.spriteContainer = cube.acDeetsIcon;
                swap.spriteIconObject = cube.iconSprite.gameObject;
                // IconLine is a root child with a two-point LineRenderer, so it forms one segment;
                // lineYoffset is 10.
                swap.lineRenderer = Line(Go("IconLine", root.transform), 2);
                swap.lineYoffset = 10;
                swap.trafficCubeColorizer = colorizer;
                // The scaler's container is acGfxContainer, not the root, so it is given the model
                // and labels while IconLine and the bounding box stay outside it.
                scaler.scaleContainer = gfx;
                scaler.trafficCube = cube;
                mover.trafficCube = cube;
                // The mover targets the model object and its single MeshRenderer, with three
                // materials named for climbing, descending and level flight.
                mover.aircraftProfile = model;
                mover.meshRenderers = new[] { modelRenderer };
                mover.shipClimbingMat = Mat("Climbing", Color.green);
                mover.shipDescendingMat = Mat("Descending", Color.red);
                mover.shipLevelMat = Mat("Level", Color.cyan);
                mover.forwardSpeedFactor = 0.01f;
                mover.verticalSpeedFactor = 0.001f;
                mover.verticalTiltFactor = 1f;
                // The relocater's target is the prefab root itself.
                relocater.thisTarget = root;
                relocater.trafficCube = cube;
            });
        }

        static GameObject TrailMarkerPrefab()
        {
            // The trail marker has a tagged root, a Mesh child with a MeshRenderer, and a
            // MicroKillMonitor aimed at the root.
            return Prefab("PastPositionMarker", root =>
            {
                root.tag = "PastPositionMarker";
                Add<MeshRenderer>(Go("Mesh", root.transform));
                Add<MicroKillMonitor>(root).microTarget = root;
            });
        }

        /// <summary>
        /// The trace's LineRenderer starts with zero points. The draw, height and scale scripts all
        /// sit on the same root, with a standard width of 1.
        /// </summary>
        static GameObject TracePrefab()
        {
            return Prefab("acTrace", root =>
            {
                root.tag = "acTrace";
                Line(root, 0);
                Add<ACTraceDraw>(root);
                Add<AcTraceHeightAdjuster>(root);
                Add<AcTraceScaler>(root).lineWidthStandard = 1f;
            });
        }

        /// <summary>
        /// The grid line reuses ACTraceDraw with a zero-point line but gets no height or scale
        /// adjuster.
        /// </summary>
        static GameObject GridLinePrefab()
        {
            return Prefab("gridLine", root =>
            {
                root.tag = "gridLine";
                Line(root, 0);
                Add<ACTraceDraw>(root);
            });
        }

        static GameObject TfrLinePrefab()
        {
            return Prefab("TFRLine", root =>
            {
                // The TFR line is untagged, and its two type colours are fixed values. The scale
                // adjuster is wired to the line, the draw script and the height adjuster, which in
                // turn points at the draw script.
                var line = Line(root, 0);
                var draw = Add<TFRGeometryDraw>(root);
                draw.colorTFRType1 = new Color32(255, 0, 0, 255);
                draw.colorTFRType2 = new Color32(255, 165, 0, 255);
                var height = Add<TFRGeoHeightAdjuster>(root);
                height.TFRTraceDraw = draw;
                var scale = Add<TFRGeoScaleAdjuster>(root);
                scale.lineRenderer = line;
                scale.TFRTraceDraw = draw;
                scale.heightAdjuster = height;
                scale.lineWidthStandard = 1f;
            });
        }

        // A list button: the root holds the Image, the script and the Button; texts are children.
        static Button RootButton(GameObject root, Color color)
        {
            // Image is added before Button, as in Btn. The prefabs below read that Image back with
            // root.GetComponent<Image>().
            Add<Image>(root).color = color;
            return Add<Button>(root);
        }

        static GameObject EmergencyButtonPrefab()
        {
            return Prefab("EmerButton", root =>
            {
                // The emergency button is tagged and coloured red, and its two texts are children
                // of the root.
                root.tag = "emerButton";
                var button = RootButton(root, Color.red);
                var emer = Add<EmerAcButton>(root);
                button.onClick.AddPersistentListener(emer.Pressed);
                emer.buttonCallsignText = Label("Callsign", root.transform);
                emer.buttonEmerTypeText = Label("EmergencyType", root.transform);
            });
        }

        static GameObject TfrButtonPrefab()
        {
            return Prefab("TFRButton", root =>
            {
                var button = RootButton(root, Color.gray);
                var tfr = Add<TfrButton>(root);
                tfr.image = root.GetComponent<Image>();
                // Two listeners go onto onClick, Pressed first and then OnMouseUpAsButton.
                button.onClick.AddPersistentListener(tfr.Pressed);
                button.onClick.AddPersistentListener(tfr.OnMouseUpAsButton);
                tfr.buttonPositionText = Label("Position", root.transform);
                tfr.buttonScheduleText = Label("Schedule", root.transform);
            });
        }

        static GameObject HistoryEntryPrefab()
        {
            return Prefab("HistoryEntry", root =>
            {
                // The history entry's border is the root Image, with green as the activated colour
                // and white as the default. Its five texts are root children.
                var button = RootButton(root, Color.white);
                var entry = Add<AcFlightHistoryEntry>(root);
                button.onClick.AddPersistentListener(entry.FlipTheTrace);
                entry.buttonBorderImage = root.GetComponent<Image>();
                entry.activatedColor = Color.green;
                entry.defaultColor = Color.white;
                entry.callsign_Text = Label("Callsign", root.transform);
                entry.date_Text = Label("Date", root.transform);
                entry.timeOn_Text = Label("TimeOn", root.transform);
                entry.timeOff_Text = Label("TimeOff", root.transform);
                entry.flightTime_Text = Label("FlightTime", root.transform);
            });
        }

        static GameObject TypeButtonPrefab()
        {
            return Prefab("TypeButton", root =>
            {
                // This tag matches ResizePanel.myTag in the type list panel. The root's Image is
                // the border, and the icon and both swatch images are separate children.
                root.tag = "typeButton";
                var button = RootButton(root, Color.gray);
                var type = Add<TypeButton>(root);
                button.onClick.AddPersistentListener(type.TypeButtonPressed);
                type.borderImageToHighlight = root.GetComponent<Image>();
                type.buttonText = Label("Type", root.transform);
                type.buttonCountText = Label("Count", root.transform);
                type.iconToHighlight = Img("Icon", root.transform, Color.white);
                type.typeButtonSwatchStart = Img("SwatchStart", root.transform, Color.white);
                type.typeButtonSwatchEnd = Img("SwatchEnd", root.transform, Color.gray);
                // The trace and colour buttons are Btn children with their own handlers. The
                // fields keep the trace button's Image and the colour button's GameObject, while
                // ColorClose is wired but not stored.
                type.typeButtonShowTraceIcon = Btn("Trace", root.transform, type.TypeButtonTracesPressed).GetComponent<Image>();
                type.typeButtonTraceRefObj = Btn("Color", root.transform, type.OpenTraceColorPicker).gameObject;
                Btn("ColorClose", root.transform, type.ColorPickerPanelClosing);
                type.xOffset = 100;
                // The sprite swap acts on the same Image as iconToHighlight.
                var swap = Add<TypeButtonSpriteSwap>(root);
                swap.typeButton = type;
                swap.typeButtonImage = type.iconToHighlight;
            });
        }

        /// <summary>
        /// A generic list button has a root Image and Button, one empty Label child and no
        /// listener. Its name comes from the caller.
        /// </summary>
        static GameObject ListButtonPrefab(string name)
        {
            return Prefab(name, root =>
            {
                RootButton(root, Color.gray);
                Label("Label", root.transform);
            });
        }

        // The label comes first: the watchlist code writes the first TextMeshProUGUI it finds.
        static GameObject WatchlistButtonPrefab()
        {
            return Prefab("FavAcButton", root =>
            {
                var button = RootButton(root, Color.gray);
                var fav = Add<FavAcButton>(root);
                button.onClick.AddPersistentListener(fav.Pressed);
                // The label is created before Pulse and the three Btn children. None of those adds
                // a text component, so it stays the first text on the object.
                fav.buttonText = Label("Label", root.transform);
                fav.pulseIcon = Img("Pulse", root.transform, Color.gray);
                fav.favIcon = Btn("Star", root.transform, fav.MakeFavoriteACSwitch).GetComponent<Image>();
                fav.traceIcon = Btn("Trace", root.transform, fav.ShowFavAcTraceSwitch).GetComponent<Image>();
                Btn("Search", root.transform, fav.SearchFromFavButton);
            });
        }

        static GameObject CamFavButtonPrefab()
        {
            // The camera favourite button wires Pressed and keeps the root Image and one label.
            return Prefab("CamFavButton", root =>
            {
                var button = RootButton(root, Color.gray);
                var fav = Add<FavCamPosition>(root);
                button.onClick.AddPersistentListener(fav.Pressed);
                fav.image = root.GetComponent<Image>();
                fav.buttonText = Label("Label", root.transform);
            });
        }
    }
}
