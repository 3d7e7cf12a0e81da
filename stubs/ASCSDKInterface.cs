// Stands in for the ad SDK (ASCSDKInterface) that SDKController drives; ads are a service and are
// not rebuilt. A video is ready unless a test sets videoReady to false; a shown video reports
// success (the SDK's status 0, CallBackStatus.SUCCEED) through OnVideoCallBack.
public class ASCSDKInterface
{
    private static ASCSDKInterface instance;

    public static ASCSDKInterface Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ASCSDKInterface();
            }
            return instance;
        }
    }

    public static bool videoReady = true;

    // The callback takes the game's CallBackStatus, which this assembly cannot name: it is kept as
    // a Delegate and called with the status number.
    public System.Delegate OnVideoCallBack;

    public void Init()
    {
        UnityEngine.Debug.Log("Ad SDK: Init");
    }

    public bool GetVideoFlag()
    {
        return videoReady;
    }

    public void ShowVideo()
    {
        UnityEngine.Debug.Log("Ad SDK: ShowVideo");
        if (OnVideoCallBack != null)
        {
            System.Type statusType = OnVideoCallBack.Method.GetParameters()[0].ParameterType;
            OnVideoCallBack.DynamicInvoke(System.Enum.ToObject(statusType, 0));
        }
    }

    public bool GetIntersFlag()
    {
        return true;
    }

    public void ShowInters()
    {
        UnityEngine.Debug.Log("Ad SDK: ShowInters");
    }

    public bool GetSplashFlag()
    {
        return true;
    }

    public void ShowSplash()
    {
        UnityEngine.Debug.Log("Ad SDK: ShowSplash");
    }

    public bool IsSupportExit()
    {
        return true;
    }

    public void SDKExit()
    {
        UnityEngine.Application.Quit();
    }
}
