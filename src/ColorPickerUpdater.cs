/*
 * Each frame, tints this object's Image with the picker's colour and writes its R, G and B
 * channels, scaled from 0–1 to 0–255 and left unrounded (0.5 shows as 127.5), into a child Text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ColorPickerUpdater : MonoBehaviour
{
    public ColorPicker cPicker;
    public Image sampleImage;
    // Update is called once per frame
    void Update()
    {
        GetComponent<Image>().color = cPicker.pickedColor;
        GetComponentInChildren<Text>().text = "R " + (cPicker.pickedColor.r * 255).ToString() + "\nG " + (cPicker.pickedColor.g * 255).ToString()  + "\nB " + (cPicker.pickedColor.b * 255).ToString();
    }
}
