/*
 * Holds the crate sprites, the crate and wood-plank poolers, and per-level crate count arrays for
 * the scene, with the first awakened instance exposed through Instance.
 */
using UnityEngine;

public class LevelObjectPooler : MonoBehaviour {


    public Sprite[] crateSprites;

    [Space(15)]
    public ObjectPooler[] crateOPs;
    public ObjectPooler[] woodPlankOPs;

    [Space(15)]
    public int[] level1CrateNumbers;
    public int[] level2CrateNumbers;
    public int[] level3CrateNumbers;
    public int[] level4CrateNumbers;

    #region Singleton
    public static LevelObjectPooler Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    #endregion

}
