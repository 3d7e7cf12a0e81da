/*
 * Plays the splash logo animation and then starts loading the menu scene. After 2 seconds the logo
 * scales up and fades in over 1 second. At 5 seconds it fades out over 1 second, and when that
 * fade ends the menu load begins.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashLoader : MonoBehaviour {
    public SceneLoader sceneLoader;

    public Image dallefenLogoImg;
    private RectTransform dallefenLogoRT;

    /// <summary>
    /// The language is set up in Awake, before any Start runs.
    /// </summary>
    void Awake () {
        TextManager.InitLanguage ();
    }

    void Start () {
        dallefenLogoRT = dallefenLogoImg.GetComponent<RectTransform> ();
        StartDallefenLogoAnimation ();
    }

    private void StartDallefenLogoAnimation () {
        // Color is a struct, so both fades write alpha into this local copy and assign it back
        // each update.
        var logoColor = dallefenLogoImg.color;

        LeanTween.scale(dallefenLogoRT, Vector3.one, 1.5f).setDelay(2f);
        LeanTween.value(0f, 1f, 1f).setOnUpdate(alpha =>
        {
            logoColor.a = alpha;
            dallefenLogoImg.color = logoColor;
        }).setDelay(2f);
        
        LeanTween.value(1f, 0f, 1f).setOnUpdate(alpha =>
        {
            logoColor.a = alpha;
            dallefenLogoImg.color = logoColor;
        }).setOnComplete(() =>
        {
            LoadMainMenu();
        }).setDelay(5f);
    }

    private void LoadMainMenu () {
        // The scene name is stored in the static field before LoadScene is called.
        SceneController.sceneToLoad = "menu";
        sceneLoader.LoadScene ();
    }
}
