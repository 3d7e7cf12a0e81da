/*
 * Holds the game's persistent state in static fields and copies each change into PlayerPrefs under
 * a fixed key, so every setter writes through at once while getters only read memory. LoadGameData
 * is the single entry point that pulls saved values back; until it runs, getters return the field
 * initializers' defaults, and a key that was never saved leaves its default in place. Progress
 * data (current level and section, chosen car, unlocked cars, best results, upgrade levels) sits
 * beside fixed tuning tables that are never saved: per-car upgrade values and prices, section
 * distances and crate coefficients. The upgrade tables are indexed by CarUpgrades order and by
 * current upgrade level.
 */
using UnityEngine;

public class GameData {
    /// <summary>
    /// Auto-property that defaults to false; only SetIfGameIsFinished and LoadGameData change it.
    /// </summary>
    public static bool IsGameFinished { get; private set; }
    /// <summary>
    /// Backed by showIntro, which starts true until SetIntro or a saved value changes it.
    /// </summary>
    public static bool ShowIntro => showIntro;
    /// <summary>
    /// Unlike ShowIntro, this defaults to false because it is an auto-property with no initializer.
    /// </summary>
    public static bool ShowOutro { get; private set; }
    public static bool IsMusicEnabled => isMusicEnabled;
    public static bool IsSoundsEnabled => isSoundsEnabled;
    /// <summary>
    /// Starts at 1, the same 1-based numbering that the best-result index formula expects.
    /// </summary>
    public static int ActualSectionId => actualSectionId;
    public static int ActualLevelId => actualLevelId;
    public static int ActualCarIndex => actualCarIndex;
    public static bool ShowTutorial => showTutorial;

    public static void SetIfGameIsFinished(bool isFinished) {
        PlayerPrefsX.SetBool("isGameFinished", isFinished);
        IsGameFinished = isFinished;
    }
    public static void SetIntro(bool show) {
        PlayerPrefsX.SetBool("showIntro", show);
        showIntro = show;
    }
    public static void SetOutro(bool show) {
        PlayerPrefsX.SetBool("showOutro", show);
        ShowOutro = show;
    }
    /// <summary>
    /// Marks the car unlocked and rewrites the whole unlockedCars array; carIndex must fall inside
    /// the array, 0 to 3 with the default four entries.
    /// </summary>
    public static void UnlockedCar(int carIndex) {
        unlockedCars[carIndex] = true;
        SaveUnlockedCars();
    }
    public static bool IsCarUnlocked(int carIndex) {
        return unlockedCars[carIndex];
    }

