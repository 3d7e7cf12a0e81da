/*
 * Provides shared collision handling for 2D zombie characters, plus two small enums. When a zombie
 * that is not yet ragdolled collides with the Car layer, it calls the subclass's HitZombie, marks
 * itself dead and disables every box and capsule collider under it. Contact with the CarBlowArea
 * layer does the same but skips HitZombie. The static weight coefficients are read by subclasses
 * to scale rigidbody mass. KillZombie itself only plays the death sound.
 */
using UnityEngine;
using Spine.Unity.Modules;

public enum CallBackStatus
{
    SUCCEED = 0,
    FAILURE = 1,
}

public enum LeanProp
{
    position,
    localPosition,
    x,
    y,
    z,
    localX,
    localY,
    localZ,
    scale,
    color
};

public abstract class Zombie : MonoBehaviour
{
    public SkeletonRagdoll2D skeletonRagdoll;
    public Collider2D[] colliders;
    public Rigidbody2D _rigidbody2D;

    /// <summary>
    /// Set by a subclass's HitZombie; once it is true, all later collisions are ignored here.
    /// </summary>
    public bool ragdollApplied;
    public bool isZombieDead;

    /// <summary>
    /// These are static, so changing one affects every zombie; ZombieWithSkins multiplies
    /// smallZombieWeightCoef by LevelController.obstacleWeightsCoef to get its mass.
    /// </summary>
    public static float smallZombieWeightCoef = 2;
    public static float runningZombieWeightCoef = 20;
    public static float bigZombieWeightCoef = 5;
    public static float hangingZombieWeightCoef = 4;
    public static float bossZombieWeightCoef = 30;

    public abstract void HitZombie();

    public abstract void HitZombie(Vector2 force);

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!ragdollApplied)
        {
            // Only the first contact point's layer is checked, and isZombieDead stops a second hit
            // from repeating this work.
            if (collision.contacts[0].collider.gameObject.layer == (int)ELayers.Car && !isZombieDead)
            {
                HitZombie();
                isZombieDead = true;

                // GetComponentsInChildren also returns colliders on this object itself, and by
                // default it skips inactive children.
                BoxCollider2D[] boxColliders = transform.GetComponentsInChildren<BoxCollider2D>();
                foreach (BoxCollider2D c in boxColliders)
                {
                    c.enabled = false;
                }

                CapsuleCollider2D[] capsuleColliders = transform.GetComponentsInChildren<CapsuleCollider2D>();
                foreach (CapsuleCollider2D c in capsuleColliders)
                {
                    c.enabled = false;
                }
            }
            else if (collision.contacts[0].collider.gameObject.layer == (int)ELayers.CarBlowArea && !isZombieDead)
            {
                // A blast contact kills the zombie without calling HitZombie, so no coins, sound
                // or ragdoll come from this path.
                isZombieDead = true;

                BoxCollider2D[] boxColliders = transform.GetComponentsInChildren<BoxCollider2D>();
                foreach (BoxCollider2D c in boxColliders)
                {
                    c.enabled = false;
                }

                CapsuleCollider2D[] capsuleColliders = transform.GetComponentsInChildren<CapsuleCollider2D>();
                foreach (CapsuleCollider2D c in capsuleColliders)
                {
                    c.enabled = false;
                }
            }
        }
    }

    public void KillZombie()
    {
        LevelController.Instance.levelMusicController.PlayZombieDeathSound();
    }
}
