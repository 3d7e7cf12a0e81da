/*
 * Makes a barrel explode once, when hit hard enough or when touched by the car's blow area. The
 * collision handler freezes the barrel and calls DoExplosion, which rolls random force, radius and
 * uplift values, then slows time or shakes the camera. It then calls Explode, which pushes nearby
 * rigidbodies away and upward and hides the barrel sprite.
 */
using System;
using TMPro;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [Space(15)]
    [Header("Graphics")]
    [Space(5)]
    public SpriteRenderer barrelsRenderer;
    public ParticleSystem explosionParticles;

    [Space(15)]
    [Header("Collider && Rigidbody2d")]
    [Space(5)]
    public BoxCollider2D collider;
    public Rigidbody2D rigidBody;


    private float force;
    private float radius;
    private float upliftModifer;
    private float explosionImpuls;
    private int layerMask;

    /// <summary>
    /// Cleared on the first qualifying collision so this path explodes only once; the public
    /// DoExplosion does not check it.
    /// </summary>
    private bool doExplosion = true;

    void Start()
    {
        // Impact speed threshold for this barrel, drawn once and compared with the relative
        // collision speed.
        explosionImpuls = UnityEngine.Random.Range(4f, 7f);
        layerMask = (1 << (int)ELayers.Car) + (1 << (int)ELayers.Obstacle) + (1 << 17);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (doExplosion)
        {
            if (collision.relativeVelocity.magnitude > explosionImpuls || collision.gameObject.layer == (int)ELayers.CarBlowArea)
            {
                // Disabling the collider and making the body static stop further contacts and hold
                // the barrel in place.
                collider.enabled = false;
                rigidBody.bodyType = RigidbodyType2D.Static;
                doExplosion = false;
                DoExplosion();
            }
        }
    }

    public void DoExplosion()
    {
        force = UnityEngine.Random.Range(1000, 1200);
        radius = UnityEngine.Random.Range(8f, 15f);
        upliftModifer = UnityEngine.Random.Range(0.5f, 0.75f);
        bool doSlowMotion = false;
        // Integer Range excludes its upper bound, so 30 of the values 0 to 99 pick slow motion
        // instead of a camera shake.
        if (UnityEngine.Random.Range(0, 100) < 30)
        {
            SlowMotionEffect();
            doSlowMotion = true;
        }

        if (!doSlowMotion)
        {
            CameraShake.Instance.ShakeCamera();
        }

        Explode();
    }

    void SlowMotionEffect()
    {
        // Time scale and music pitch fall from 1 to 0.15 over 0.4 seconds, rise back after a 1
        // second delay, and end at exactly 1.
        LeanTween.value(1, .15f, .4f).setOnUpdate(
            (float timeScale) =>
            {
                Time.timeScale = timeScale;
                LevelController.Instance.levelMusicController.SetPitch(timeScale);
            });
        LeanTween.value(.15f, 1f, .4f).setOnUpdate(
            (float timeScale) =>
            {
                Time.timeScale = timeScale;
                LevelController.Instance.levelMusicController.SetPitch(timeScale);
            }).setOnComplete(() =>
            {
                Time.timeScale = 1f;
                LevelController.Instance.levelMusicController.SetPitch(1f);
            }).setDelay(1f);
    }

    void Explode()
    {
        LevelController.Instance.levelMusicController.PlayExplosionSound();
        explosionParticles.Play();
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius, layerMask);
        for (int i = 0; i < colliders.Length; ++i)
        {
            Rigidbody2D body = colliders[i].GetComponent<Rigidbody2D>();
            if (body != null)
            {
                // Car bodies get the force scaled by the car's armor; a collider on layer 17 gives
                // no push unless its body is on the Car layer.
                if (body.gameObject.layer == (int)ELayers.Car)
                {
                    AddExplosionForce(body, force * LevelController.Instance.carController.armor, radius, upliftModifer);
                }
                else if (colliders[i].gameObject.layer != 17)
                {
                    AddExplosionForce(body, force, radius, upliftModifer);
                }
            }
        }
        barrelsRenderer.enabled = false;
    }

    void AddExplosionForce(Rigidbody2D body, float explosionForce, float explosionRadius, float upliftModifier = 0)
    {
        var dir = (body.transform.position - transform.position).normalized * explosionForce;
        dir.z = 0;
        body.AddForce(dir);
        body.angularVelocity = dir.magnitude;

        // Example: uplift 0.6 and radius 10 give wearoff 0.94, so a force of 1100 adds about 1034
        // upward.
        float wearoff = 1 - (upliftModifier / explosionRadius);
        Vector3 baseForce = Vector2.up * explosionForce * wearoff;
        baseForce.z = 0;
        if (upliftModifier != 0)
            body.AddForce(baseForce);
    }
}
