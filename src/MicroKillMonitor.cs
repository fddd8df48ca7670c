/*
 * Listens for the game controller's kill trigger in Start and, when it fires, hands microTarget
 * back to the traffic pool.
 */
using UnityEngine;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using Mapbox.Unity.Map;

public class MicroKillMonitor : MonoBehaviour
{
    public GameObject microTarget;
    public GameController.GameController gameController;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        gameController.killTriggerEvent.AddListener(removeThySelf);
               
    }

    void removeThySelf(){
        gameController.trafficPool.ReturnObject(microTarget.gameObject);
    }

}
