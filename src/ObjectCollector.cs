/*
 * Deactivates any obstacle or collectible whose collider enters this trigger, which frees pooled
 * objects for reuse.
 */
using UnityEngine;

public class ObjectCollector : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == (int)ELayers.Obstacle
            || collision.gameObject.layer == (int)ELayers.Collectible)
            collision.gameObject.SetActive(false);
    }
}
