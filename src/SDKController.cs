/*
 * Wraps an ad SDK behind a lazily created singleton. It shows splash, interstitial and rewarded
 * video ads when the SDK reports them available, and it counts rewarded views per tag in
 * PlayerPrefs. ShowVideoByTimes builds on ShowVideo, and both report to the player through
 * ShowMessage, which shows nothing until tips is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SDKController
{
    private static SDKController _instance;//单例对象
    public static SDKController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SDKController();
            }
            return _instance;
        }
    }



    public Transform tips;

    public SDKController()
    {

    }

    public void Init()
    {
        //初始化sdk
        ASCSDKInterface.Instance.Init();
    }

    /// <summary>
    /// Reads the same playAudioTimes_ key that ShowVideoByTimes writes and formats it as count over
    /// max.
    /// </summary>
    public string GetText(string tag,int max)
    {
        string name = "playAudioTimes_" + tag;
        return string.Format("看视频:{0}/{1}",PlayerPrefs.GetInt(name,0),max);
    }

    public void ShowVideoByTimes(string tag,int max,System.Action successcall=null, System.Action defeatedcall = null, System.Action finalcall=null,bool isClearn =true)
    {
        string tagName = "playAudioTimes_" + tag;
        int nowTimes = PlayerPrefs.GetInt(tagName, 0);

        // A count already at or past max is reset before playing, which also clears the count of
        // max that is left when isClearn is false.
        if (nowTimes >=max)
        {
            PlayerPrefs.SetInt(tagName, 0);
        }

        ShowVideo(() => {
            // With max 3, the first two successes move the count from 0 to 1 and from 1 to 2. The
            // third success sees 2, fires successcall, then either resets the count to 0 or sets
            // it to 3.
            nowTimes = PlayerPrefs.GetInt(tagName, 0);
            if (nowTimes == max - 1 && successcall!=null)
            {
                successcall();
                if (isClearn)
                {
                    PlayerPrefs.SetInt(tagName, 0);
                    ShowMessage("次数达成，次数清0");
                }
                else
                {
                    PlayerPrefs.SetInt(tagName, nowTimes+1);
                    ShowMessage("次数达成，获得奖励");
                }
            }
            else
            {
                PlayerPrefs.SetInt(tagName, nowTimes+1);
                ShowMessage("播放成功，次数+1");
            }

        }, defeatedcall, finalcall);

    }

    /// <summary>
    /// 展示视频
    /// </summary>
    public void ShowVideo(System.Action successcall = null, System.Action defeatedcall = null,System.Action finalcall=null)
    {
        // The SDK holds a single video callback, so each call replaces the previous one and only
        // the latest callbacks receive the result.
        ASCSDKInterface.Instance.OnVideoCallBack = (CallBackStatus status) => {
            if (status == CallBackStatus.SUCCEED)
            {
                if (successcall != null)
                {
                    successcall();
                }
            }
            else
            {
                if (defeatedcall != null)
                {
                    defeatedcall();
                }
            }
        };
        if (ASCSDKInterface.Instance.GetVideoFlag())
        {
            ASCSDKInterface.Instance.ShowVideo();
        }
        else
        {
            ShowMessage();
        }

        // finalcall runs right after the show request, whether or not a video was available.
        if (finalcall != null)
        {
            finalcall();
        }
    }
    /// <summary>
    /// 展示插屏广告
    /// </summary>
    public void ShowInters()
    {
        if (ASCSDKInterface.Instance.GetIntersFlag())
        {
            ASCSDKInterface.Instance.ShowInters();
        }
    }
    /// <summary>
    /// 展示开屏广告
    /// </summary>
    public void ShowSplash()
    {
        if (ASCSDKInterface.Instance.GetSplashFlag())
        {
            ASCSDKInterface.Instance.ShowSplash();
        }
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    public void ExitGame(System.Action myExit=null)
    {
        // Acts only on the frame the Escape key is released, so it must be called every frame.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (ASCSDKInterface.Instance.IsSupportExit())
            {
                ASCSDKInterface.Instance.SDKExit();
            }
            else
            {
                if (myExit != null)
                {
                    myExit();
                }
            }
        }
    }

    private void ShowMessage(string message="")
    {
        if (tips == null)
        {
            return;
        }
        Text text = tips.GetComponentInChildren<Text>();
        if (text != null)
        {
            tips.gameObject.SetActive(true);
            // An empty message means the default text shown when no video is available.
            if (message == string.Empty)
            {
                message = "暂时没有视频，请稍后再试";
            }
            text.text = message;
        }
    }


}
