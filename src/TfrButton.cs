/*
 * TFR list button. Pressed toggles TypeButtonState and switches the image between grey and green.
 * A click on the object flies the camera to TFRCenterVector3 and shows deets in the details text.
 * TFRListItem is a serializable record.
 */
using LaminarDataApi;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TfrButton : MonoBehaviour
{
    private GameController.GameController gameController;
    public TextMeshProUGUI buttonPositionText;
    public TextMeshProUGUI buttonScheduleText;
    public string tfrId;
    public string deets;
    public double TFRLat;
    public double TFRlon;
    public Vector3 TFRCenterVector3;
    public int TFRupperLimit;
    public TMP_Text tfrDeetsText;
    public Image image;
    public bool TypeButtonState = false;
    public Feature feature;

    private UIController uIController;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        uIController = FindObjectOfType<UIController>();
        // Replaces any inspector value with the shared details panel text.
        tfrDeetsText = uIController.TFRdeetsPanelText;
    }

    public void Pressed()
    {
        if (this.TypeButtonState == true)
        {
            this.TypeButtonState = false;
            this.image.color = Color.gray;
        }
        else
        {
            this.TypeButtonState = true;
            this.image.color = Color.green;
        }
    }

    /// <summary>
    /// Unity calls this only when the mouse is released over the same collider it was pressed on.
    /// </summary>
    public void OnMouseUpAsButton()
    {
        gameController.FlyToTargetVector(this.TFRCenterVector3);
        tfrDeetsText.text = this.deets;
    }
}

[ System.Serializable ]
public class TFRListItem
{
    public string TfrCode;
    public string TfrDescription;
    public Properties featureProperties;
    public Vector3 finalVector;
}
