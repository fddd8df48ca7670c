using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Radial countdown to the next refresh: CurrentValue runs from 1 down to 0 and fills the image.
/// </summary>
public class RadialFill : MonoBehaviour
{
    public Image fillImage;

    private float currentValue;

    /// <summary>
    /// The fill is clamped to 0..1. A refresh interval of 0 gives infinity (a full circle) or NaN,
    /// which Mathf.Clamp passes through.
    /// </summary>
    public float CurrentValue
    {
        get { return currentValue; }
        set
        {
            currentValue = value;
            fillImage.fillAmount = Mathf.Clamp(value, 0f, 1f);
        }
    }
}
