/*
 * Keeps an aircraft's icon sprite matched to its type code, turns the sprite container toward the
 * UI camera, rotates the icon by the track heading and draws a vertical stem line up from the
 * cube. Start finds the controllers and the sprite sheet loader, sets the sprite once and draws
 * the stem. LateUpdate rebuilds the sprite and recolours the icon only while
 * trafficCube.iconNeedsUpdating is set; UpdateSprite clears that flag, so the rebuild happens once
 * per request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AcTypeSpriteSwap : MonoBehaviour
{
    public TrafficCube trafficCube;
    public SpriteRenderer spriteRenderer;

    public GameObject spriteContainer;
    public GameObject spriteIconObject;

    public LineRenderer lineRenderer;
    public int lineYoffset;

    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public AcIconSpriteSheetLoader AcIconSpriteSheetLoader;

    public Camera camera;

    public TrafficCubeColorizer trafficCubeColorizer;

    // Start is called before the first frame update
    void Start()
    {

        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();

        AcIconSpriteSheetLoader = FindObjectOfType<AcIconSpriteSheetLoader>();
        camera = gameController.UIMainCamera;

        UpdateSprite();
        StartCoroutine (DrawImageLine());


    }

    // Update is called once per frame
    void LateUpdate()
    {

        if (trafficCube.iconNeedsUpdating)
        {
            UpdateSprite();
            StartCoroutine(trafficCubeColorizer.UpdateIconColor());
        }

        StartCoroutine(DrawImageLine());
        spriteContainer.transform.LookAt(camera.transform);
        // The icon spins about its local z axis by the track in degrees, so track 90 gives a 90°
        // turn.
        spriteIconObject.transform.localEulerAngles = new Vector3(0, 0, trafficCube.track);
        StartCoroutine(WaitForABit());
    }

    public void UpdateSprite()
    {

        // UpdateSprite is public, so it looks the loader up on demand if Start has not filled it
        // yet.
        if (AcIconSpriteSheetLoader == null)
        {
            AcIconSpriteSheetLoader = FindObjectOfType<AcIconSpriteSheetLoader>();
        }

        // The type code maps to an icon number, and ChangeSprite turns it into the key "<sheet
        // name>_<number>", so number 12 becomes sheetName_12.
        int iconNumber = AcIconSpriteSheetLoader.GetIconNumberFromAcType(trafficCube.aircraftTypeCode);
        ChangeSprite(iconNumber.ToString());
        trafficCube.iconNeedsUpdating = false;
    }
    void ChangeSprite(string acTypeString){
            acTypeString = AcIconSpriteSheetLoader.adsbxSpriteSheetName + "_" + acTypeString;
            // A key not present in AcTypeIconSprites makes the dictionary indexer throw
            // KeyNotFoundException.
            Sprite tempSprite = AcIconSpriteSheetLoader.AcTypeIconSprites[acTypeString];
            spriteRenderer.sprite = tempSprite;
    }
        

    IEnumerator WaitForABit()
    {
        yield return new WaitForSeconds(gameController.globalWaitSome);
    }

    IEnumerator DrawImageLine()
    {
        Vector3 stemBottom = trafficCube.transform.position;
        Vector3 stemTop = stemBottom;
        // The stem height is lineYoffset times the traffic scale factor, so an offset of 10 at
        // scale 1.5 puts the top 15 units above the cube.
        stemTop.y = stemTop.y + (lineYoffset * dataController.playerSettings.trafficScaleFactor);
        lineRenderer.SetPosition(0, stemBottom);
        lineRenderer.SetPosition(1, stemTop);
        yield return true;

    }



} // END AC TYPE SPRITE SWAP.CS
