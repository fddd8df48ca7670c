using UnityEngine;

/// <summary>
/// The shared UI palette, set in the inspector. buttonColorOn is also the colour of the search-box
/// grid lines.
/// </summary>
public class UiColors : MonoBehaviour
{
    public Color buttonColorOn;
    public Color buttonColorOff;

    // Feed mode button: direct receiver, military feed or internet feed.
    public Color buttonColorDirectFeedMode;
    public Color buttonColorMilOpsMode;
    public Color buttonColorInternetFeedMode;

    public Color buttonTextColorOn;
    public Color buttonTextColorOff;

    public Color listButtonFramesOn;
    public Color listButtonFramesNormal;
}
