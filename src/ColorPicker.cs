using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Trace colour picker for one aircraft type. A type button opens it with the type's start and end
/// colours in the two swatches; picking a palette colour puts it into the selected swatch, and the
/// type button reads both swatches back when the panel closes.
/// </summary>
public class ColorPicker : MonoBehaviour
{
    public string currentType;
    public TMP_Text typeReadout;
    public Image startColorImage;
    public Image endColorImage;
    // The colour last picked, shown by ColorPickerUpdater.
    public Color pickedColor;

    // The swatch a picked colour goes into; the start swatch until another is selected.
    private Image selectedSwatch;

    /// <summary>
    /// Called by the swatch buttons with their own image (startColorImage or endColorImage).
    /// </summary>
    public void SelectSwatch(Image swatch)
    {
        selectedSwatch = swatch;
    }

    /// <summary>
    /// Called by a palette button with its image: its colour becomes the picked colour and goes
    /// into the selected swatch.
    /// </summary>
    public void PickColor(Image paletteImage)
    {
        pickedColor = paletteImage.color;

        if (selectedSwatch == null)
        {
            selectedSwatch = startColorImage;
        }
        selectedSwatch.color = pickedColor;
    }
}
