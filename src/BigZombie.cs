/*
 * Moves a large zombie backward along its local right axis once it becomes visible, walking or
 * running by a per-instance coin flip, and turns it into a Spine ragdoll when hit. Visibility
 * callbacks start and pause the movement coroutines built in Start, and StopAnimation ends them by
 * destroying the rigidbody.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using Spine;

public class BigZombie : Zombie
{

    public SkeletonAnimation skeletonAnimation;

    public float           walkAnimationSpeed = 1f;
    public float            runAnimationSpeed = 1f;
    public float           idleAnimationSpeed = 1f;

    public float                   runningSpeed = 1f;
    public float                   walkingSpeed = 1f;

    [Space(18)]
    [SpineAnimation]
    public string idleAnimation;
    [SpineAnimation]
    public string walkAnimation;
    [SpineAnimation]
    public string runAnimation;
    bool run;

    IEnumerator moveZombie;
    IEnumerator runZombie;
    bool roarSoundPlayed = false;

    void Start() {
        // Integer Random.Range excludes the upper bound, so 50 of the 99 possible values (0 to 49)
        // choose running.
        if (Random.Range(0, 99) < 50) {
            run = true;
        }
        // Each enumerator is built once and reused, so starting it again resumes where it paused
        // instead of running its animation setup again.
        moveZombie = Walk();
        runZombie = Run();
        Vector2 centerOfMass = _rigidbody2D.centerOfMass;
        centerOfMass.y -= 0.6f;
        _rigidbody2D.centerOfMass = centerOfMass;
        // The ragdoll root takes the same mass as the live body.
        _rigidbody2D.mass = LevelController.obstacleWeightsCoef * bigZombieWeightCoef;
        skeletonRagdoll.rootMass = _rigidbody2D.mass;
    }



    /// <summary>
    /// ragdollApplied makes scoring and coins happen once per zombie. The impulse is car velocity
    /// times this body's mass times 250; for example, velocity (10, 0) and mass 2 give (5000, 0).
    /// </summary>
    public override void HitZombie() {
        if (!ragdollApplied) {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.bigZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            StopAnimation();
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = false;
            }
            skeletonRagdoll.Apply();
            skeletonRagdoll.RootRigidbody.AddForce(LevelController.Instance.carController._rigidbody2D.velocity *
            _rigidbody2D.mass * 250f);
        }
    }

    /// <summary>
    /// Same once-only scoring path, but the caller supplies the impulse.
    /// </summary>
    public override void HitZombie(Vector2 force) {
        if (!ragdollApplied) {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.bigZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            StopAnimation();
            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = false;
            }
            skeletonRagdoll.Apply();
            skeletonRagdoll.RootRigidbody.AddForce(force);
        }
    }

    IEnumerator Run() {
        var state = skeletonAnimation.state;
        state.SetAnimation(0, runAnimation, true);
        state.TimeScale = runAnimationSpeed;
        // Loops only while the rigidbody exists; the idle animation is set if the loop exits on
        // its own.
        while (_rigidbody2D != null) {
            _rigidbody2D.MovePosition(transform.position - transform.right * runningSpeed * Time.deltaTime);
            // A z rotation strictly between 60 and 100 degrees stops movement and kills the
            // zombie.
            if (transform.eulerAngles.z > 60 && transform.eulerAngles.z < 100) {
                StopAnimation();
                KillZombie();
            }
            yield return null;
        }
        state.SetAnimation(0, idleAnimation, true);
        state.TimeScale = idleAnimationSpeed;
    }

    IEnumerator Walk() {
        var state = skeletonAnimation.state;
        state.SetAnimation(0, walkAnimation, true);
        state.TimeScale = walkAnimationSpeed;
        while (_rigidbody2D != null) {
            _rigidbody2D.MovePosition(transform.position - transform.right * walkingSpeed * Time.deltaTime);
            if (transform.eulerAngles.z > 60 && transform.eulerAngles.z < 100) {
                StopAnimation();
                KillZombie();
            }
            yield return null;
        }
        state.SetAnimation(0, idleAnimation, true);
        state.TimeScale = idleAnimationSpeed;
    }

    /// <summary>
    /// Ignored for a dead zombie; otherwise starts or resumes the coroutine the Start coin flip
    /// picked.
    /// </summary>
    public void StartMove() {
        if (!isZombieDead) {
            if (run) {
                StartCoroutine(runZombie);
            }
            else {
                StartCoroutine(moveZombie);
            }
        }
    }

    public void StopAnimation() {
        isZombieDead = true;
        StopCoroutine(moveZombie);
        StopCoroutine(runZombie);
        Destroy(_rigidbody2D);
    }

    void OnBecameVisible() {

        // The roar plays only the first time the zombie comes into view.
        if (!roarSoundPlayed) {
            LevelController.Instance.levelMusicController.PlayZombieRoarSound();
            roarSoundPlayed = true;
        }

        gameObject.SetActive(true);
        StartMove();
        skeletonAnimation.enabled = true;
    }

    /// <summary>
    /// Off-screen, movement and animation pause; a dead or ragdolled zombie is also deactivated.
    /// </summary>
    void OnBecameInvisible() {
        StopCoroutine(moveZombie);
        if (runZombie != null) {
            StopCoroutine(runZombie);
        }
        skeletonAnimation.enabled = false;
        if (isZombieDead || ragdollApplied) {
            gameObject.SetActive(false);
        }
    }
}