    private static void SaveUnlockedCars() {
        PlayerPrefsX.SetBoolArray("unlockedCars", unlockedCars);
    }
    /// <summary>
    /// A saved array replaces the default wholesale, so its length then comes from the saved data
    /// and not from the four-entry initializer.
    /// </summary>
    private static void LoadUnlockedCars() {
        if (PlayerPrefs.HasKey("unlockedCars")) {
            unlockedCars = PlayerPrefsX.GetBoolArray("unlockedCars");
        }
    }
    public static void EnableMusic(bool isEnabled) {
        isMusicEnabled = isEnabled;
        PlayerPrefsX.SetBool("isMusicEnabled", isMusicEnabled);
    }
    public static void EnableSounds(bool isEnabled) {
        isSoundsEnabled = isEnabled;
        PlayerPrefsX.SetBool("isSoundsEnabled", isSoundsEnabled);
    }
    /// <summary>
    /// Each flag is read only when its key exists, so a first run keeps both music and sounds
    /// enabled.
    /// </summary>
    private static void LoadSettingsData() {
        if (PlayerPrefs.HasKey("isMusicEnabled")) {
            isMusicEnabled = PlayerPrefsX.GetBool("isMusicEnabled");
        }
        if (PlayerPrefs.HasKey("isSoundsEnabled")) {
            isSoundsEnabled = PlayerPrefsX.GetBool("isSoundsEnabled");
        }
    }
    public static void SetActualSectionId(int sectionId) {
        actualSectionId = sectionId;
        SaveSectionId();
    }
    private static void SaveSectionId() {
        PlayerPrefs.SetInt("actualSectionId", actualSectionId);
    }
    public static void SetActualLevelId(int levelId) {
        actualLevelId = levelId;
        SaveLevelId();
    }
    /// <summary>
    /// Saved under actualStageId and not under a level-named key; LoadActualLevelNumbers reads the
    /// same key, so both places must change together.
    /// </summary>
    private static void SaveLevelId() {
        PlayerPrefs.SetInt("actualStageId", actualLevelId);
    }
    private static void LoadActualLevelNumbers() {
        if (PlayerPrefs.HasKey("actualSectionId")) {
            actualSectionId = PlayerPrefs.GetInt("actualSectionId");
        }
        if (PlayerPrefs.HasKey("actualStageId")) {
            actualLevelId = PlayerPrefs.GetInt("actualStageId");
        }
    }
    /// <summary>
    /// Sums every section length of one stage. stageNumber is a 0-based row of sectionDistances (0
    /// to 3); for example, stage 0 gives 448 + 691 + 984 = 2123.
    /// </summary>
    public static float GetStageDistance(int stageNumber) {
        float distance = 0;
        for (int i = 0; i < sectionDistances[stageNumber].Length; i++) {
            distance += sectionDistances[stageNumber][i];
        }
        return distance;
    }
    /// <summary>
    /// Both indexes are 0-based here, unlike the 1-based IDs the best-result methods take;
    /// GetSectionDistance(1, 2) returns 1161.
    /// </summary>
    public static float GetSectionDistance(int stageNumber, int sectionNumber) {
        return sectionDistances[stageNumber][sectionNumber];
    }
    public static void SetActualCarIndex(int carIdx) {
        actualCarIndex = carIdx;
        PlayerPrefs.SetInt("actualCarIndex", actualCarIndex);
    }
    private static void LoadActualCarIndex() {
        if (PlayerPrefs.HasKey("actualCarIndex")) {
            actualCarIndex = PlayerPrefs.GetInt("actualCarIndex");
        }
    }
    public static void SetShowTutorial(bool show) {
        showTutorial = show;
        PlayerPrefsX.SetBool("showTutorial", show);
    }

    /// <summary>
    /// bestResults keeps three floats per level/section pair: distance, average speed, zombies hit.
    /// The pair's slot is 3 * ((levelID - 1) * 3 + sectionID - 1), with 1-based IDs and three
    /// sections per level; level 2 section 3 gives 3 * (3 + 2) = 15, so its distance is at 15,
    /// speed at 16 and zombie count at 17.
    /// </summary>
    public static float GetBestDistance(int levelID, int sectionID) {
        int idx = 3 * ((levelID - 1) * 3 + sectionID - 1);
        return bestResults[idx];
    }
    /// <summary>
    /// Same slot as GetBestDistance, offset by one for average speed.
    /// </summary>
    public static float GetBestAvgSpeed(int levelID, int sectionID) {
        int idx = 3 * ((levelID - 1) * 3 + sectionID - 1);
        idx += 1;
        return bestResults[idx];
    }
    /// <summary>
    /// Offset by two within the slot; stored as a float like the other results.
    /// </summary>
    public static float GetMostZombiesHit(int levelID, int sectionID) {
        int idx = 3 * ((levelID - 1) * 3 + sectionID - 1);
        idx += 2;
        return bestResults[idx];
    }

