using UnityEngine;
using UnityEngine.UI;

public class AutoScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        CanvasScaler canvasScaler = gameObject.GetComponent<CanvasScaler>();
        canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        float tempScreen = canvasScaler.referenceResolution.x / (canvasScaler.referenceResolution.y * 1.0f);
        float diffScreen = Screen.width / (Screen.height * 1.0f);
        if (tempScreen > diffScreen)
        {
            //width = height * aspect --调height
            canvasScaler.referenceResolution = new Vector2(Screen.height * tempScreen, Screen.height);
            canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            //height = width / aspect --调width
            canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.width / tempScreen);
            canvasScaler.matchWidthOrHeight = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
