using UnityEngine;
using UnityEngine.UI;

public class AutoScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        CanvasScaler canvasScaler = gameObject.GetComponent<CanvasScaler>();
        canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        float referenceAspect = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;
        float screenAspect = Screen.width / (Screen.height * 1.0f);
        if (referenceAspect > screenAspect)
        {
            //width = height * aspect --调height
            canvasScaler.referenceResolution = new Vector2(Screen.height * referenceAspect, Screen.height);
            canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            //height = width / aspect --调width
            canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.width / referenceAspect);
            canvasScaler.matchWidthOrHeight = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