    /// <summary>
    /// Overwrites without comparing, so any check against the previous best must happen before the
    /// call. Every setter here saves the whole results array.
    /// </summary>
    public static void SetBestDistance(float distance, int levelID, int sectionID) {
        int idx = 3 * ((levelID - 1) * 3 + sectionID - 1);
        bestResults[idx] = distance;
        SaveBestResult();
    }
    public static void SetBestAvgSpeed(float avgSpeed, int levelID, int sectionID) {
        int idx = 3 * ((levelID - 1) * 3 + sectionID - 1);
        idx += 1;
        bestResults[idx] = avgSpeed;
        SaveBestResult();
    }
    public static void SetMostZombiesHit(float zombiesHit, int levelID, int sectionID) {
        int idx = 3 * ((levelID - 1) * 3 + sectionID - 1);
        idx += 2;
        bestResults[idx] = zombiesHit;
        SaveBestResult();
    }

    /// <summary>
    /// A saved array replaces the 36-entry default, so its length is whatever was saved.
    /// </summary>
    private static void LoadBestResults() {
        if (PlayerPrefs.HasKey("bestResults")) {
            bestResults = PlayerPrefsX.GetFloatArray("bestResults");
        }
    }
    private static void SaveBestResult() {
        PlayerPrefsX.SetFloatArray("bestResults", bestResults);
    }

    /// <summary>
    /// Call once before reading any property. Each key is read only if present, otherwise the
    /// initializer value stays. The order of the loads does not matter, since each one touches only
    /// its own fields.
    /// </summary>
    public static void LoadGameData() {
        if (PlayerPrefs.HasKey("showOutro")) {
            ShowOutro = PlayerPrefsX.GetBool("showOutro");
        }
        if (PlayerPrefs.HasKey("showIntro")) {
            showIntro = PlayerPrefsX.GetBool("showIntro");
        }
        if (PlayerPrefs.HasKey("isGameFinished")) {
            IsGameFinished = PlayerPrefsX.GetBool("isGameFinished");
        }
        if (PlayerPrefs.HasKey("showTutorial")) {
            showTutorial = PlayerPrefsX.GetBool("showTutorial");
        }
        LoadActualLevelNumbers();
        LoadUpdateLevels();
        LoadActualCarIndex();
        LoadUnlockedCars();
        LoadSettingsData();
        LoadBestResults();
    }

    /// <summary>
    /// Sum of one car's upgrade levels; with every upgrade at its maxUpdateLevels cap it is 8 + 3 +
    /// 3 + 10 + 8 + 3 + 6 + 6 = 47.
    /// </summary>
    public static int GetTotalUpgrades(int carIdx) {
        int totalUpgrades = 0;
        for (int i = 0; i < updateLevels[carIdx].Length; i++) {
            totalUpgrades += updateLevels[carIdx][i];
        }
        return totalUpgrades;
    }
    /// <summary>
    /// Member order is the index used by the updateLevels columns, maxUpdateLevels, updateData and
    /// updatePrices.
    /// </summary>
    public enum CarUpgrades {
        Turbo,
        Wheel,
        Armor,
        Gun,
        Fuel,
        Weight,
        Engine,
        Transmission
    }

    /// <summary>
    /// Stores the caller's array itself rather than a copy, so later edits to that array also
    /// change the in-memory levels. Only this car's row is then saved.
    /// </summary>
    public static void SetUpgradeLevels(int carIdx, int[] updates) {
        updateLevels[carIdx] = updates;
        SaveUpdate(carIdx);
    }
    /// <summary>
    /// updateIdx is a CarUpgrades value cast to int.
    /// </summary>
    public static int GetMaxUpdateLevel(int updateIdx) {
        return maxUpdateLevels[updateIdx];
    }
    /// <summary>
    /// Adds one level without comparing against maxUpdateLevels; that comparison is what
    /// CanUpgradeCar provides.
    /// </summary>
    public static void IncreaseCarUpdateLevel(int carIdx, int updateIdx) {
        updateLevels[carIdx][updateIdx]++;
        SaveUpdate(carIdx);
    }

