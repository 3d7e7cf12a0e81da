/*
 * Runs one level from start to result, on a single scene object reachable through Instance. Awake
 * spawns the car at startPosition and initializes the camera, parallax, UI, music and text
 * controllers in turn. StartTimer accumulates elapsed time until the run ends by GameLost or
 * SectionFinished, each of which fixes distance and average speed, records analytics, stores
 * personal bests and hands off to the UI. The results live in static fields, so they outlive this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class LevelController : MonoBehaviour {

    [Space(15)]
    [Header("Managers / Controllers")]
    [Space(5)]
    public CameraFollow camerafollow;
    public LevelUIController levelUIController;
    public LevelMusicController levelMusicController;
    public Parallax parallax;
    public LevelTextController levelTextController;

    public CarController carController;

    [Space(15)]
    [Header("Start / Finish")]
    [Space(5)]
    public Transform startPosition;
    public Transform finishPosition;

    // Features
    public static float distance;
    public static float bestDistance;
    public static float averageSpeed;
    public static float bestAverageSpeed;
    public static int zombiesHit;
    public static int mostZombiesHit;
    public static int zombieCoins;
    public static bool isGameover;
    public static float obstacleWeightsCoef;
    public static int carIndex;

    private float time;

    #region Singleton

    public static LevelController Instance { get; private set; }

    /// <summary>
    /// Only the first instance becomes Instance, but Init runs for every instance that wakes.
    /// </summary>
    void Awake () {
        if (Instance == null) {
            Instance = this;
        }

        Init();
    }

    /// <summary>
    /// The car is fetched, set up and moved to the start before the other controllers initialize;
    /// isGameover is cleared last, which lets Timer and the end-of-run methods work again.
    /// </summary>
    private void Init()
    {
        GameObject car = CarLoader.Instance.GetCar();
        carController = car.GetComponent<CarController>();
        carController.SetCar();

        car.transform.position = startPosition.position;

        camerafollow.Init();
        parallax.Init();
        levelUIController.Init();
        levelMusicController.Init();
        levelTextController.Init();

        distance = 0f;
        averageSpeed = 0f;
        zombiesHit = 0;
        zombieCoins = 0;
        isGameover = false;
    }

    #endregion

    /// <summary>
    /// StopCar runs on every call, but the result path runs once per run: setting isGameover blocks
    /// repeats and ends the Timer loop, so time is frozen when averageSpeed is computed. Distance
    /// is the absolute horizontal offset from the start.
    /// </summary>
    public void GameLost()
    {
        carController.StopCar();
        if (!isGameover)
        {
            isGameover = true;
            distance = Mathf.Abs(carController.transform.position.x - startPosition.position.x);
            averageSpeed = distance / time;
            SetResultEvent(distance);
            SetBestResultData();
            carIndex = GameData.ActualCarIndex;
            levelUIController.GameLostRC();
        }

    }

    /// <summary>
    /// The difference is against the distance saved from the previous run, e.g. saved 120, now 150
    /// gives 30; with no saved key it stays 0. The new distance is always saved for the next
    /// comparison.
    /// </summary>
    private void SetResultEvent(float distance)
    {
        float prevDistance = 0f;
        float distanceDiff = 0f;
        if (PlayerPrefs.HasKey("prevDistance"))
        {
            prevDistance = PlayerPrefs.GetFloat("prevDistance");
            distanceDiff = distance - prevDistance;

            PlayerPrefs.SetFloat("prevDistance", distance);
        }
        PlayerPrefs.SetFloat("prevDistance", distance);

        string resultEvent = "result_event";
        Dictionary<string, object> eventFields = new Dictionary<string, object>();
        eventFields.Add("result_event_sectionNumber", GameData.ActualSectionId);
        eventFields.Add("result_event_levelNumber", GameData.ActualLevelId);
        eventFields.Add("result_event_distanceDiff", distanceDiff);
        AnalyticsEvent.Custom(resultEvent, eventFields);
    }

    /// <summary>
    /// A finish counts the full start-to-finish span as distance, then advances the saved progress
    /// unless the game is already marked finished.
    /// </summary>
    public void SectionFinished()
    {
        carController.StopCar();
        carIndex = GameData.ActualCarIndex;
        if (!isGameover)
        {   
            
            isGameover = true;
            distance = Mathf.Abs(finishPosition.position.x - startPosition.position.x);
            averageSpeed = distance / time;

            SetResultEvent(distance);
            SetBestResultData();

           

            // Progress is computed on copies so the analytics event and SetBestResultData use the
            // finished section's ids.
            int tempLevelId = GameData.ActualLevelId;
            int tempSectionId = GameData.ActualSectionId;

            if (!GameData.IsGameFinished)
            {
                // AnalyticsEvent 'sectionFinished'
                string sectionFinishedEvent = "sectionFinishedEvent_lvl" + tempLevelId + "_sec" + tempSectionId;
                Dictionary<string, object> eventFields = new Dictionary<string, object>();
                eventFields.Add("totalUpgrades", GameData.GetTotalUpgrades(GameData.ActualCarIndex));
                AnalyticsEvent.Custom(sectionFinishedEvent, eventFields);

                // Sections run 1 to 3 per level, e.g. level 2 section 3 becomes level 3 section 1
                // and sets car index 2.
                if (tempSectionId < 3)
                {
                    tempSectionId += 1;
                }
                else
                {
                    tempSectionId = 1;
                    tempLevelId += 1;
                    if (tempLevelId != 5)
                    {
                        GameData.SetActualCarIndex(tempLevelId - 1);
                    }
                }
            }

            if (!GameData.IsGameFinished)
            {
                GameController.isLevelUp = true;
            }

            // Reaching level 5 marks the game finished instead of saving level 5; once finished,
            // the unchanged ids are saved back, so progress stays put.
            if (tempLevelId == 5 && !GameData.IsGameFinished)
            {
                GameData.SetIfGameIsFinished(true);
            }
            else
            {
                GameData.SetActualSectionId(tempSectionId);
                GameData.SetActualLevelId(tempLevelId);
            }

            levelUIController.SectionFinishedRC();
            
        }
    }

    /// <summary>
    /// The stored records are read into the static best fields before any update, so after a new
    /// record those fields still hold the previous best.
    /// </summary>
    private void SetBestResultData()
    {
        int levelId = GameData.ActualLevelId;
        int sectionId = GameData.ActualSectionId;

        // Distance
        bestDistance = GameData.GetBestDistance(levelId, sectionId);
        if (distance > bestDistance)
        {
            GameData.SetBestDistance(distance, levelId, sectionId);
        }

        // SetBestAverageSpeed
        bestAverageSpeed = GameData.GetBestAvgSpeed(levelId, sectionId);
        if (averageSpeed > bestAverageSpeed)
        {
            GameData.SetBestAvgSpeed(averageSpeed, levelId, sectionId);
        }

        // SetBestZombieHit
        mostZombiesHit = (int)GameData.GetMostZombiesHit(levelId, sectionId);
        if (zombiesHit > mostZombiesHit)
        {
            GameData.SetMostZombiesHit(zombiesHit, levelId, sectionId);
        }
    }

    public void UpdateBulletCounter(int bullets)
    {
        levelUIController.UpdateBulletCounterText(bullets);
    }

    #region Timer for Avg Speed

    public void StartTimer()
    {
        StartCoroutine(Timer());
    }

    /// <summary>
    /// Adds frame time once per frame until isGameover is set; each StartTimer call starts another
    /// loop that adds to the same time.
    /// </summary>
    IEnumerator Timer()
    {
        while (!isGameover)
        {
            time += Time.deltaTime;
            yield return null;
        }
    }

    #endregion

    #region Info messages

    public void ShowNoFuelText()
    {
        levelUIController.ShowNoFuelText();
    }

    public void ShowNoTurboText()
    {
        levelUIController.ShowNoTurboText();
    }

    public void ShowTooSlowText()
    {
        levelUIController.ShowTooSlowText();
    }

    public void HideTooSlowText()
    {
        levelUIController.HideTooSlowText();
    }

    #endregion
}
