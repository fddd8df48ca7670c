/*
 * Favourite camera position button: pressing it passes its label text component to the game
 * controller's FlyToFavPosition.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class FavCamPosition: MonoBehaviour
{
    private GameController.GameController gameController;
    public TextMeshProUGUI buttonText;
    public Image image;
    public bool CamPosButtonState = false;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
    }

    public void Pressed()
    {
        gameController.FlyToFavPosition(buttonText);
    }
}
