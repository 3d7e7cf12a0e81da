/*
 * Drives a Spine-animated zombie that moves opposite its local right direction while on screen and
 * turns into a ragdoll when hit. Start applies the skin, picks the Walk or Run coroutine from
 * animationName, lowers the centre of mass and sets the mass. Becoming visible plays a roar once,
 * starts that coroutine and subscribes HandleEvent to animation events. Becoming invisible stops
 * and unsubscribes them, and deactivates the object if it is dead. HitZombie counts the hit,
 * awards coins, stops movement, disables colliders and pushes the ragdoll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class ZombieWithSkins : Zombie
{
    public SkeletonAnimation skeletonAnimation;

    [Space(15f)]
    public float idleAnimationSpeed = 0.7f;

    [SpineAnimation]
    public string animationName;
    public float walkAnimationSpeed = 1f;

    [SpineAnimation]
    public string idleAnimationName;
    public float runAnimationSpeed = 1f;

    [SpineSkin]
    public string skinName;

    [Space(15f)]
    public float walkSpeed = 1f;

    public float runSpeed = 1f;

    /// <summary>
    /// Built once in Start and reused by StartCoroutine and StopCoroutine, so a restart resumes at
    /// the last yield instead of starting over; it stays null if animationName is neither "Run" nor
    /// "walk".
    /// </summary>
    System.Collections.IEnumerator moveZombie;

    bool canMove = false;

    bool roarSoundPlayed;

    // Start is called before the first frame update
    void Start()
    {
        skeletonAnimation.skeleton.SetSkin(skinName);

        // The match is exact and case-sensitive: "Run" is capitalised but "walk" is not.
        if (animationName == "Run")
        {
            moveZombie = Run();
        }
        else if (animationName == "walk")
        {
            moveZombie = Walk();
        }

        Vector2 centerOfMass = _rigidbody2D.centerOfMass;
        // The centre of mass is in local space, so (0, 0.5) becomes (0, -0.5).
        centerOfMass.y -= 1f;
        _rigidbody2D.centerOfMass = centerOfMass;

        // With obstacleWeightsCoef 1.5 the mass is 1.5 × 2 = 3, and the ragdoll root gets the same
        // value.
        _rigidbody2D.mass = LevelController.obstacleWeightsCoef * smallZombieWeightCoef;
        skeletonRagdoll.rootMass = _rigidbody2D.mass;
    }

    public override void HitZombie()
    {
        // This guard makes each zombie count toward zombiesHit and zombieCoins only once.
        if (!ragdollApplied)
        {
            ragdollApplied = true;

            LevelController.zombiesHit++;

            LevelController.zombieCoins += CoinManager.smallZombieCoins;

            LevelController.Instance.levelMusicController.PlayZombieSplatSound();

            StopAnimation();

            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }

            skeletonRagdoll.Apply();
            // The push is car velocity × zombie mass × 250; for a velocity of (10, 0) and mass 3
            // that gives (7500, 0).
            skeletonRagdoll.RootRigidbody.AddForce(LevelController.Instance.carController._rigidbody2D.velocity * _rigidbody2D.mass * 250);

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

    /// <summary>
    /// Same as HitZombie() but uses the caller's force and leaves the child box and capsule
    /// colliders enabled.
    /// </summary>
    public override void HitZombie(Vector2 force)
    {
        if (!ragdollApplied)
        {
            ragdollApplied = true;

            LevelController.zombiesHit++;

            LevelController.zombieCoins += CoinManager.smallZombieCoins;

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

    void HandleEvent(TrackEntry trackEntry, Spine.Event e)
    {
        // Movement is switched on and off by these two animation events, so Walk only moves during
        // the span between them.
        if (e.Data.Name == "nohadole")
        {
            canMove = true;
        }
        else if (e.Data.Name == "nohahore")
        {
            canMove = false;
        }
    }

    IEnumerator Walk()
    {
        Spine.AnimationState state = skeletonAnimation.state;

        canMove = false;

        state.SetAnimation(0, animationName, true);
        state.TimeScale = walkAnimationSpeed;

        // The loop ends only when _rigidbody2D compares equal to null; StopAnimation stops the
        // coroutine instead, so the idle lines below are then never reached.
        while (_rigidbody2D != null)
        {
            if (canMove)
            {
                // At walkSpeed 1 and 60 fps, each frame moves about 0.0167 units.
                _rigidbody2D.MovePosition(transform.position + -transform.right * walkSpeed * Time.deltaTime);
            }

            // eulerAngles.z runs from 0 to 360, so a tilt between 60 and 100 degrees counts as
            // knocked over: movement stops and the death sound plays.
            if (transform.eulerAngles.z > 60 && transform.eulerAngles.z < 100)
            {
                StopAnimation();
                KillZombie();
            }

            yield return null;
        }

        state.SetAnimation(0, idleAnimationName, true);
        state.TimeScale = idleAnimationSpeed;
    }

    IEnumerator Run()
    {
        Spine.AnimationState state = skeletonAnimation.state;

        canMove = false;

        state.SetAnimation(0, animationName, true);
        state.TimeScale = runAnimationSpeed;

        while (_rigidbody2D != null)
        {
            // Unlike Walk, Run ignores canMove and moves on every frame.
            _rigidbody2D.MovePosition(transform.position + -transform.right * runSpeed * Time.deltaTime);

            if (transform.eulerAngles.z > 60 && transform.eulerAngles.z < 100)
            {
                StopAnimation();
                KillZombie();
            }

            yield return null;
        }

        state.SetAnimation(0, idleAnimationName, true);
        state.TimeScale = idleAnimationSpeed;
    }

    public void StartMove()
    {
        // A dead zombie is never restarted.
        if (!isZombieDead)
        {
            StartCoroutine(moveZombie);
        }
    }

    private void OnBecameVisible()
    {
        gameObject.SetActive(true);

        if (!roarSoundPlayed)
        {
            LevelController.Instance.levelMusicController.PlayZombieRoarSound();
            roarSoundPlayed = true;
        }

        StartMove();
        skeletonAnimation.enabled = true;
        // Each subscription here is matched by the removal in OnBecameInvisible; a delegate built
        // from the same method on the same object compares equal, so the removal works.
        skeletonAnimation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(HandleEvent);
    }

    private void OnBecameInvisible()
    {
        StopCoroutine(moveZombie);
        skeletonAnimation.state.Event -= new Spine.AnimationState.TrackEntryEventDelegate(HandleEvent);
        skeletonAnimation.enabled = false;

        // A zombie that is dead or ragdolled stays inactive once off screen.
        if (isZombieDead || ragdollApplied)
        {
            gameObject.SetActive(false);
        }
    }

    public void StopAnimation()
    {
        // Setting isZombieDead also keeps StartMove from resuming the coroutine later.
        isZombieDead = true;
        StopCoroutine(moveZombie);
    }
}
