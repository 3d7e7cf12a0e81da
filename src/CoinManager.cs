/*
 * Static coin wallet kept in PlayerPrefs under "coins": Buy and AddCoins change the balance and
 * save it at once, and LoadCoins restores it along with coinDoubler. Buy subtracts without
 * checking; IsEnoughtCoinsToBuy is the separate test, which passes when the price equals the
 * balance.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    /// <summary>
    /// Balance until LoadCoins finds a saved value.
    /// </summary>
    public static int coins = 50;

    public static float distanceCoinUnit = 0.3f;

    public static float averageSpeedCoinUnit = 1.0f;

    public static int menuAdReward = 150;

    public static int coinDoubler = 1;
    public static int smallZombieCoins = 1;
    public static int runningZombieCoins = 5;
    public static int bigZombieCoins = 3;
    public static int hangingZombieCoins = 1;
    public static int bossZombieCoins = 10;
    /// <summary>
    /// Per-car multipliers, listed by car index 0 to 3.
    /// </summary>
    public static float[] carCoinsCoef = { 1f, 1.7f, 2.1f, 2.5f };

    public static bool IsEnoughtCoinsToBuy(int price)
    {
        if (price <= coins) 
            return true;
	
        return false;
    }
    public static void Buy(int price)
    {
        coins = coins - price;
        SaveCoins();
    }
    public static void AddCoins(int coins)
    {
        CoinManager.coins = CoinManager.coins + coins;
        SaveCoins();
    }

    public static void LoadCoins()
    {
        if (PlayerPrefs.HasKey("coins"))
        {
            coins = PlayerPrefs.GetInt("coins");
        }
        // coinDoubler keeps its current value when no saved key exists; SaveCoins writes only the
        // balance.
        coinDoubler = PlayerPrefs.GetInt("coinDoubler", coinDoubler);
    }

    public static void SaveCoins()
    {
        PlayerPrefs.SetInt("coins", coins);
    }
}
