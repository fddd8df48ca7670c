using System.Collections;
using UnityEngine;
using DataController;
using GameController;
using Mapbox.Utils;

/// <summary>
/// At start, points the camera mover's jump location at the player's home and fills the location
/// readout. After every zoom change, it recomputes the jump target's world position from the jump
/// lat/lon.
/// </summary>
public class JumperRelocator : MonoBehaviour
{
    public GameObject thisTarget;
    public NewCameraMover cameraMover;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public float currentMapZoom;
    public Vector2d currentHomeLoc;
    private Vector3 newPositionVector3;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();

        InitialSetup();
    }
    private void InitialSetup()
    {
        currentMapZoom = gameController.goMap.Zoom;
        currentHomeLoc = gameController.poiVector2D;

        // Just start things off fresh
        cameraMover.jumpLat = dataController.playerSettings.playerLat;
        cameraMover.jumpLon = dataController.playerSettings.playerLon;
        StartCoroutine(cameraMover.JumpPositionReverseGeocode(thisTarget.transform.position));
        // The readout shows the home name, then lat and lon, each on its own line.
        cameraMover.locationReadout.text = dataController.playerSettings.playerHomeLocString + 
            "\nlat: " + dataController.playerSettings.playerLat.ToString() + 
            "\nlon: " + dataController.playerSettings.playerLon.ToString();
    }

    private void Update()
    { 
        // Zoom is polled every frame. The float comparison is exact, so any change at all triggers
        // a relocation.
        if (currentMapZoom != gameController.goMap.Zoom)
        {
            // The coroutine runs to completion right here, before the cached zoom and home are
            // updated.
            StartCoroutine(UpdatePositionAfterNewHome());
            currentMapZoom = gameController.goMap.Zoom;
            currentHomeLoc = gameController.poiVector2D;
        }

        StartCoroutine(WaitaBit());
    }
 
    // after an update in map zoom - just re-locate this jump target
    public IEnumerator UpdatePositionAfterNewHome()
    {
        // Fetch our real world vector 3 coordinates 
        Vector2d newAcVectors = gameController.GetWorldPositionsFromData(cameraMover.jumpLat, cameraMover.jumpLon);
        // The map lies in the x-z plane, so the returned y becomes world z.
        newPositionVector3.z = (float)newAcVectors.y;
        newPositionVector3.x = (float)newAcVectors.x;
        // Keeps this target's own local height.
        newPositionVector3.y = thisTarget.transform.localPosition.y; // keep our current height

        //set our icon rotation from the parent rotation
        Quaternion spawnRotation = Quaternion.Euler(0, GetComponentInParent<Transform>().rotation.eulerAngles.y, GetComponentInParent<Transform>().rotation.eulerAngles.z);

        // zap our icon to this new postion vec3 and make sure we are facing up
        thisTarget.transform.SetPositionAndRotation(newPositionVector3, spawnRotation);
        thisTarget.transform.rotation = spawnRotation;
        thisTarget.transform.position = newPositionVector3;
        yield return true;
    }

    IEnumerator WaitaBit()
    {
        yield return new WaitForSeconds(gameController.globalWaitSome);
    }
}
