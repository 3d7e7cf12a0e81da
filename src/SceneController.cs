/*
 * Records the target scene name in a static field, then loads one of two intermediate loading
 * scenes chosen by direction. Going from game to menu also calls ShowInters on the SDK controller
 * before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController
{
    public enum LoadingScene { MenuToGame, GameToMenu };
    private static string gameToMenuLoadingScene = "gameToMenuLoadingScene";
    private static string menuToGameLoadingScene = "menuToGameLoadingScene";
    public static string sceneToLoad = string.Empty;

    public static void LoadScene(string sceneToLoad, LoadingScene loadingScene)
    {
        // Raises the priority of background loading before the switch.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        SceneController.sceneToLoad = sceneToLoad;
        // Any enum value other than these two would leave the target name set without loading any
        // scene.
        if (loadingScene.Equals(LoadingScene.MenuToGame))
            SceneManager.LoadScene(menuToGameLoadingScene);
        else if (loadingScene.Equals(LoadingScene.GameToMenu))
        {
            SDKController.instance.ShowInters();
            SceneManager.LoadScene(gameToMenuLoadingScene);
        }
            
    }
}
