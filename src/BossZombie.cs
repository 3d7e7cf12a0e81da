/*
 * Controls a stationary boss zombie that plays its Spine animation and a one-time roar when it
 * comes into view, and becomes a ragdoll when struck. Start sets its mass and copies it to the
 * ragdoll root. Either HitZombie overload scores the kill once, marks the boss dead, destroys its
 * rigidbody, disables its colliders and pushes the ragdoll root.
 */
using UnityEngine;
using Spine.Unity;

public class BossZombie : Zombie
{
    [Space(15f)]
    public float idleAnimationSpeed = 0.7f;
    public float animationSpeed = 1f;

    public SkeletonAnimation skeletonAnimation;
    [SpineAnimation]
    public string animationName;
    [SpineAnimation]
    public string idleAnimationName;

    private bool roarSoundPlayed;

    void Start()
    {
        _rigidbody2D.mass = LevelController.obstacleWeightsCoef * bossZombieWeightCoef;
        skeletonRagdoll.rootMass = _rigidbody2D.mass;
    }

    public override void HitZombie()
    {
        if (!ragdollApplied)
        {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.bossZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            
            StopAnimation();

            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            
            skeletonRagdoll.Apply();
            // The push scales with the car's velocity and the boss's mass. The mass is still
            // readable here because Destroy takes effect at the end of the frame.
            skeletonRagdoll.RootRigidbody.AddForce(LevelController.Instance.carController._rigidbody2D.velocity * _rigidbody2D.mass * 250f);
        }

    }
    
    public override void HitZombie(Vector2 force)
    {
        if (!ragdollApplied)
        {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.bossZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            
            StopAnimation();

            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            
            skeletonRagdoll.Apply();
            skeletonRagdoll.RootRigidbody.AddForce(force);
        }

    }
    
    public void StopAnimation()
    {
        isZombieDead = true;
        Destroy(_rigidbody2D);
    }

    void OnBecameVisible()
    {
        var skeletonAnimationState = skeletonAnimation.state;
        // The animation is set again on every return to view, restarting it looped at
        // animationSpeed, while the roar plays only the first time.
        skeletonAnimationState.SetAnimation(0, animationName, true);
        skeletonAnimationState.TimeScale = animationSpeed;

        if (!roarSoundPlayed)
        {
            LevelController.Instance.levelMusicController.PlayZombieRoarSound();
            roarSoundPlayed = true;
        }
        
        skeletonAnimation.enabled = true;
    }
}
