/*
 * Sort toggle: each press flips TypeButtonSortState, colours the image green when on and grey when
 * off, and asks TypeListManager to sort the type buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class TypeButtonSort : MonoBehaviour
{
    private GameController.GameController gameController;
    public TextMeshProUGUI buttonText;
    public TypeListManager typeListManager;
    public Image image;
    public bool TypeButtonSortState = false;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        typeListManager = FindObjectOfType<TypeListManager>();
    }

    public void Pressed()
    {
        if (TypeButtonSortState == true)
        {
            TypeButtonSortState = false;
            this.image.color = Color.gray;
        }
        else
        {
            TypeButtonSortState = true;
            this.image.color = Color.green;
        }

        // The state is passed after the flip, so the first press sends true.
        typeListManager.SortACTypeButtons(TypeButtonSortState);
    }
}
