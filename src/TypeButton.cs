/*
 * One aircraft-type filter button, keyed by its label text. TypeButtonPressed flips
 * typeButtonState, has TypeListManager add or remove the type and show or clear its traffic, then
 * rebuilds the aircraft buttons. LateUpdate redraws the frame, icon and label from that state
 * every frame. A separate toggle shows or clears all traces of the type. The colour picker is
 * placed beside the button, loaded with the type's stored trace colours, and read back when it
 * closes. TypeList is the serializable row holding a type's count and trace colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TypeButton : MonoBehaviour
{
    public GameObject typeButtonTraceRefObj;
    private GameController.GameController gameController;
    public TextMeshProUGUI buttonText;
    public TextMeshProUGUI buttonCountText;
    public int buttonTypeCount;
    public Image borderImageToHighlight;
    public bool typeButtonState = false;
    public bool typeButtonTraceState = false;
    public Image iconToHighlight;
    private DataController.DataController dataController;
    public Image typeButtonSwatchStart;
    public Image typeButtonSwatchEnd;
    public Image typeButtonShowTraceIcon;
    public ColorPicker cPicker;
    public GameObject tracePickerObjectPanel;
    public UiColors uiColors;
    public int xOffset;
    public TypeListManager typeListManager;
    public UIController uIController;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        typeListManager = FindObjectOfType<TypeListManager>();
        uIController = FindObjectOfType<UIController>();
        uiColors = FindObjectOfType<UiColors>();
        cPicker = FindObjectOfType<ColorPicker>();
        // FindObjectOfType skips inactive objects, so cPicker may still be null here;
        // OpenTraceColorPicker then looks for it under this panel.
        tracePickerObjectPanel = gameController.colorPickerButtonPanel;
    }

    void LateUpdate()
    {
        if (typeButtonState == true)
        {
            borderImageToHighlight.color = uiColors.listButtonFramesOn;
            iconToHighlight.color = uiColors.buttonColorOn;
            buttonText.color = uiColors.buttonTextColorOn;
            buttonText.fontStyle = FontStyles.Bold;
        }
        else
        {
            borderImageToHighlight.color = uiColors.listButtonFramesNormal;
            iconToHighlight.color = uiColors.buttonColorOff;
            buttonText.color = uiColors.buttonTextColorOff;
            buttonText.fontStyle = FontStyles.Normal;
        }
    }

    public void OpenTraceColorPicker()
    {
        if (cPicker == null) { cPicker = tracePickerObjectPanel.GetComponentInChildren<ColorPicker>(); }

        var whereAmI = typeButtonTraceRefObj.transform;
        var noRotation = Quaternion.identity;
        // The offset is scaled by the canvas scale factor so the gap keeps the same screen size.
        // For example, xOffset 200 at scale 1.5 places the panel 300 pixels right of the reference
        // object.
        var offSetFollow = new Vector3(xOffset * gameController.canvasScaler.scaleFactor, 0, 0);
        tracePickerObjectPanel.transform.SetPositionAndRotation(whereAmI.position + offSetFollow, noRotation);

        cPicker.currentType = buttonText.text;
        cPicker.typeReadout.text = buttonText.text;

        // Matches on the exact label text; if no row matches, Find returns null and the next line
        // throws.
        var typeRow = dataController.acTypeCountList.Find(x => x.ACType == buttonText.text);

        cPicker.startColorImage.color = typeRow.traceColorStart;
        cPicker.endColorImage.color = typeRow.traceColorEnd;

        tracePickerObjectPanel.SetActive(true);
    }

    public void ColorPickerPanelClosing()
    {
        // The colours are saved against cPicker.currentType, the type the picker was opened for.
        typeButtonSwatchStart.color = cPicker.startColorImage.color;
        typeButtonSwatchEnd.color = cPicker.endColorImage.color;
        typeListManager.TypeTraceColorsSet(cPicker.startColorImage.color, cPicker.endColorImage.color,
            cPicker.currentType);
    }

    public void TypeButtonTracesPressed()
    {
        if (typeButtonTraceState == false)
        {
            // Turns the trace panel setting on before showing traces when it is off.
            if (dataController.playerSettings.showTracesPanelBool == false)
            {
                uIController.AUXShowTraceToggleChange();
            }
            StartCoroutine(typeListManager.ShowAllofTypeTraces(buttonText.text));
            typeButtonTraceState = true;
            typeButtonShowTraceIcon.color = uiColors.buttonColorOn;
        }
        else
        {
            StartCoroutine(typeListManager.ClearAllofTypeTraces(buttonText.text));
            typeButtonTraceState = false;
            typeButtonShowTraceIcon.color = uiColors.buttonColorOff;
        }
    }

    //Type button pressed
    public void TypeButtonPressed() //method called by OnClick upon Type buttons pressed
    {
        if (typeButtonState == true)
        {
            typeButtonState = false;
            typeListManager.RemoveFromActiveTypeList(buttonText.text);
            typeListManager.ClearAllofAircraftType(buttonText.text);
            // Turning a type off also turns its traces off, through the same toggle so that the
            // state and the icon stay in step.
            if (typeButtonTraceState) { TypeButtonTracesPressed(); }
        }
        else
        {
            typeButtonState = true;
            typeListManager.AddToActiveTypeList(buttonText.text);
            typeListManager.ShowTrafficofType(buttonText.text);
        }

        // Rebuilds the aircraft list buttons after either change.
        StartCoroutine(typeListManager.ReBuildAcListButtons());
    }
}

[ System.Serializable ]
public class TypeList
{
    public string ACType;
    public int TypeCount;
    public Color traceColorStart;
    public Color traceColorEnd;
}
