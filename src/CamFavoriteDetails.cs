/*
 * Component exposing a single GameObject reference, camRotationTransform, which is set in the
 * inspector.
 */
using UnityEngine;

public class CamFavoriteDetails : MonoBehaviour
{
    public GameObject camRotationTransform;
}
