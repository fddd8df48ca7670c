/*
 * Sets a type button's icon once, at Start: the type's icon number is joined to the sprite sheet
 * name with an underscore and used as the sprite key.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeButtonSpriteSwap : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public AcIconSpriteSheetLoader AcIconSpriteSheetLoader;
    public TypeButton typeButton;
    public Image typeButtonImage;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        AcIconSpriteSheetLoader = FindObjectOfType<AcIconSpriteSheetLoader>();
        ChangeTypeButtonSprite(typeButton.buttonText.text);
    }

    private void ChangeTypeButtonSprite(string acTypeString)
    {
        // Looks the loader up again if Start found none.
        if (AcIconSpriteSheetLoader == null)
        {
            AcIconSpriteSheetLoader = FindObjectOfType<AcIconSpriteSheetLoader>();
        }

        // The key comes from the button's label; for example, icon number 7 gives the sheet name
        // followed by "_7".
        int iconNumber = AcIconSpriteSheetLoader.GetIconNumberFromAcType(typeButton.buttonText.text);
        acTypeString = AcIconSpriteSheetLoader.adsbxSpriteSheetName + "_" + iconNumber;
        Sprite newSprite = AcIconSpriteSheetLoader.AcTypeIconSprites[acTypeString];
        typeButtonImage.sprite = newSprite;
    }
}
