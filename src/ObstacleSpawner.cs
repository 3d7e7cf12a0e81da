/*
 * Places crates and wood planks from object pools when the car first reaches this trigger. In
 * Start it picks sprites for the placeholder renderers. On the car's first entry it swaps each
 * placeholder transform for a pooled crate or plank, then disables the placeholders and itself.
 * Crate types come either from the inspector's createIdxs or from the per-level lists on
 * LevelObjectPooler, depending on generateByLevel.
 */
using UnityEngine;

public class ObstacleSpawner : MonoBehaviour
{
    /// <summary>
    /// Placeholder renderers, whose sprites only preview crate types.
    /// </summary>
    public SpriteRenderer[] obstacleSRs;
    public Transform[] obstacles;
    /// <summary>
    /// Crate sprite indices used when generateByLevel is false.
    /// </summary>
    public int[] createIdxs;
    public bool generateByLevel = true;

    private bool isTriggered;

    private void Start()
    {
        if (!generateByLevel)
        {
            int correctIdx = 0;
            for (int i = 0; i < obstacleSRs.Length; i++)
            {
                // Random.Range with ints excludes the upper bound, so every entry of createIdxs
                // can be chosen and the index stays in range.
                int idx = Random.Range(0, createIdxs.Length);
                correctIdx = createIdxs[idx];
                obstacleSRs[i].sprite = LevelObjectPooler.Instance.crateSprites[correctIdx];
            }
        }
        else
        {
            int correctSpriteIdx = 0;
            for (int j = 0; j < obstacleSRs.Length; j++)
            {
                correctSpriteIdx = GetCrateSpriteIdx(GameData.ActualLevelId);
                obstacleSRs[j].sprite = LevelObjectPooler.Instance.crateSprites[correctSpriteIdx];
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // isTriggered makes the spawn happen only once, even if the car re-enters before the
        // spawner disables itself.
        if (collision.gameObject.layer == (int)ELayers.Car && !isTriggered)
        {
            isTriggered = true;
            GenerateCrates();
        }
    }

    private void GenerateCrates()
    {
        for (int i = 0; i < obstacles.Length; i++)
        {
            // Placeholders are sorted by name: any name containing "wood" becomes a plank, and all
            // others become crates.
            if (!obstacles[i].gameObject.name.Contains("wood"))
            {
                int idx = 0;
                int correctSpriteIdx = 0;
                if (!generateByLevel)
                {
                    idx = Random.Range(0, createIdxs.Length);
                    correctSpriteIdx = createIdxs[idx];
                }
                else
                {
                    correctSpriteIdx = GetCrateSpriteIdx(GameData.ActualLevelId);
                }
                Vector3 pos = obstacles[i].position;
                Quaternion rot = obstacles[i].rotation;
                // The sprite index also selects the crate pool, so there is one pool per crate
                // type.
                GameObject crate = LevelObjectPooler.Instance.crateOPs[correctSpriteIdx].GetObject();
                crate.transform.position = pos;
                crate.transform.rotation = rot;
                crate.SetActive(true);
            }
            else
            {
                // Yields 0, 1 or 2, which picks one of three plank pools.
                int woodIdx = Random.Range(0, 3);
                Vector3 pos = obstacles[i].position;
                Quaternion rot = obstacles[i].rotation;
                GameObject obstacle = LevelObjectPooler.Instance.woodPlankOPs[woodIdx].GetObject();
                obstacle.transform.position = pos;
                obstacle.transform.rotation = rot;
                obstacle.SetActive(true);
            }

            // Hides each placeholder once its pooled copy is in place.
            obstacles[i].gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns a random entry from the list for the given level. Any level other than 1 to 4 falls
    /// through and returns 0, the first crate type.
    /// </summary>
    private int GetCrateSpriteIdx(int levelId)
    {
        int rndIdx = 0;
        int correctSpriteIdx = 0;
        switch (levelId)
        {
            case 1:
                rndIdx = Random.Range(0, LevelObjectPooler.Instance.level1CrateNumbers.Length);
                correctSpriteIdx = LevelObjectPooler.Instance.level1CrateNumbers[rndIdx];
                break;
            case 2:
                rndIdx = Random.Range(0, LevelObjectPooler.Instance.level2CrateNumbers.Length);
                correctSpriteIdx = LevelObjectPooler.Instance.level2CrateNumbers[rndIdx];
                break;
            case 3:
                rndIdx = Random.Range(0, LevelObjectPooler.Instance.level3CrateNumbers.Length);
                correctSpriteIdx = LevelObjectPooler.Instance.level3CrateNumbers[rndIdx];
                break;
            case 4:
                rndIdx = Random.Range(0, LevelObjectPooler.Instance.level4CrateNumbers.Length);
                correctSpriteIdx = LevelObjectPooler.Instance.level4CrateNumbers[rndIdx];
                break;
        }
        return correctSpriteIdx;
    }
}
