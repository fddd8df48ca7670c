using UnityEngine;

/// <summary>
/// Event hooks of the planespotters photo panel, referenced by PlaneSpotterProcessing. It has no
/// behaviour of its own.
/// </summary>
public class PlaneSpotterEvents : MonoBehaviour
{
}
