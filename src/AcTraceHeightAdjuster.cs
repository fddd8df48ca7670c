using UnityEngine;
using Mapbox.Utils;

/// <summary>
/// Turns a trace's rows into world points and draws them: position from the row's lat/lon and
/// height from its altitude, both through GameController's map conversions. The trace is drawn
/// again whenever the altitude factor or the map zoom changes, or the home location moves.
/// </summary>
public class AcTraceHeightAdjuster : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;

    // The altitude factor and zoom the trace was last drawn with; 0 forces a redraw.
    public float currentHeightFactor;
    public float currentMapZoom;

    public AdsbXsTraceData.XsTraceDatum[] xsTraceDatas;
    public TrafficCube trafficCube;
    public ACTraceDraw acTraceDraw;

    // Awake rather than Start, because GameController asks for a first drawing as soon as it takes
    // a new trace from the pool.
    void Awake()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        acTraceDraw = GetComponent<ACTraceDraw>();

        gameController.homeLocationChangeEvent.AddListener(HomeLocationChanged);
    }

    void LateUpdate()
    {
        // Nothing to draw until GameController hands over the rows.
        if (xsTraceDatas == null)
        {
            return;
        }

        if (currentHeightFactor != dataController.playerSettings.relativeAltitudeMasterFactor || currentMapZoom != gameController.goMap.Zoom)
        {
            ForceUpdate();
        }
    }

    /// <summary>
    /// Projects every row and draws the line now.
    /// </summary>
    public void ForceUpdate()
    {
        Vector3[] points = new Vector3[xsTraceDatas.Length];

        for (int i = 0; i < xsTraceDatas.Length; i++)
        {
            Vector3 point;
            // World x comes back in .x and world z in .y.
            Vector2d worldPosition = gameController.GetWorldPositionsFromData((double)xsTraceDatas[i].Lat, (double)xsTraceDatas[i].Lon);
            point.x = (float)worldPosition.x;
            point.z = (float)worldPosition.y;
            // A row without an altitude is drawn at ground height.
            point.y = (float)gameController.GetWorldAltitudeFromData(xsTraceDatas[i].Alt ?? 0);
            points[i] = point;
        }

        acTraceDraw.posVectorArray = points;
        acTraceDraw.DrawTraceLine(points);

        currentHeightFactor = dataController.playerSettings.relativeAltitudeMasterFactor;
        currentMapZoom = gameController.goMap.Zoom;
    }

    /// <summary>
    /// Home is the world origin, so every point moves; the next LateUpdate draws the trace again.
    /// </summary>
    private void HomeLocationChanged()
    {
        currentHeightFactor = 0f;
    }
}
