/*
 * A small zombie that walks left once it becomes visible and turns into a ragdoll when hit. Its
 * movement is one reused coroutine, started and stopped with visibility. It steps only while Spine
 * animation events have opened a movement window. A hit counts and pays coins once, disables the
 * colliders and hands the body to the ragdoll with a push.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SmallZombie : Zombie {
    public float idleAnimationSpeed = 0.7f;
    public float walkAnimationSpeed = 1.0f;
    public float walkSpeed = 1f;

    public SkeletonAnimation skeletonAnimation;

    [Space (18)]
    [SpineAnimation] public string walkAnimation;
    [SpineAnimation] public string idleAnimation;

    /// <summary>
    /// Created once in Start and reused, so stopping and starting it resumes the loop instead of
    /// rerunning its setup lines.
    /// </summary>
    private IEnumerator moveZombie;
    private bool canMove;

    private bool roarSoundPlayed;

    /// <summary>
    /// Lowers the centre of mass by 0.6 so the upright body is harder to tip. The ragdoll root gets
    /// the same mass as the rigidbody.
    /// </summary>
    private void Start () {
        moveZombie = Walk ();

        var centerOfMass = _rigidbody2D.centerOfMass;
        centerOfMass.y -= 0.6f;
        _rigidbody2D.centerOfMass = centerOfMass;
        _rigidbody2D.mass = LevelController.obstacleWeightsCoef * Zombie.smallZombieWeightCoef;
        skeletonRagdoll.rootMass = _rigidbody2D.mass;
    }

    /// <summary>
    /// ragdollApplied turns repeat hits into no-ops, so each zombie is counted and paid once. The
    /// push is the car's velocity times this body's mass times 250.
    /// </summary>
    public override void HitZombie () {
        if (!ragdollApplied) {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.smallZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound ();
            StopAnimation ();
            for (var i = 0; i < colliders.Length; i++)
                colliders[i].enabled = false;
            skeletonRagdoll.Apply ();
            skeletonRagdoll.RootRigidbody.AddForce (LevelController.Instance.carController._rigidbody2D.velocity * _rigidbody2D.mass * 250f);
        }
    }

    /// <summary>
    /// Same as the other overload but uses the given force, and it also turns off every child box
    /// and capsule collider.
    /// </summary>
    public override void HitZombie (Vector2 force) {
        if (!ragdollApplied) {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.smallZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound ();
            StopAnimation ();
            for (var i = 0; i < colliders.Length; i++)
                colliders[i].enabled = false;
            skeletonRagdoll.Apply ();
            skeletonRagdoll.RootRigidbody.AddForce (force);

            var boxColliders = transform.GetComponentsInChildren<BoxCollider2D> ();
            for (var i = 0; i < boxColliders.Length; i++)
                boxColliders[i].enabled = false;
            var capsuleColliders = transform.GetComponentsInChildren<CapsuleCollider2D> ();
            for (var i = 0; i < capsuleColliders.Length; i++)
                capsuleColliders[i].enabled = false;
        }
    }

    /// <summary>
    /// The two event names open and close the part of the walk cycle in which the body may step
    /// forward.
    /// </summary>
    void HandleEvent (TrackEntry trackEntry, Spine.Event e) {
        if (e.Data.Name == "nohadole") {
            canMove = true;
        } else if (e.Data.Name == "nohahore") {
            canMove = false;
        }
    }

    /// <summary>
    /// Each frame it steps along the body's own negative right axis while the movement window is
    /// open. A z tilt between 60 and 100 degrees counts as knocked over and ends the walk.
    /// </summary>
    private IEnumerator Walk () {
        var state = skeletonAnimation.state;
        canMove = false;
        state.SetAnimation (0, walkAnimation, true);
        state.TimeScale = walkAnimationSpeed;
        while (_rigidbody2D != null) {
            if (canMove)
                _rigidbody2D.MovePosition (transform.position + -transform.right * walkSpeed * Time.deltaTime);
            if (transform.eulerAngles.z > 60 && transform.eulerAngles.z < 100)
                StopAnimation ();

            yield return null;
        }

        state.SetAnimation (0, idleAnimation, true);
        state.TimeScale = idleAnimationSpeed;
    }

    public void StartMove () {
        if (!isZombieDead)
            StartCoroutine (moveZombie);
    }

    /// <summary>
    /// HandleEvent is added here and removed in OnBecameInvisible, which keeps one subscription per
    /// visible period. The roar plays only the first time the zombie is seen.
    /// </summary>
    private void OnBecameVisible () {
        gameObject.SetActive (true);
        if (!roarSoundPlayed) {
            LevelController.Instance.levelMusicController.PlayZombieRoarSound ();
            roarSoundPlayed = true;
        }
        StartMove ();
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.Event += HandleEvent;
    }

    private void OnBecameInvisible () {
        StopCoroutine (moveZombie);
        skeletonAnimation.state.Event -= HandleEvent;
        skeletonAnimation.enabled = false;
        // Zombies that are dead or ragdolled are switched off once they leave the screen.
        if (isZombieDead || ragdollApplied)
            gameObject.SetActive (false);
    }

    public void StopAnimation () {
        isZombieDead = true;
        StopCoroutine (moveZombie);
    }
}
