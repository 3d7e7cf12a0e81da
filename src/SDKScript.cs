/*
 * A persistent object initializes the SDK controller, hands it the tips panel, shows the splash ad
 * at start and checks the exit key each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SDKScript : MonoBehaviour
{
    public Transform tips;
    public AudioClip[] audioClips;
    public Slider sourceslider;
    static bool created = false;
    private void Awake()
    {

        // Only the first instance is kept across scene loads, though every instance still
        // initializes the SDK.
        if (created == false)
        {
            created = true;
            DontDestroyOnLoad(gameObject);
        }

        SDKController.instance.Init();

        if (tips != null)
        {
            SDKController.instance.tips = tips;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        SDKController.instance.ShowSplash();
    }

    // Update is called once per frame
    void Update()
    {
        SDKController.instance.ExitGame();
    }

    public void SoundChange()
    {

    }
}
