using TMPro;
using UnityEngine;

/// <summary>
/// One row of the emergency list, taken from the emergency button pool; pressing it flies the
/// camera to the aircraft.
/// </summary>
public class EmerAcButton : MonoBehaviour
{
    public TMP_Text buttonCallsignText;
    public TMP_Text buttonEmerTypeText;
    public string icao;

    private GameController.GameController gameController;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
    }

    public void Pressed()
    {
        gameController.FlyToACPosfromICAO(icao);
    }
}
