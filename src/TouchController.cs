/*
 * On the first frame of the first touch, casts a ray from the main camera through the touch point
 * and, if the hit collider has a TrafficCube among its parents, passes that cube and the isMetric
 * setting to the game controller.
 */
using UnityEngine;
using GameController;

public class TouchController : MonoBehaviour
{
    private GameController.GameController gameController;

    private int t;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();


    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
        {
            RaycastHit hit;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.touches[0].position), out hit))
            {
                if (hit.collider != null)
                {
                    if (hit.collider.GetComponentInParent<TrafficCube>() != null)
                    {
                        gameController.TargetCubeMouseOver(hit.collider.GetComponentsInParent<TrafficCube>()[0], gameController.isMetric);
                    }
                }
            }
        }
    }
}
