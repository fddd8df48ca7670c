using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;


/// <summary>
/// Holds the data for one aircraft and its label and panel refs, and passes pointer events to the
/// GameController.
/// </summary>
public class TrafficCube : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    // Deets
    [Header("Deets")]
    public string icaoCode;
    public string targetID;
    public string callsign;
    public string registration;
    public string aircraftTypeCode;
    public string db_flags;
    public string country;              //	Country where aircraft is registered in. Is optional so might not be there
    public bool milFlag;                //	Flags to indicate various aircraft categories.   "1" = Military
    public string squakCode;
    public string emergency;            // General emergency status. One of none, general, lifeguard, minfuel, nordo, unlawful, downed  (NEW)


    // Movers
    [Header("Telemetry")]

    public float track;                 // Geographic Heading (of airframe) in degrees

    public float aircraftSpeed;         // Speed over the ground in knots

    public float verticalSpeed;         // Vertical Speed in ft/min

    /// <summary>
    /// Geo altitude and baro altitude are kept apart because they come from different sources.
    /// </summary>
    public double geo_altitude;         // aircraft NOW GET CENTER(!) GPS height according to ADS-B (MSL)  
    public double baro_altitude;        // aircraft BOTTOM baro-pressure height according to other equipment (MSL)

    public float currentLat;            //	LAT — Aircraft Position (centroid of gfx)

    public float currentLon;            //	LONG — Aircraft Position (centroid of gfx)
 
    public float moverFactor;

    public int aircraftDataID;

    public bool onGround;               // (optional)	Flag to indicate ground squawk
    public int targetIndex;             // counter for build process
    public int last_contact;            // optional


    // Game and Render Mechanics
    [Header("Settings")]
    public float camOffset;

    public bool isTypeMarked;
    public bool isTypeIsolateMarked;
    public bool isOtherwiseMarked;
    /// <summary>
    /// Setting this makes AcTypeSpriteSwap swap the icon and recolour it on its next LateUpdate; it
    /// clears the flag afterwards.
    /// </summary>
    public bool iconNeedsUpdating;
    /// <summary>
    /// TrafficCubeColorizer reruns all three colour passes on its next LateUpdate and then clears
    /// this flag.
    /// </summary>
    public bool colorNeedsUpdating;

    public bool isTraceHistoryMarked;

    public bool isMouseOver;

    // Construction
    [Header("DEETS Panels")]

    public GameObject acDeetsPanel;
    public GameObject acDeetsTopRight;
    public GameObject acDeetsTopLeft;
    public GameObject acDeetsBottom;
    public GameObject acDeetsIcon;
    public GameObject acBoundingBox;
    public GameObject acGfxContainer;

    public TMP_Text callsignText;
    public TMP_Text registrationText;
    public TMP_Text icaoTxt;
    public TMP_Text altNumTxt;
    public TMP_Text altCngTxt;
    public TMP_Text altIconTxt;
    public TMP_Text headingTxt;
    public TMP_Text speedTxt;
    public TMP_Text typeText;
    public TMP_Text squakText;

    public SpriteRenderer iconSprite;
    public SpriteRenderer iconOctagon;
    public SpriteRenderer iconOctagonOpaque;

    // some external refs    
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public TrafficCubeLabelsUpdater trafficCubeLabelsUpdater;
    public UIController uIController;

    public String acDataString;

    void Awake()
    {

        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        uIController = FindObjectOfType<UIController>();

        trafficCubeLabelsUpdater = GetComponent<TrafficCubeLabelsUpdater>();


    }

    void Update()
    {
        // Only an open details panel is turned to face the UI camera, so hidden panels cost
        // nothing here.
        if (acDeetsPanel.activeSelf)
        {
            acDeetsPanel.transform.LookAt(gameController.UIMainCamera.transform);
        }

    }


    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        gameController.TargetCubeMouseOver(GetComponent<TrafficCube>(), gameController.isMetric);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {

        acBoundingBox.SetActive(false);
        // Clearing this on exit lets the flag filter remove the aircraft again if its category is
        // hidden.
        isOtherwiseMarked = false;
        StartCoroutine(trafficCubeLabelsUpdater.ForceLabelUpdate());
    }

    public void OnMouseDown()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        StartCoroutine(gameController.TargetCubeClick(GetComponent<TrafficCube>(), gameController.isMetric));
    }
    /// <summary>
    /// Not part of any handler interface, so no event calls it; it runs only if called directly.
    /// </summary>
    public void OnPoinerDoubleClick(PointerEventData eventData)
    {
        Debug.Log("DOUBLE CLICK TC");
    }



}
