/*
 * A crate that breaks into pre-placed parts and then rebuilds itself for reuse. A hit from the
 * drill simply deactivates it. A blow-area hit, or any collision faster than its randomized brake
 * threshold, calls Destroy, which hides and freezes the crate and launches its parts with the
 * crate's velocity. Each part reports back through AddDestroyedPart. When the count matches the
 * number of parts, ResetCrate restores the saved part transforms and deactivates the crate so its
 * pool can hand it out again.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public float brakeForce = 5f;
    public int id;

    public SpriteRenderer spriteRenderer;
    public Rigidbody2D rb2D;
    public BoxCollider2D boxColl2D;
    public ObstaclePart[] obstacleParts;

    /// <summary>
    /// Snapshots taken in Start, so ResetCrate can put the parts back where they were authored.
    /// </summary>
    private Vector3[] cratePartsPosition;
    private Quaternion[] cratePartsRotation;
    private int cratePartsCount;
    private int destroyedCratePartsCount;

    private bool isDestroyed;

    private void Start()
    {
        cratePartsCount = obstacleParts.Length;
        destroyedCratePartsCount = 0;

        cratePartsPosition = new Vector3[cratePartsCount];
        cratePartsRotation = new Quaternion[cratePartsCount];

        //Store crate parts transform values
        for (int i = 0; i < obstacleParts.Length; i++)
        {
            cratePartsPosition[i] = obstacleParts[i].transform.localPosition;
            cratePartsRotation[i] = obstacleParts[i].transform.rotation;
        }

        // Replaces the inspector value, so each crate breaks at a relative impact speed somewhere
        // between 3 and 7.
        brakeForce = Random.Range(3f, 7f);
        // Mass is the level-wide weight factor times the factor for this crate's id.
        rb2D.mass = LevelController.obstacleWeightsCoef * GameData.GetCrateWeightCoef(id);
    }

    //Crate destroying
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The drill removes an intact crate without breaking it. Once the crate is destroyed, this
        // branch is skipped and the checks below apply instead.
        if (!isDestroyed && collision.gameObject.layer == (int) ELayers.Drill)
        {
            gameObject.SetActive(false);
            gameObject.transform.rotation = Quaternion.identity;
        }
        else if (collision.gameObject.layer == (int) ELayers.CarBlowArea)
            Destroy();
        else if (collision.relativeVelocity.magnitude > brakeForce)
            Destroy();
    }

    public void Destroy()
    {
        isDestroyed = true;

        //Sound
        LevelController.Instance.levelMusicController.PlayCreateBreakSound();

        //Get the crate's velocity to give the crateparts their velocity
        Vector2 relativeVelocity = rb2D.velocity;

        //Disable crate
        spriteRenderer.enabled = false;
        // A static body with its collider off takes no further hits while its parts are flying.
        rb2D.bodyType = RigidbodyType2D.Static;
        boxColl2D.enabled = false;

        //Reenable crateParts
        for (int i = 0; i < cratePartsCount; i++)
        {
            obstacleParts[i].gameObject.SetActive(true);
            obstacleParts[i].AddForce(relativeVelocity);
        }
    }

    //Called by crate parts when they are disabled
    public void AddDestroyedPart()
    {
        destroyedCratePartsCount++;
        // The crate resets only on an exact match. If one part reported twice, the count would
        // pass cratePartsCount and the crate would never reset.
        if (destroyedCratePartsCount == cratePartsCount)
            ResetCrate();
    }

    //Resets crate and crate parts to original values
    public void ResetCrate()
    {
        destroyedCratePartsCount = 0;
        isDestroyed = false;

        //Reset crate back to its original values (both Vector3 and Quaternion transform values)
        gameObject.transform.rotation = Quaternion.identity;
        // Rotations are world values and positions are local values, matching how they were saved
        // in Start.
        for (int i = 0; i < cratePartsCount; i++)
        {
            obstacleParts[i].transform.rotation = cratePartsRotation[i];
            obstacleParts[i].transform.localPosition = cratePartsPosition[i];
        }

        //Enable crate
        boxColl2D.enabled = true;
        spriteRenderer.enabled = true;
        rb2D.bodyType = RigidbodyType2D.Dynamic;

        //Deactivate crate
        if (gameObject.activeInHierarchy)
            gameObject.SetActive(false);
    }
}
