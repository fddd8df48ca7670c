/*
 * Colours an aircraft's icon sprite, octagon frame and opaque octagon background from its db_flags
 * value and the shared colour set, and strobes the frame and bounding box while emergency is not
 * "None". Start applies all three colour routines once. LateUpdate runs them again whenever
 * colorNeedsUpdating is set and then clears the flag; AcTypeSpriteSwap also calls UpdateIconColor
 * after a sprite change. Only the values 0, 1, 2, 4 and 8 get matching colours. A combined value
 * such as 3 turns the icon white and leaves the frame and background unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrafficCubeColorizer : MonoBehaviour
{
    public Color lerpedColor = Color.white;

    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public UIController uIController;
    public TrafficCube TargetCube;
    public TargetCubeColors targetCubeColors;

    public float frameStrobeTime;

    public Material emerMat1;
    public Material emerMat2;

    // Start is called before the first frame update

    void Start()
    {

        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        uIController = FindObjectOfType<UIController>();
        targetCubeColors = gameController.targetCubeColors;


        StartCoroutine(UpdateIconColor());
        StartCoroutine(UpdateIconFrameColor());
        StartCoroutine(UpdateIconOctogonBackgroundColor());

    }

    void LateUpdate()
    {

        // The test is an exact, case-sensitive match: only "None" counts as no emergency, and a
        // null value strobes.
        if(TargetCube.emergency != "None")
        {

            // PingPong runs from 0 to frameStrobeTime and back, and Lerp clamps t to [0,1]. With
            // 0.5 the frame fades from the emergency colour to black and back each second; with 2
            // it stays black for part of each cycle.
            lerpedColor = Color.Lerp(targetCubeColors.colorEmer, Color.black, Mathf.PingPong(Time.time, frameStrobeTime));

            TargetCube.iconOctagon.color = lerpedColor;
            TargetCube.iconOctagonOpaque.color = lerpedColor;
            // Reading .material gives this renderer its own material instance. The box fades to
            // fully transparent rather than to black.
            TargetCube.acBoundingBox.GetComponent<MeshRenderer>().material.color = Color.Lerp(targetCubeColors.colorEmer, Color.clear, Mathf.PingPong(Time.time, frameStrobeTime));

        }

        if (TargetCube.colorNeedsUpdating)
        {
            StartCoroutine(UpdateIconColor());
            StartCoroutine(UpdateIconFrameColor());
            StartCoroutine(UpdateIconOctogonBackgroundColor());

            // Each coroutine runs its body up to its first yield when it is started, so the
            // colours are already applied when the flag is cleared.
            TargetCube.colorNeedsUpdating = false;
        }

        StartCoroutine(WaitSome());

    }
    public IEnumerator WaitSome()
    {
        yield return new WaitForSeconds(gameController.globalWaitSome);

    }

    public IEnumerator UpdateIconColor()
    {
        // For an emergency, the coroutine ends here, so the flag switch below does not overwrite
        // the emergency colour on the icon sprite.
        if (TargetCube.emergency != "None")
        {
            TargetCube.iconOctagon.color = targetCubeColors.colorEmer;
            TargetCube.iconOctagonOpaque.color = targetCubeColors.colorEmer;
            TargetCube.iconSprite.color = targetCubeColors.colorEmer;
            yield break;
        }

        // If db_flags does not parse to a number, dbFlags is 0 and the aircraft is coloured as a
        // normal one.
        int.TryParse(TargetCube.db_flags, out int dbFlags);

        // db_flags "1" gives the mil-ops colour, and "3", or any value not listed, gives white.
        switch (dbFlags)
        {
            case 0:
                TargetCube.iconSprite.color = targetCubeColors.colorNormies;
                break;
            case 1:
                TargetCube.iconSprite.color = targetCubeColors.colorMilOps;
                break;
            case 2:
                TargetCube.iconSprite.color = targetCubeColors.colorInteresting;
                break;
            case 4:
                TargetCube.iconSprite.color = targetCubeColors.colorPIA;
                break;
            case 8:
                TargetCube.iconSprite.color = targetCubeColors.colorLADD;
                break;

            default:
                TargetCube.iconSprite.color = targetCubeColors.white;
                break;
        }

        yield return true;

    }


    public IEnumerator UpdateIconFrameColor()
    {
       int.TryParse(TargetCube.db_flags, out int dbFlags);

        // There is no default case, so an unmatched value such as 3 keeps the frame's previous
        // colour.
        switch (dbFlags)
        {
            case 0:
                TargetCube.iconOctagon.color = targetCubeColors.iconFrameNormies;
                break;
            case 1:
                TargetCube.iconOctagon.color = targetCubeColors.iconFrameMilOps;
                break;
            case 2:
                TargetCube.iconOctagon.color = targetCubeColors.iconFrameMasked;
                break;
            case 4:
                TargetCube.iconOctagon.color = targetCubeColors.iconFrameMasked;
                break;
            case 8:
                TargetCube.iconOctagon.color = targetCubeColors.iconFrameMasked;
                break;

        }

        yield return true;

    }

    public IEnumerator UpdateIconOctogonBackgroundColor()
    {

        int.TryParse(TargetCube.db_flags, out int dbFlags);

        // In light mode the background is cleared whatever the flags are; in dark mode it is
        // chosen by flag value.
        if (!dataController.playerSettings.isLightMode)
        {
            switch (dbFlags)
            {
                case 0:
                    TargetCube.iconOctagonOpaque.color = targetCubeColors.iconFrameBgNormies;
                    break;
                case 1:
                    TargetCube.iconOctagonOpaque.color = targetCubeColors.iconFrameBgMilOps;
                    break;
                case 2:
                    TargetCube.iconOctagonOpaque.color = targetCubeColors.iconFrameBgMasked;
                    break;
                case 4:
                    TargetCube.iconOctagonOpaque.color = targetCubeColors.iconFrameBgMasked;
                    break;
                case 8:
                    TargetCube.iconOctagonOpaque.color = targetCubeColors.iconFrameBgMasked;
                    break;

            }



        }
        else
        {
            TargetCube.iconOctagonOpaque.color = Color.clear;

        }

        yield return true;

    }
}
