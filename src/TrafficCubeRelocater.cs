using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DataController;
using GameController;
using Mapbox.Utils;

/// <summary>
/// After a home location change, moves this cube to the world position of its current lat/lon and
/// keeps its height.
/// </summary>
public class TrafficCubeRelocater : MonoBehaviour
{
    public GameObject thisTarget;
    public TrafficCube trafficCube;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public float currentMapZoom;
    public Vector2d currentHomeLoc;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        currentMapZoom = gameController.goMap.Zoom;
        currentHomeLoc = gameController.poiVector2D;
        gameController.homeLocationChangeEvent.AddListener(ForceUpdate);
    }

    void OnDestroy()
    {
        gameController.homeLocationChangeEvent.RemoveListener(ForceUpdate);
    }

    // force update this GO after a new home location 
    private void ForceUpdate()
    {
        if (trafficCube.isActiveAndEnabled)
        {
            // Only active cubes are moved, since StartCoroutine needs an active object.
            StartCoroutine(UpdatePositionAfterNewHome());
        }

    }

    // after a home location change event - just re-locate this traffic cube
    public IEnumerator UpdatePositionAfterNewHome()
    {

        Vector3 newPositionVector3;

        // Fetch our real world vector 3 coordinates 
        Vector2d newAcVectors = gameController.GetWorldPositionsFromData(trafficCube.currentLat, trafficCube.currentLon);
        // The map lies in the x-z plane, so the returned y becomes world z. Both values are
        // narrowed from double to float.
        newPositionVector3.z = (float)newAcVectors.y;
        newPositionVector3.x = (float)newAcVectors.x;        

        // keep our current height
        newPositionVector3.y = GetComponentInParent<Transform>().localPosition.y;

        // GetComponentInParent checks this object first, so the height above is this object's own
        // local y.
        Quaternion spawnRotation = thisTarget.transform.localRotation;

        // zap our icon to this new postion vec3 and make sure we are facing up
        thisTarget.transform.SetPositionAndRotation(newPositionVector3, spawnRotation);
        yield return true;

    }
}
