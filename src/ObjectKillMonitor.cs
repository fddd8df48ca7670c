/*
 * Each frame starts a check that immediately destroys the object in the public gameObject field,
 * not the component's inherited property, once the controller's killFlag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ObjectKillMonitor : MonoBehaviour
{
    public GameObject gameObject;
    public GameController.GameController gameController;


    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
          
    }

    void Update(){
        StartCoroutine(MonitorForKillFlag());
    }

    IEnumerator MonitorForKillFlag(){
        if(gameController.killFlag && gameObject != null){
            DestroyImmediate(gameObject.gameObject);
        }
        yield return new WaitForSeconds(gameController.globalWaitSome);


    }

}
