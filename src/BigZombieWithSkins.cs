/*
 * Drives a large Spine-animated zombie with its own skin that walks or runs toward its own left
 * and turns into a ragdoll when struck. Start applies the skin, picks the Walk or Run coroutine
 * from the animation name, lowers the center of mass and sets the mass. Coming into view plays a
 * one-time roar and starts or resumes that coroutine, while leaving view pauses it and hides the
 * object once dead. A hit, or tipping over while moving, goes through StopAnimation, which marks
 * the zombie dead, stops movement and destroys its rigidbody; a hit also scores coins and hands
 * the body to the ragdoll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class BigZombieWithSkins : Zombie
{
    [Space(15f)]
    public float idleAnimationSpeed = 0.7f;
    public float walkAnimationSpeed = 1f;
    public float runAnimationSpeed = 1f;
    [Space(15f)]
    public float walkSpeed = 1f;
    public float runSpeed = 1f;
    
    public SkeletonAnimation skeletonAnimation;
    [SpineAnimation]
    public string animationName;
    [SpineAnimation]
    public string idleAnimationName;
    [SpineSkin]
    public string skinName;

    /// <summary>
    /// Created once in Start and reused, so stopping and then starting this same enumerator resumes
    /// from its last yield rather than starting over.
    /// </summary>
    private IEnumerator moveZombie;
    private bool canMove;
    private bool roarSoundPlayed;

    void Start()
    {
        skeletonAnimation.skeleton.SetSkin(skinName);
        if (animationName == "run2")
        {
            moveZombie = Run();
        }
        else if (animationName == "walk")
        {
            moveZombie = Walk();
        }

        var centerOfMass = _rigidbody2D.centerOfMass;
        // Moved 0.6 units below the computed center. The ragdoll root gets the same mass so the
        // body keeps its weight when it goes limp.
        centerOfMass.y -= 0.6f;
        _rigidbody2D.centerOfMass = centerOfMass;
        _rigidbody2D.mass = LevelController.obstacleWeightsCoef * bigZombieWeightCoef;
        skeletonRagdoll.rootMass = _rigidbody2D.mass;
    }

    public override void HitZombie()
    {
        if (!ragdollApplied)
        {
            ragdollApplied = true;
            // The ragdollApplied guard makes scoring one-shot, so repeat hits on the same zombie
            // add no further count or coins.
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.bigZombieCoins;
            LevelController.Instance.levelMusicController.PlayZombieSplatSound();
            
            StopAnimation();
            
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            
            skeletonRagdoll.Apply();
            // Destroy takes effect at the end of the frame, so _rigidbody2D.mass is still readable
            // here. For example, a car velocity of (10, 0) and a mass of 3 give a push of (7500,
            // 0).
            skeletonRagdoll.RootRigidbody.AddForce(LevelController.Instance.carController._rigidbody2D.velocity * _rigidbody2D.mass * 250f);
        }
    }
    
    public override void HitZombie(Vector2 force)
    {
        if (!ragdollApplied)
        {
            ragdollApplied = true;
            LevelController.zombiesHit++;
            LevelController.zombieCoins += CoinManager.bigZombieCoins;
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

    private IEnumerator Walk()
    {
        var skeletonAnimationState = skeletonAnimation.state;
        canMove = false;
        skeletonAnimationState.SetAnimation(0, animationName, true);
        skeletonAnimationState.TimeScale = walkAnimationSpeed;

        while (_rigidbody2D != null)
        {
            // Moves along the zombie's own left at walkSpeed units per second, once per frame.
            _rigidbody2D.MovePosition(transform.position + -transform.right * walkSpeed * Time.deltaTime);

            // A tilt between 60 and 100 degrees counts as fallen over: movement stops and the
            // zombie is killed.
            if (transform.eulerAngles.z > 60f && transform.eulerAngles.z < 100f)
            {
                StopAnimation();
                KillZombie();
            }
            
            yield return null;
        }
        
        skeletonAnimationState.SetAnimation(0, idleAnimationName, true);
        skeletonAnimationState.TimeScale = idleAnimationSpeed;
    }
    
    private IEnumerator Run()
    {
        var skeletonAnimationState = skeletonAnimation.state;
        canMove = false;
        skeletonAnimationState.SetAnimation(0, animationName, true);
        skeletonAnimationState.TimeScale = runAnimationSpeed;

        while (_rigidbody2D != null)
        {
            _rigidbody2D.MovePosition(transform.position + -transform.right * runSpeed * Time.deltaTime);
            
            if (transform.eulerAngles.z > 60f && transform.eulerAngles.z < 100f)
            {
                StopAnimation();
                KillZombie();
            }

            yield return null;
        }
        
        skeletonAnimationState.SetAnimation(0, idleAnimationName, true);
        skeletonAnimationState.TimeScale = idleAnimationSpeed;
    }

    public void StartMove()
    {
        if (!isZombieDead)
        {
            StartCoroutine(moveZombie);
        }
    }

    void OnBecameVisible()
    {
        if (!roarSoundPlayed)
        {
            LevelController.Instance.levelMusicController.PlayZombieRoarSound();
            roarSoundPlayed = true;
        }
        
        gameObject.SetActive(true);
        StartMove();
        skeletonAnimation.enabled = true;
    }
    
    void OnBecameInvisible()
    {
        StopCoroutine(moveZombie);
        skeletonAnimation.enabled = false;
        // Live zombies stay active so they can come back into view and resume, while dead or
        // ragdolled ones are switched off.
        if (isZombieDead || ragdollApplied)
        {
            gameObject.SetActive(false);
        }
    }
    
    public void StopAnimation()
    {
        isZombieDead = true;
        StopCoroutine(moveZombie);
        Destroy(_rigidbody2D);
    }
}
