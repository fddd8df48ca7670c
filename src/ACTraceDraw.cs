using System.Globalization;
using UnityEngine;

/// <summary>
/// Draws one line through this object's LineRenderer: an aircraft trace (trace pool) or a
/// search-box grid line (grid line pool). It also turns saved colour text back into colours, which
/// works on a plain new ACTraceDraw() as well.
/// </summary>
public class ACTraceDraw : MonoBehaviour
{
    // The world points of the line, and for a trace the rows they were made from.
    public Vector3[] posVectorArray;
    public AdsbXsTraceData.XsTraceDatum[] xsTraceDatum;
    public string typeString;
    public Color traceDrawStartColor;
    public Color traceDrawEndColor;

    public void DrawTraceLine(Vector3[] points)
    {
        LineRenderer lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = points.Length;
        lineRenderer.SetPositions(points);
    }

    public void ClearPath()
    {
        GetComponent<LineRenderer>().positionCount = 0;
    }

    /// <summary>
    /// Reads Unity's Color text as the trace colour file stores it, e.g.
    /// "RGBA(0.123, 0.456, 0.789, 1.000)", with the invariant culture.
    /// </summary>
    public Color ParseColorString(string colorString)
    {
        string[] channels = colorString.Replace("RGBA(", "").Replace(")", "").Split(',');

        return new Color(
            float.Parse(channels[0], CultureInfo.InvariantCulture),
            float.Parse(channels[1], CultureInfo.InvariantCulture),
            float.Parse(channels[2], CultureInfo.InvariantCulture),
            float.Parse(channels[3], CultureInfo.InvariantCulture));
    }
}
