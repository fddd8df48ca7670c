/*
 * Holds inspector references for an aircraft HUD. These are text fields for flight data, small and
 * large spotter image objects with slug and not-available variants, a photographer credit and a
 * link string, and a detail panel with latitude, longitude, location and type description texts.
 * It declares no methods.
 */
using TMPro;
using UnityEngine;

public class HudElements : MonoBehaviour
{
    [Header("HUD ELEMENTS")]
    public TMP_Text callSign;
    public TMP_Text type;
    public TMP_Text squak;
    public TMP_Text altitude;
    public TMP_Text altChange;
    public TMP_Text speed;
    public TMP_Text track;
    public TMP_Text icao;
    public TMP_Text country;

    [Header("PLANE SPOTTER IMAGE ELEMENTS")]
    public GameObject imageSlugSm;
    public GameObject planeSpotterImageSmall;
    public GameObject imageNotAvailableSm;
    public GameObject planeSpotterImageLgPanel;
    public GameObject planeSpotterImageLarge;
    public GameObject imageSlugLg;
    public GameObject imageNotAvailableLg;
    public TMP_Text photographerCredit;
    public string outsideLink;

    [Header("DEEPER DEETS")]
    public GameObject deeperDeetsPanel;
    public TMP_Text deeperDeetsLatText;
    public TMP_Text deeperDeetsLonText;
    public TMP_Text deeperDeetLocationLookupText;
    public TMP_Text deeperDeetsLongTypeDescriptiopn;
}
