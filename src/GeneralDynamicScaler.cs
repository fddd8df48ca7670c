/*
 * Scales scaleContainer uniformly by the player's trafficScaleFactor, once at Start and again
 * whenever the game controller raises elementScaleChangeEvent. Both paths run the same coroutine,
 * which sets all three axes and records the factor in currentIconScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DataController;
using GameController;

public class GeneralDynamicScaler : MonoBehaviour
{
    public GameObject scaleContainer;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public float currentIconScale;
    public Vector3 vector3;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        currentIconScale = dataController.playerSettings.trafficScaleFactor;
        gameController.elementScaleChangeEvent.AddListener(ForceUpdate);

        StartCoroutine(ScaleMe());
    }

    private void ForceUpdate()
    {
        StartCoroutine(ScaleMe());
    }

    IEnumerator ScaleMe()
    {
        // A factor of 1.5 gives a localScale of (1.5, 1.5, 1.5). The work finishes before the
        // first yield, so the change takes effect within the StartCoroutine call.
        vector3.Set(dataController.playerSettings.trafficScaleFactor, dataController.playerSettings.trafficScaleFactor, dataController.playerSettings.trafficScaleFactor);
        scaleContainer.transform.localScale = vector3;
        currentIconScale = dataController.playerSettings.trafficScaleFactor;
        yield return true;
    }

}
