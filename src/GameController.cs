/*
 * Sets up persistent game state at startup by keeping the first instance across scene loads and
 * loading saved game data and coins. On a first start it copies older PlayerPrefs values and a
 * binary upgrades file into GameData. It then resets coins and upgrades for tutorial players with
 * no coins and caps the frame rate. PlayGame loads the current level section.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Static, so only the first instance is marked DontDestroyOnLoad; the loading below still runs
    /// on every Awake.
    /// </summary>
    static bool created = false;

    public static bool isLevelUp = false;

    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
        GameData.LoadGameData();
        CoinManager.LoadCoins();
        
        // The isFirstStart key is written at once, so this migration of older PlayerPrefs keys
        // runs only while that key is absent.
        if (!PlayerPrefs.HasKey("isFirstStart"))
        {
            PlayerPrefsX.SetBool("isFirstStart", false);
            if (PlayerPrefs.HasKey("actualLevel"))
            {
                GameData.SetActualLevelId(PlayerPrefs.GetInt("actualLevel"));
            }
            if (PlayerPrefs.HasKey("actualSection"))
            {
                GameData.SetActualSectionId(PlayerPrefs.GetInt("actualSection"));
            }
            if (PlayerPrefs.HasKey("actualCarIndex"))
            {
                GameData.SetActualCarIndex(PlayerPrefs.GetInt("actualCarIndex"));
            }
            if (PlayerPrefs.HasKey("playerMoney"))
            {
                CoinManager.coins = PlayerPrefs.GetInt("playerMoney");
                CoinManager.SaveCoins();
            }
            if (PlayerPrefs.HasKey("turboTutorial"))
            {
                PlayerPrefsX.SetBool("showTurboTutorial", false);
            }
            if (PlayerPrefs.HasKey("gameFinished"))
            {
                GameData.SetIfGameIsFinished(PlayerPrefsX .GetBool("gameFinished"));
            }
            if (PlayerPrefs.HasKey("tutorialStep3"))
            {
                GameData.SetShowTutorial(false);
            }
            if (PlayerPrefs.HasKey("showIntro"))
            {
                GameData.SetIntro(PlayerPrefsX.GetBool("showIntro"));
            }

            // A finished game turns off the outro.
            if (GameData.IsGameFinished)
            {
                GameData.SetOutro(false);
            }


            // Upgrade levels from this file go to car indices 0 to 3 in the order shown.
            if (File.Exists(Application.persistentDataPath + "/unlockedUpdates.data"))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(Application.persistentDataPath + "/unlockedUpdates.data", FileMode.Open);
                UnlockedUpdateLevels unlockedUpdateLevels = bf.Deserialize(file) as UnlockedUpdateLevels;
                GameData.SetUpgradeLevels(0, unlockedUpdateLevels.miniCooper);
                GameData.SetUpgradeLevels(1, unlockedUpdateLevels.dodge);
                GameData.SetUpgradeLevels(2, unlockedUpdateLevels.porshce);
                GameData.SetUpgradeLevels(3, unlockedUpdateLevels.mercedes);
                file.Close();
            }
        }
        
        
        //Wenn keine Coins vorhanden: Coin Ressources zurücksetzen
        if (GameData.ShowTutorial && CoinManager.coins == 0)
        {
            CoinManager.coins = 50;
            GameData.ResetUpdateLevels();
        }

        Application.targetFrameRate = 30;
    }

    public static void PlayGame()
    {
        // Scene name is built from the level and section ids, so level 2 section 3 loads lvl_2_3.
        SceneController.LoadScene("lvl_" + GameData.ActualLevelId+ "_" + GameData.ActualSectionId, SceneController.LoadingScene.MenuToGame);
    }
}
