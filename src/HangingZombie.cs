/*
 * A Zombie variant whose ragdoll is switched on by the first hit, which counts the hit and coins
 * once and pushes the body using either the car's velocity or a given force. It animates only
 * while on screen, and it deactivates itself when off screen after being knocked down.
 */
using Spine.Unity;
using UnityEngine;

public class HangingZombie : Zombie {
    public SkeletonAnimation skeletonAnimation;
    [SpineSkin]
    public string skinName;

    private bool roarSoundPlayed;
    private LevelController levelController;

    private void Start() {
        skeletonAnimation.skeleton.SetSkin(skinName);
        // Lowers the center of mass by 0.6 and sets the mass from the level and hanging-zombie
        // coefficients, then copies that mass to the ragdoll root so both match.
        var center = _rigidbody2D.centerOfMass;
        center.y -= 0.6f;
        _rigidbody2D.centerOfMass = center;
        _rigidbody2D.mass = LevelController.obstacleWeightsCoef * hangingZombieWeightCoef;
        skeletonRagdoll.rootMass = _rigidbody2D.mass;
    }

    private void OnBecameVisible() {
        gameObject.SetActive(true);
        // The roar plays once per instance, even if the zombie moves on and off screen repeatedly.
        if (!roarSoundPlayed) {
            LevelController.Instance.levelMusicController.PlayZombieRoarSound();
            roarSoundPlayed = true;
        }
        skeletonAnimation.enabled = true;
    }

    private void OnBecameInvisible() {
        skeletonAnimation.enabled = false;
        if (isZombieDead || ragdollApplied) {
            gameObject.SetActive(false);
        }
    }

    public override void HitZombie() {
        // ragdollApplied makes repeated hits count only once; the colliders are turned off before
        // the ragdoll takes over.
        if (!ragdollApplied) {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.hangingZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = false;
            }
            skeletonRagdoll.Apply();
            // The push scales with car velocity and this body's mass; a velocity of (10, 0) with
            // mass 2 gives a force of (5000, 0).
            skeletonRagdoll.RootRigidbody.AddForce(LevelController.Instance.carController._rigidbody2D.velocity * _rigidbody2D.mass * 250);
        }
    }
    public override void HitZombie(Vector2 force) {
        if (!ragdollApplied) {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.hangingZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = false;
            }
            skeletonRagdoll.Apply();
            skeletonRagdoll.RootRigidbody.AddForce(force);
        }
    }

    /// <summary>
    /// Same ragdoll switch, but it adds nothing to zombiesHit or coins and plays no sound.
    /// </summary>
    public void ApplyRagdoll() {
        if (!ragdollApplied) {
            ragdollApplied = true;
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = false;
            }
            skeletonRagdoll.Apply();
        }
    }
}
