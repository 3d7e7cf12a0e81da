/*
 * Plays a rewarded video through SDKController and pays coins when it has been watched.
 */
using UnityEngine;

public class UnityAds : MonoBehaviour
{
    // The scene sets the one it has: the menu's controller or the stage's result screen.
    public MenuController menuController;
    public LevelUIController levelUIController;

    public static bool IsAdReady()
    {
        return ASCSDKInterface.Instance.GetVideoFlag();
    }

    public void ShowRewardedAd()
    {
        SDKController.instance.ShowVideo(OnAdWatched, OnAdFailed);
    }

    void OnAdWatched()
    {
        // The stage branch is checked first, so it wins if both are set; with neither set, a
        // watched video pays nothing.
        if (levelUIController != null)
        {
            CoinManager.AddCoins(levelUIController.totalCoins);
            levelUIController.SetResultAfterAd();
        }
        else if (menuController != null)
        {
            int adReward = CoinManager.menuAdReward;

            if (PlayerPrefs.HasKey("menuAdReward"))
            {
                // Integer halving of the saved value: with 301 saved and a menuAdReward of 100,
                // the reward is 150.
                int reward = PlayerPrefs.GetInt("menuAdReward") / 2;

                if (reward > adReward)
                {
                    adReward = reward;
                }
            }

            CoinManager.AddCoins(adReward);
            menuController.CoinTextAfterAdAnimation();
        }
    }

    /// <summary>
    /// A failed video is reported only on a stage; in the menu nothing happens.
    /// </summary>
    void OnAdFailed()
    {
        if (levelUIController != null)
        {
            levelUIController.SetResultAfterAdFail();
        }
    }
}
