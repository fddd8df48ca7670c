using UnityEngine;

/// <summary>
/// One TFR outline or altitude ring on this object's LineRenderer, with the notice text shown for
/// it. TfrProcessing fills it; TFRGeoHeightAdjuster and TFRGeoScaleAdjuster keep it in step with
/// the map.
/// </summary>
public class TFRGeometryDraw : MonoBehaviour
{
    // The outline as longitude (x), feet (y) and latitude (z); TFRGeoHeightAdjuster projects it.
    public Vector3[] posVectorArray;
    // Outline and ring colours, set in the inspector.
    public Color32 colorTFRType1;
    public Color32 colorTFRType2;
    // "location : text" and the issue date of the notice.
    public string tfrDetails;
    public string tfrDates;

    public void DrawTraceLine(Vector3[] points)
    {
        LineRenderer lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = points.Length;
        lineRenderer.SetPositions(points);
    }
}