    /// <summary>
    /// True until the level equals the cap; for Armor, with a cap of 3, levels 0, 1 and 2 can still
    /// be upgraded.
    /// </summary>
    public static bool CanUpgradeCar(int carIdx, int updateIdx) {
        // Max level
        if (updateLevels[carIdx][updateIdx] == maxUpdateLevels[updateIdx]) {
            return false;
        }
        return true;
    }
    public static int GetCarUpgradeLevel(int carIdx, int updateIdx) {
        return updateLevels[carIdx][updateIdx];
    }

    /// <summary>
    /// Each car has its own key, car0 to car3 for the four default cars, so saving one car leaves
    /// the other cars' saved rows untouched.
    /// </summary>
    private static void SaveUpdate(int carIdx) {
        PlayerPrefsX.SetIntArray("car" + carIdx, updateLevels[carIdx]);
    }
    /// <summary>
    /// Loops over the in-memory car count, so saved rows beyond it are ignored and rows never saved
    /// keep their zero defaults.
    /// </summary>
    private static void LoadUpdateLevels() {
        for (int i = 0; i < updateLevels.Length; i++) {
            if (PlayerPrefs.HasKey("car" + i)) {
                updateLevels[i] = PlayerPrefsX.GetIntArray("car" + i);
            }
        }
    }
    /// <summary>
    /// Replaces every car's levels with eight zeros and saves each row; unlocked cars, best results
    /// and other progress are left as they are.
    /// </summary>
    public static void ResetUpdateLevels() {
        for (int i = 0; i < updateLevels.Length; i++) {
            updateLevels[i] = new int[8];
            SaveUpdate(i);
        }
    }

    public static float GetMaxWeight(int carIdx) {
        // Reads the Weight row at level 0, the base value, whatever the car's current Weight level
        // is; for the Coupe that is 6.67.
        return carUpdateData[carIdx].updateData[(int)CarUpgrades.Weight][0, 0];
    }

    /// <summary>
    /// Price rows hold one entry per level below the cap (Turbo has 8 prices for levels 0 to 7), so
    /// the current level picks the cost of the next step; the Coupe's first Turbo upgrade costs
    /// 112. At the cap there is no entry, so check CanUpgradeCar first.
    /// </summary>
    public static int GetUpgradePrice(int carIdx, int updateIdx) {
        int upgradeLevel = GetCarUpgradeLevel(carIdx, updateIdx);
        return carUpdateData[carIdx].updatePrices[updateIdx][upgradeLevel];
    }

    private static bool showIntro = true;
    /// <summary>
    /// Index 0 starts unlocked, so a fresh save has one car available.
    /// </summary>
    private static bool[] unlockedCars = {
        true,  // Coupe
        false, // Sedan
        false, // SUV
        false // Truck
    };
    private static bool isMusicEnabled = true;
    private static bool isSoundsEnabled = true;

    private static int actualSectionId = 1;
    private static int actualLevelId = 1;
    /// <summary>
    /// Rows are stages and columns are the three sections of each; the distance methods index both
    /// 0-based.
    /// </summary>
    private static float[][] sectionDistances = {
        new float[] {448, 691, 984},  
        new float[] {456, 793, 1161},
        new float[] {515, 940, 1262},
        new float[] {585, 942, 1250}
    };

    private static int actualCarIndex = 0;

    private static bool showTutorial = true;

    /// <summary>
    /// Twelve level/section pairs times three results each; all zero until something is set or
    /// loaded.
    /// </summary>
    private static float[] bestResults = new float[36];

    /// <summary>
    /// One row per car and one column per CarUpgrades member; each value is the current level, from
    /// 0 up to that upgrade's maxUpdateLevels entry.
    /// </summary>
    private static int[][] updateLevels = {
        //TURBO, WHEEL, ARMOR, GUN, FUEL, WEIGHT, ENGINE, TRANSMISSION
        new int[] {0,  0, 0, 0, 0, 0, 0, 0},
        new int[] {0,  0, 0, 0, 0, 0, 0, 0},
        new int[] {0,  0, 0, 0, 0, 0, 0, 0},
        new int[] {0,  0, 0, 0, 0, 0, 0, 0}
    };

