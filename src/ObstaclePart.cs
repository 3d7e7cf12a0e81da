/*
 * One fragment of a broken crate. It is launched with the crate's velocity and hidden again after
 * half a second, or sooner if it leaves the camera view. Either way it tells its Obstacle, which
 * counts the parts and rebuilds once all have reported.
 */
using System.Collections;
using UnityEngine;

public class ObstaclePart : MonoBehaviour
{
    public Obstacle obstacle;
    public SpriteRenderer spriteRenderer;
    public Rigidbody2D rb2D;

    private bool destroyCoroutineIsRunning;

    public void AddForce(Vector3 relativeVelocity)
    {
        // Keeps the direction and scales the speed by a random factor; a velocity of (4, 0)
        // becomes anything from (3.4, 0) to (7.2, 0).
        rb2D.velocity = relativeVelocity.normalized * relativeVelocity.magnitude * Random.Range(0.85f, 1.8f);
        rb2D.angularVelocity = Random.Range(40f, 70f);

        // Coroutines need an active component; an inactive part gets its velocity but no timed
        // hide.
        if (isActiveAndEnabled)
            StartCoroutine(DestroyPartCoroutine());
    }

    private void DestroyPart()
    {
        HidePart();
    }

    /// <summary>
    /// Unity calls this when the part's renderer leaves every camera, which cuts short a part that
    /// flies off screen.
    /// </summary>
    private void OnBecameInvisible()
    {
        if (destroyCoroutineIsRunning)
        {
            StopCoroutine(DestroyPartCoroutine());
            HidePart();
        }
    }

    private void HidePart()
    {
        obstacle.AddDestroyedPart();
        gameObject.SetActive(false);
    }

    private IEnumerator DestroyPartCoroutine()
    {
        destroyCoroutineIsRunning = true;

        yield return new WaitForSeconds(0.5f);

        destroyCoroutineIsRunning = false;

        //Deactivate crate part
        obstacle.AddDestroyedPart();
        gameObject.SetActive(false);
    }
}
