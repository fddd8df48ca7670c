using UnityEngine;

/// <summary>
/// Keeps a trace's line width at the standard width times the traffic scale factor, when the
/// trace is drawn and again on each element-scale change event.
/// </summary>
public class AcTraceScaler : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public LineRenderer lineRenderer;
    // Width at a traffic scale factor of 1, set in the inspector.
    public float lineWidthStandard;

    void Awake()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        lineRenderer = GetComponent<LineRenderer>();

        gameController.elementScaleChangeEvent.AddListener(ForceUpdate);
    }

    /// <summary>
    /// Example: a standard width of 2 at a scale factor of 0.5 gives a line 1 unit wide.
    /// </summary>
    public void ForceUpdate()
    {
        lineRenderer.startWidth = lineWidthStandard * dataController.playerSettings.trafficScaleFactor;
        lineRenderer.endWidth = lineWidthStandard * dataController.playerSettings.trafficScaleFactor;
    }
}
