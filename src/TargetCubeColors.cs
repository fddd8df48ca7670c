/*
 * Groups serialized Color fields under inspector headers: main categories, icon frames, frame
 * backgrounds and two general colours. The class declares no methods, so its values come from the
 * inspector or from code that sets them.
 */
using UnityEngine;

[System.Serializable]
public class TargetCubeColors : MonoBehaviour
{
    [Header("MAIN")]
    public Color colorNormies;
    public Color colorMilOps;
    public Color colorPIA;
    public Color colorLADD;
    public Color colorInteresting;
    public Color colorEmer;
    [Header("Frame")]
    public Color iconFrameNormies;
    public Color iconFrameMilOps;
    public Color iconFrameMasked;
    public Color iconFrameEmer;
    [Header("OctoBackground")]
    public Color iconFrameBgNormies;
    public Color iconFrameBgMilOps;
    public Color iconFrameBgMasked;
    public Color iconFrameBgEmer;
    [Header("Other")]
    public Color white;
    public Color dark;
}
