/*
 * Sends its parent traffic cube back to the pool when the global kill trigger fires. When the
 * db-flag filter changes, it also returns the cube if the label setting for its category is off.
 * Awake registers both listeners and finds the cube; it uses GetComponentInParent, which also
 * searches this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using Mapbox.Unity.Map;


public class TrafficCubeKillMonitor : MonoBehaviour
{
    public TrafficCube trafficCube;
    public GameController.GameController gameController;
    public DataController.DataController dataController;

    private void Awake()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        gameController.killTriggerEvent.AddListener(removeThySelf);

        gameController.dbFlagChangeEvent.AddListener(checkMyFlag);
        trafficCube = GetComponentInParent<TrafficCube>();
    }

    void OnEnable()
    {
        
    }

    void removeThySelf()
    {
        gameController.trafficPool.ReturnObject(trafficCube.gameObject);
    }

    void ResetMySelf(){
        
        trafficCube.GetComponent<TrafficCubeLabelsUpdater>().currentLabelsState = false;
    }

    void checkMyFlag()
    {
        // Only active cubes are checked, so cubes already back in the pool are skipped.
        if (trafficCube.isActiveAndEnabled)
        {
            StartCoroutine(isMydBFlagShowing());
        }
    }

    public IEnumerator isMydBFlagShowing()
    {
        int.TryParse(trafficCube.db_flags, out int dbFlags);

        // A cube with isOtherwiseMarked set is never removed by a flag change.
        if (trafficCube.isOtherwiseMarked )
        {
            yield return true;
        }
        else
        {
            // 0 follows the normies setting, 1 the mil-ops setting, and 4 and 8 the masked
            // setting; 2, 3 and any other value always stay.
            switch (dbFlags)
            {
                case 0:   // this shows
                    if (!dataController.playerSettings.acLabelsNormies)
                    {
                        removeThySelf();
                    }
                    break;

                case 1:      
                    if (!dataController.playerSettings.acLabelsMilOps)
                    {
                        removeThySelf();
                    }
                    break;

                case 2:   
                    break;

                case 3:   
                    break;

                case 4:
                    if (!dataController.playerSettings.acLabelsMasked)
                    {
                        removeThySelf();
                    }
                    break;

                case 8:
                    if (!dataController.playerSettings.acLabelsMasked)
                    {
                        removeThySelf();
                    }
                    break;

            }
        }

        yield return true;
    }

}
