/*
 * Sets one traffic cube's world height from its reported altitude, keeping its x, z and rotation
 * unchanged. Start runs the adjustment once and subscribes to heightFactorChangeEvent, so later
 * changes rerun it while this component is active. The conversion from altitude to world height is
 * done by the controller's GetWorldAltitudeFromData, and each run records
 * relativeAltitudeMasterFactor in currentHeightFactor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DataController;
using GameController;

public class TrafficHeightAdjuster : MonoBehaviour
{
    public TrafficCube trafficCube;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public float currentHeightFactor;
    public float currentMapZoom;

    // Start is called before the first frame update
    void Start()
    {

        // connnect to your darling
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();

        currentHeightFactor = 0f;

        // On round maps the zoom is fixed at 1 instead of being read from the map.
        if (gameController.isRoundMap)
        {
            currentMapZoom = 1f;
        }
        else
        {
            currentMapZoom = gameController.goMap.Zoom;
        }

        // The initial adjustment happens before the listener is added, so the first placement does
        // not depend on an event.
        StartCoroutine(AdjustAcHeight());

        gameController.heightFactorChangeEvent.AddListener(ForceUpdate);
        
    }

    private void ForceUpdate()
    {
        if (isActiveAndEnabled)
        {
            StartCoroutine(AdjustAcHeight());
        }
    }

    IEnumerator AdjustAcHeight()
    {
        Vector3 newPositionVector3 = new Vector3();

        Quaternion spawnRotation = trafficCube.transform.rotation;

        newPositionVector3.x = trafficCube.transform.position.x;
        newPositionVector3.z = trafficCube.transform.position.z;

        // do we have a barometric reading? if no use GeoAltitude
        if (trafficCube.baro_altitude == 0 && trafficCube.geo_altitude != 0)
        { 
            newPositionVector3.y = (float)gameController.GetWorldAltitudeFromData(trafficCube.geo_altitude);
        }
        else
        { 
            newPositionVector3.y = (float)gameController.GetWorldAltitudeFromData(trafficCube.baro_altitude);
        }

        currentHeightFactor = dataController.playerSettings.relativeAltitudeMasterFactor;
        // zap our icon to this new postion vec3 and make sure we are facing up
        trafficCube.transform.SetPositionAndRotation(newPositionVector3, spawnRotation);

        yield return true;
    }
}
