using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches between the flat map scene ("Traffic_FlatMap") and the globe ("Traffic_RoundMap").
/// </summary>
public class SceneChooser : MonoBehaviour
{
    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
