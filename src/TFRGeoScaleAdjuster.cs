/*
 * Keeps a TFR trace line's width in step with the traffic scale factor and forces the paired
 * height adjuster to redraw when the home location moves. The check runs once in Start and again
 * each time the controller's elementScaleChangeEvent fires; OnDestroy removes that listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using Mapbox.Unity.Map;

public class TFRGeoScaleAdjuster : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;

   // SCALING VARIABLES

    public float currenrTraceScale;
    public Vector3 vector3;
    public LineRenderer lineRenderer;
    public float lineWidthStandard;

    public TFRGeometryDraw TFRTraceDraw;
    public Vector2d currentHomeLoc;
    public TFRGeoHeightAdjuster heightAdjuster;

    // Start is called before the first frame update
    void Start()
    {
       
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();

        // Starting at 0 makes the first pass apply the width, unless the scale factor is itself 0.
        currenrTraceScale = 0.0f;
        // Home starts at the current point of interest, so the first pass does not force a redraw.
        currentHomeLoc = gameController.poiVector2D;

        StartCoroutine(UpdateAcTraceWidthScale());
        gameController.elementScaleChangeEvent.AddListener(ForceUpdate);

    }

    private void ForceUpdate()
    {
        StartCoroutine(UpdateAcTraceWidthScale());
    }

    private void OnDestroy()
    {
        // Unhooks from the event so that it stops calling into this destroyed component.
        gameController.elementScaleChangeEvent.RemoveListener(ForceUpdate);
    }

    IEnumerator UpdateAcTraceWidthScale()
    {
        if (!(dataController.playerSettings.trafficScaleFactor == currenrTraceScale))
        {
            currenrTraceScale = dataController.playerSettings.trafficScaleFactor;
            // Width is the standard width times the scale, so 2 at scale 1.5 gives 3 at both ends.
            lineRenderer.startWidth = lineWidthStandard * currenrTraceScale;
            lineRenderer.endWidth = lineWidthStandard * currenrTraceScale;
        }

        // Equals, as Vector2d's != is true for any two values.
        if (!currentHomeLoc.Equals(gameController.poiVector2D)) {
            // home moved, lets make damn sure the trace geometry gets redrawn
            heightAdjuster.currentHeightFactor = 0.0f;
            // Zeroing the height adjuster's cached factor makes its change check see a difference
            // on its next pass, unless the factor is 0.
            currentHomeLoc = gameController.poiVector2D;

        }
        
        yield return true;
    }
}
