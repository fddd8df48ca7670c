using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the icon sprite for an aircraft type: the type gives an icon number through the icon
/// list that DataController loads from the icon CSV, and the number gives the sprite named
/// "sheet_number", the name Unity gives each slice of a sprite sheet.
/// </summary>
public class AcIconSpriteSheetLoader : MonoBehaviour
{
    public string adsbxSpriteSheetName;
    // The slices of the sprite sheet, set in the inspector.
    public Sprite[] spriteSheetSprites;
    public Dictionary<string, Sprite> AcTypeIconSprites;

    private DataController.DataController dataController;

    // Awake rather than Start, because traffic markers ask for their sprite as soon as they spawn.
    void Awake()
    {
        dataController = FindObjectOfType<DataController.DataController>();

        AcTypeIconSprites = new Dictionary<string, Sprite>();
        foreach (Sprite sprite in spriteSheetSprites)
        {
            AcTypeIconSprites[sprite.name] = sprite;
        }
    }

    /// <summary>
    /// The match is exact, e.g. "A320". A type not in the icon list, such as "[ NA ]", gets icon 0,
    /// the sheet's first slice, so callers always find a sprite.
    /// </summary>
    public int GetIconNumberFromAcType(string acType)
    {
        AcTypeIcons.TypeIcons typeIcon = dataController.acTypeIcons.Find(x => x.acType == acType);
        if (typeIcon == null)
        {
            return 0;
        }

        return typeIcon.IconNumber;
    }
}
