/*
 * Keeps one traffic cube's scaleContainer uniformly scaled by the player's trafficScaleFactor.
 * Awake looks up the controllers and subscribes to elementScaleChangeEvent, and OnDestroy
 * unsubscribes. Start applies the scale once, and later events reapply it while the cube is active
 * and enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DataController;
using GameController;

public class TrafficCubeScaler : MonoBehaviour
{
    public GameObject scaleContainer;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public float currentIconScale;
    public Vector3 vector3;
    public TrafficCube trafficCube;

    void Awake()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        currentIconScale = dataController.playerSettings.trafficScaleFactor;
        // Subscribing in Awake rather than Start means a scale event raised before Start still
        // reaches ForceUpdate.
        gameController.elementScaleChangeEvent.AddListener(ForceUpdate);
    }

    void OnDestroy()
    {
        // Removing the listener stops the controller from invoking ForceUpdate on a destroyed
        // object.
        gameController.elementScaleChangeEvent.RemoveListener(ForceUpdate);
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(UpdateTrafficCubeScale());
    }

    public void ForceUpdate()
    {
        // The check is on the cube, because StartCoroutine cannot run on an inactive object.
        if (trafficCube.isActiveAndEnabled)
        {
            StartCoroutine(UpdateTrafficCubeScale());
        }
    }

    IEnumerator UpdateTrafficCubeScale()
    {
        vector3.Set(dataController.playerSettings.trafficScaleFactor, dataController.playerSettings.trafficScaleFactor, dataController.playerSettings.trafficScaleFactor);
        scaleContainer.transform.localScale = vector3;
        currentIconScale = dataController.playerSettings.trafficScaleFactor;
        yield return true;
    }
}