    /// <summary>
    /// Cap per upgrade in CarUpgrades order. Each car's updateData rows have cap + 1 columns
    /// (levels 0 to cap), and each price row has cap entries.
    /// </summary>
    private static int[] maxUpdateLevels = {
        8, 3, 3, 10, 8, 3, 6, 6
    };

    /// <summary>
    /// One entry per car, in the same order as unlockedCars and updateLevels. updateData[upgrade]
    /// is a 2D array read as [value row, level], with one row except Turbo (three) and Engine
    /// (two); updatePrices[upgrade][level] is the cost of going from that level to the next.
    /// </summary>
    private static CarUpdateData[] carUpdateData = new CarUpdateData[] {
        // Coupe
        new CarUpdateData() {
            updateData = new float[][,] { // [x:CarUpdate][y:Value][z:Level]
                //TURBO [x:0][y:Value][z:Level]
                new float[,] {
                    {0,    2000, 2050, 2100, 2150, 2200, 2250, 2300, 2350},
                    {0,    26,   28,   30,   32,   34,   36,   38,   40},
                    {0,    1.8f, 2.0f, 2.2f, 2.4f, 2.6f, 2.8f, 3.0f, 3.2f}
                },
                //WHEEL [x:1][y:Value][z:Level]
                new float[,] {
                    {-150,-100,-50,0}
                },
                //ARMOR [x:2][y:Value][z:Level]
                new float[,] {
                    {0.4f,  0.3f,   0.2f,   0.1f}
                },
                //GUN [x:3][y:Value][z:Level]
                new float[,] {
                    {0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24}
                },
                //FUEL [x:4][y:Value][z:Level]
                new float[,] {
                    {7, 8, 9.1f, 10.3f, 11.6f, 13, 14.6f, 16.4f, 18.4f}
                },
                //WEIGHT [x:5][y:Value][z:Level]
                new float[,] {
                    {6.67f, 5, 4 ,3.33f}
                },
                //ENGINE [x:6][y:Value][z:Level]
                //first: acceleration
                //second: fuel burn rate
                new float[,] {
                    {350,  375,  400,  425,  450,  475, 500},
                    {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f}
                },
                //TRANSMISSION [x:7][y:Value][z:Level]
                new float[,] {
                    {17, 18.5f, 20, 21.5f, 23, 24.5f, 26}   
                }
            },
            updatePrices = new int[][] { // [x:Updates] [y:Levels]
                //TURBO [x:0] [y:Level]
                new int[] {112, 75, 93, 121, 149, 177, 205, 233},
                //WHEEL [x:1] [y:Level]
                new int[] {137, 221, 305},
                //ARMOR [x:2] [y:Level]
                new int[] {142, 233, 324},
                //GUN [x:3] [y:Level]
                new int[] {163, 95, 110, 125, 140, 155, 170, 195, 210, 225},
                //FUEL [x:4] [y:Level]
                new int[] {50, 103, 141, 179, 217, 255, 293, 331},
                //WEIGHT [x:5] [y:Level]
                new int[] {140, 226, 312},
                //ENGINE [x:6] [y:Level]
                new int[] {81, 144, 207, 270, 333, 396},
                //TRANSMISSION [x:7] [y:Level]
                new int[] {92, 143, 194, 245, 296, 347}
            }
        },
        // Sedan
        new CarUpdateData() {
            updateData = new float[][,] { // [x:CarUpdate][y:Value][z:Level]
                //TURBO [x:0][y:Value][z:Level]
                new float[,] {
                    {0, 2200, 2250, 2300, 2350, 2400, 2450, 2500, 2550 },
                    {0, 30,   32,   34,   36,   38,   40,   42,   44   },
                    {0, 2.0f, 2.2f, 2.4f, 2.6f, 2.8f, 3.0f, 3.2f, 3.4f }
                },
                //WHEEL [x:1][y:Value][z:Level]
                new float[,] {
                    {-300, -200, -100, 0}
                },
                //ARMOR [x:2][y:Value][z:Level]
                new float[,] {
                    {0.25f, 0.2f, 0.15f, 0.1f}
                },
                //GUN [x:3][y:Value][z:Level]
                new float[,] {
                    {0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24}
                },
                //FUEL [x:4][y:Value][z:Level]
                new float[,] {
                    {9, 10, 11, 12, 13, 14, 15, 16, 17}
                },
                //WEIGHT [x:5][y:Value][z:Level]
                new float[,] {
                    {3.33f, 2.86f, 2.5f, 2.22f}
                },
                //ENGINE [x:6][y:Value][z:Level]
                //first: acceleration
                //second: fuel burn rate
                new float[,] {
                    {500,  525, 550,  575,  600,  625,  650},
                    {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f}
                },
                //TRANSMISSION [x:7][y:Value][z:Level]
                new float[,] {
                    {24, 25, 26, 27, 28, 29, 30}
                }
            },
            updatePrices = new int[][] { // [x:Updates] [y:Levels]
                //TURBO [x:0] [y:Level]
                new int[] {224, 130, 186, 242, 298, 354, 410, 466},
                //WHEEL [x:1] [y:Level]
                new int[] {274, 442, 610},
                //ARMOR [x:2] [y:Level]
                new int[] {284, 466, 648},
                //GUN [x:3] [y:Level]
                new int[] {326, 190, 220, 250, 280, 310, 340, 390, 420, 450},
                //FUEL [x:4] [y:Level]
                new int[] {100, 206, 282, 358, 434, 510, 586, 662},
                //WEIGHT [x:5] [y:Level]
                new int[] {280, 452, 624},
                //ENGINE [x:6] [y:Level]
                new int[] {162, 288, 414, 540, 666, 792},
                //TRANSMISSION [x:7] [y:Level]
                new int[] {184, 286, 388, 490, 592, 694}
            }
        },
        // Suv
        new CarUpdateData() { 
            updateData = new float[][,] { // [x:CarUpdate][y:Value][z:Level]
                //TURBO [x:0][y:Value][z:Level]
                new float[,] {
                    {0, 2400, 2450, 2500, 2550, 2600, 2650, 2700, 2750},
                    {0, 32,   34,   36,   38,   40,   42,   44,   46},
                    {0, 2.0f, 2.2f, 2.4f, 2.6f, 2.8f, 3.0f, 3.2f, 3.4f}
                },
                //WHEEL [x:1][y:Value][z:Level]
                new float[,] {
                    {-500, -350, -200, -50}
                },
                //ARMOR [x:2][y:Value][z:Level]
                new float[,] {
                    {0.25f, 0.2f, 0.15f, 0.1f}
                },
                //GUN [x:3][y:Value][z:Level]
                new float[,] {
                    {0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24}
                },
                //FUEL [x:4][y:Value][z:Level]
                new float[,] {
                    {7, 8, 9, 10, 11, 12, 13, 14, 15}
                },
                //WEIGHT [x:5][y:Value][z:Level]
                new float[,] {
                    {2.0f, 1.82f, 1.67f, 1.54f}
                },
                //ENGINE [x:6][y:Value][z:Level]
                //first: acceleration
                //second: fuel burn rate
                new float[,] {
                    {700,  725, 750, 775, 800, 825, 850},
                    {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f}
                },
                //TRANSMISSION [x:7][y:Value][z:Level]
                new float[,] {
                    {27, 28, 29, 30, 31, 32, 33}
                }
            },
            updatePrices = new int[][] { // [x:Updates] [y:Levels]
                //TURBO [x:0] [y:Level]
                new int[] {336, 195, 279, 363, 447, 531, 615, 699},
                //WHEEL [x:1] [y:Level]
                new int[] {411, 663, 915},
                //ARMOR [x:2] [y:Level]
                new int[] {426, 699, 972},
                //GUN [x:3] [y:Level]
                new int[] {489, 285, 330, 375, 420, 465, 510, 585, 630, 675},
                //FUEL [x:4] [y:Level]
                new int[] {150, 309, 423, 537, 651, 765, 879, 993},
                //WEIGHT [x:5] [y:Level]
                new int[] {420, 678, 936},
                //ENGINE [x:6] [y:Level]
                new int[] {243, 432, 621, 810, 999, 1188},
                //TRANSMISSION [x:7] [y:Level]
                new int[] {276, 429, 582, 735, 888, 1041}
            }
        },
        // Truck
        new CarUpdateData() { 
            updateData = new float[][,] { // [x:CarUpdate][y:Value][z:Level]
                //TURBO [x:0][y:Value][z:Level]
                new float[,] {
                    {0, 2600, 2650, 2700, 2750, 2800, 2850, 2900, 2950},
                    {0, 32,   34,   36,   38,   40,   42,   44,   46},
                    {0, 2.0f, 2.2f, 2.4f, 2.6f, 2.8f, 3.0f, 3.2f, 3.4f}
                },
                //WHEEL [x:1][y:Value][z:Level]
                new float[,] {
                    {-500, -350, -200, -50}
                },
                //ARMOR [x:2][y:Value][z:Level]
                new float[,] {
                    {0.25f, 0.2f, 0.15f, 0.1f}
                },
                //GUN [x:3][y:Value][z:Level]
                new float[,] {
                    {0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24}
                },
                //FUEL [x:4][y:Value][z:Level]
                new float[,] {
                    {7, 8, 9, 10, 11, 12, 13, 14, 15}
                },
                //WEIGHT [x:5][y:Value][z:Level]
                new float[,] {
                    {1.42f, 1.33f, 1.25f, 1.18f}
                },
                //ENGINE [x:6][y:Value][z:Level]
                //first: acceleration
                //second: fuel burn rate
                new float[,] {
                    {700,  725, 750, 775, 800, 825, 850},
                    {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f}
                },
                //TRANSMISSION [x:7][y:Value][z:Level]
                new float[,] {
                    {26, 27, 28, 29, 30, 31, 32}
                }
            },
            updatePrices = new int[][] { // [x:Updates] [y:Levels]
                //TURBO [x:0] [y:Level]
                new int[] {448, 260, 372, 484, 596, 708, 820, 932},
                //WHEEL [x:1] [y:Level]
                new int[] {548, 884, 1220},
                //ARMOR [x:2] [y:Level]
                new int[] {568, 932, 1296},
                //GUN [x:3] [y:Level]
                new int[] {652, 380, 440, 500, 560, 620, 680, 780, 840, 900},
                //FUEL [x:4] [y:Level]
                new int[] {200, 412, 564, 716, 868, 1020, 1172, 1324},
                //WEIGHT [x:5] [y:Level]
                new int[] {560, 904, 1248},
                //ENGINE [x:6] [y:Level]
                new int[] {324, 576, 828, 1080, 1332, 1584},
                //TRANSMISSION [x:7] [y:Level]
                new int[] {368, 572, 776, 980, 1184, 1388}
            }
        }
    };

    /// <summary>
    /// Twelve coefficients in groups of three equal values; GetCrateWeightCoef(4) returns 2.
    /// </summary>
    private static float[] crateWeightCoef = new float[] {
        1,1,1,
        2,2,2,
        3,3,3,
        4,4,4
    };

    /// <summary>
    /// carIdx must be a valid row of the table, 0 to 3 with the four cars defined here.
    /// </summary>
    public static CarUpdateData GetCarUpdate(int carIdx) {
        return carUpdateData[carIdx];
    }
    public static float GetCrateWeightCoef(int crateIdx) {
        return crateWeightCoef[crateIdx];
    }
}
