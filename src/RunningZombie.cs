/*
 * Drives a Spine-animated zombie that moves along its negative local x axis while on screen and
 * becomes a ragdoll when hit. Start sets the skin, creates the Run coroutine once and sets up the
 * body's physics. Becoming visible starts or resumes that coroutine, and becoming invisible pauses
 * it. Both hit overloads and the tilt check in Run end in StopAnimation, which marks the zombie
 * dead and destroys its rigidbody.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

public class RunningZombie : Zombie
{
    [SpineAnimation]
    public string animationName;

    [SpineAnimation]
    public string idleAnimationName;

    [SpineSkin]
    public string skinName;
    public SkeletonAnimation skeletonAnimation;

    [Space(15)]
    public float idleAnimationSpeed = 0.7f;
    public float runAnimationSpeed = 1f;

    [Space(15)]
    public float runSpeed = 1.0f;

    IEnumerator moveZombie;

    private bool canMove;

    private bool roarSoundPlayed;

    private void Start()
    {
        skeletonAnimation.skeleton.SetSkin(skinName);
        // The enumerator is created only once, so later StartCoroutine calls resume this same
        // instance instead of restarting Run from the top.
        moveZombie = Run();
        var centerOfMass = _rigidbody2D.centerOfMass;
        // Moves the center of mass 0.6 units down along the body's local y axis.
        centerOfMass.y -= 0.6f;
        _rigidbody2D.centerOfMass = centerOfMass;
        // The ragdoll root gets the same mass as the rigidbody, so both use one weight.
        _rigidbody2D.mass = LevelController.obstacleWeightsCoef * runningZombieWeightCoef;
        skeletonRagdoll.rootMass = _rigidbody2D.mass;
    }

    public override void HitZombie()
    {
        // The ragdollApplied guard means only the first hit adds to the score and coins and plays
        // the splat sound.
        if (!ragdollApplied)
        {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.runningZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            StopAnimation();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            skeletonRagdoll.Apply();
            // StopAnimation has already called Destroy on _rigidbody2D, but Unity destroys objects
            // at the end of the frame, so its mass can still be read here. For example, a car
            // velocity of (10, 0) and a mass of 2 give a force of (5000, 0).
            skeletonRagdoll.RootRigidbody.AddForce(LevelController.Instance.carController._rigidbody2D.velocity * _rigidbody2D.mass * 250f);
        }
    }

    public override void HitZombie(Vector2 force)
    {
        if (!ragdollApplied)
        {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.runningZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            StopAnimation();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            skeletonRagdoll.Apply();
            // The caller's force is applied unchanged instead of being derived from the car.
            skeletonRagdoll.RootRigidbody.AddForce(force);
        }
    }

    private IEnumerator Run()
    {

        var state = skeletonAnimation.state;

        canMove = false;

        state.SetAnimation(0, animationName, true);
        state.TimeScale = runAnimationSpeed;

        // Unity makes a destroyed rigidbody compare equal to null, so destroying it in
        // StopAnimation also ends this loop.
        while (_rigidbody2D != null)
        {
            _rigidbody2D.MovePosition(transform.position + -transform.right * runSpeed * Time.deltaTime);

            // eulerAngles.z is in the range 0 to 360, so a tilt of 75 degrees counts as fallen and
            // one of 45 degrees does not.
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
        if (!isZombieDead)
        {
            StartCoroutine(moveZombie);
        }
    }

    private void OnBecameVisible()
    {
        // The roar plays only on the first time this instance becomes visible.
        if (!roarSoundPlayed)
        {
            LevelController.Instance.levelMusicController.PlayZombieRoarSound();
            roarSoundPlayed = true;
        }
        gameObject.SetActive(true);
            StartMove();
        skeletonAnimation.enabled = true;
    }
    private void OnBecameInvisible()
    {
        StopCoroutine(moveZombie);
        skeletonAnimation.enabled = false;
        // A zombie that is still alive stays active so it can resume when seen again.
        if (isZombieDead || ragdollApplied)
        {
            gameObject.SetActive(false);
        }
    }

    public void StopAnimation()
    {
        isZombieDead = true;
        StopCoroutine(moveZombie);
        Object.Destroy(_rigidbody2D);
    }
}
