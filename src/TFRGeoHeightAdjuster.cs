using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;


/// <summary>
/// Re-projects the airspace outline whenever the altitude factor or the map zoom changes, then
/// redraws the line.
/// </summary>
public class TFRGeoHeightAdjuster : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    

    public float currentHeightFactor;
    public float currentMapZoom;

  

    // trace logic
    public TFRGeometryDraw TFRTraceDraw;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        
        currentHeightFactor = 0.0f;
        currentMapZoom = 0.0f;


    }


    // Update is called once per frame
    void LateUpdate()
    {
        // Both coroutines start every frame; the wait in WaitaBit does not hold back the next
        // call, so the check runs once per frame.
        StartCoroutine(MonitorAndAdjustHeight());
        StartCoroutine(WaitaBit());
    }

    IEnumerator MonitorAndAdjustHeight()
    {

        // Runs only when the height factor or the map zoom has changed since the last pass.
        if (!(currentHeightFactor == dataController.playerSettings.relativeAltitudeMasterFactor) || !(currentMapZoom == gameController.goMap.Zoom))
        {
            Vector3[] posVectorArrayCopy = new Vector3[TFRTraceDraw.posVectorArray.Length];
            Vector3 tempPos;

            int posVectorArrayIndex = 0;
            foreach (Vector3 posVector in TFRTraceDraw.posVectorArray)
            {
                // The stored vectors keep latitude in z, longitude in x and altitude in y.
                Vector2d worldPosition = gameController.GetWorldPositionsFromData(posVector.z, posVector.x);
                tempPos.x = (float)worldPosition.x;
                tempPos.z = (float)worldPosition.y;
                // The altitude float goes through a string round trip into a double; if parsing
                // fails, tempAlt is 0 and the point sits at ground height.
                double.TryParse(TFRTraceDraw.posVectorArray[posVectorArrayIndex].y.ToString(), out double tempAlt);
                tempPos.y = (float)(gameController.GetWorldAltitudeFromData(tempAlt));
                this.transform.position = tempPos; // update THIS acTrace gameObject.

                posVectorArrayCopy[posVectorArrayIndex] = tempPos;

                posVectorArrayIndex++;
            }
                // The stored lon/feet/lat array is kept, so every pass projects from the same data.
                TFRTraceDraw.DrawTraceLine(posVectorArrayCopy);

            currentHeightFactor = dataController.playerSettings.relativeAltitudeMasterFactor;
            currentMapZoom = gameController.goMap.Zoom;
        }
        yield return true;
    }

    IEnumerator WaitaBit()
    {
        yield return new WaitForSeconds(gameController.globalWaitSome);
    }
}
