using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DataController;
using GameController;

/// <summary>
/// Colours the aircraft by vertical speed: green when climbing, red when descending, cyan when
/// level. It recolours on each colour-change event and whenever the object is enabled.
/// </summary>
public class TrafficMover : MonoBehaviour
{

    public TrafficCube trafficCube;
    private Rigidbody rb;
    private Transform transform; //This is the cube in center of the aircraft cone mesh

    public float forwardSpeedFactor; //This is the forward speed we will assign to the aircraft based on knots reading, converted to meters

    // Overly complex variables to establish a target vertical speed comparison to the one received from OpenSky and keep the key geo transtions we have achieved
    public float verticalSpeed;
    public float verticalSpeedFactor;

    public float verticalTiltFactor; //This is how exaggerated we want the aircraft tilt to be
    public float emissionDescendMult, emmissionLevelMult, emmissionClimbMult; //Material multiplier for emissions
    public GameObject aircraftProfile; //This is the child aircraft included in canary plane
    public Material currentMat;
    public Material shipClimbingMat;
    public Material shipDescendingMat;
    public Material shipLevelMat;
    public MeshRenderer[] meshRenderers;

    //Main forward speed
    private float forwardSpeed; //Speed is measured in Knots (Nm/h)

    private Color climbColor = Color.green;
    private Color descentColor = Color.red;
    private Color levelColor = Color.cyan;
    public Color tempColor = Color.clear;
    private bool onGround;
    public float speed = 1.0f;

    private GameController.GameController gameController;

    void Awake()
    {
        // get the game controller
        gameController = FindObjectOfType<GameController.GameController>();
        // Speeds and the ground flag are read once here from the TrafficCube on this GameObject.
        // The recolour reads verticalSpeed again each time from the trafficCube field.
        transform = GetComponent<Transform>();

        //Get the aircraft speed we recieved from OpenSky and set it in our speed variable
        forwardSpeed = GetComponent<TrafficCube>().aircraftSpeed;

        //Get the vertical speed we recieved from OpenSky and set in our speed variable to set the tilt later in the code
        verticalSpeed = GetComponent<TrafficCube>().verticalSpeed;

        //Check if aircraft is on ground. On ground aircrafts will freeze
        onGround = GetComponent<TrafficCube>().onGround;

        //Set level flight material
        currentMat = aircraftProfile.GetComponent<MeshRenderer>().material;
        currentMat =  shipLevelMat;

        gameController.colorChangeEvent.AddListener(UpdateChevronColorsVoid);

    }

    void OnEnable()
    {
        // Awake runs before OnEnable, so the listener and references are in place. A re-enabled
        // aircraft is recoloured from its current vertical speed.
        StartCoroutine(UpdateChevronColors());
    }

    void UpdateChevronColorsVoid()
    {
        if (isActiveAndEnabled)
        {
            StartCoroutine(UpdateChevronColors());
        }
    }

    private IEnumerator UpdateChevronColors()
    {

        if (isActiveAndEnabled)
        {
            // Exactly one of the three tests below matches any number. NaN matches none and keeps
            // the previous colour.
            verticalSpeed = trafficCube.verticalSpeed;

            //Check vertical speed and set the chevron color
            if (verticalSpeed > 0)
            {
                tempColor = climbColor;
            }

            if (verticalSpeed < 0)
            {
                tempColor = descentColor;
            }

            if (verticalSpeed == 0)
            {
                tempColor = levelColor;
            }

            // Accessing .material gives this renderer its own material instance, so other aircraft
            // sharing the material keep their colour.
            aircraftProfile.GetComponent<MeshRenderer>().material.color = tempColor;

        }

        yield return true;
    }

    public void UpdateForwardVector()
    {
        rb.velocity = transform.forward * forwardSpeedFactor * forwardSpeed + (transform.up * verticalSpeed * verticalSpeedFactor);
    }

    
}
