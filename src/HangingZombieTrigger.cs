/*
 * Sets off the linked hanging zombie's ragdoll whenever a Car-layer collider enters this trigger.
 */
using UnityEngine;

public class HangingZombieTrigger : MonoBehaviour
{
    public HangingZombie hangingZombie;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == (int)ELayers.Car)
        {
            hangingZombie.ApplyRagdoll();
        }
    }
}
