using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    // The loading scenes set this; the splash leaves it off and calls LoadScene after its logo.
    public bool loadOnStart;

    void Start()
    {
        if (loadOnStart)
        {
            LoadScene();
        }
    }

    public void LoadScene()
    {
        SceneManager.LoadSceneAsync(SceneController.sceneToLoad);
    }
}
