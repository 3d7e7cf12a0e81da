/*
 * Fires one shot each time any collider enters the gun's trigger: it spends a bullet, updates the
 * level's counter and plays the shot sound while ammo remains, disables the trigger when ammo
 * reaches zero, flashes the muzzle and hits the entering object if it is a Zombie.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
    public int bullets;
    public BoxCollider2D gunTrigger;
    public SpriteRenderer muzzleFlashAdditive;
    public SpriteRenderer muzzleFlash;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The decrement comes first, so with one bullet left the counter shows 0 and the trigger
        // is then disabled.
        bullets--;
        if (bullets >= 0)
        {
            LevelController.Instance.UpdateBulletCounter(bullets);
            LevelController.Instance.levelMusicController.PlayShotSound();
        }
        if (bullets == 0)
        {
            gunTrigger.enabled = false;
        }

        AnimateMuzzleFlash();

        Zombie zombie = collision.GetComponent<Zombie>();
        if (zombie != null) zombie.HitZombie();
    }
    

    /// <summary>
    /// Two 0.05 s tweens that ping-pong once; the additive one waits 0.05 s and peaks at 0.6 alpha.
    /// Each color is copied first, so only its alpha changes.
    /// </summary>
    public void AnimateMuzzleFlash()
    {
        Color muzzleFlashColor = muzzleFlash.color;
        LeanTween.value(muzzleFlash.gameObject, 0f, 1f, .05f).setOnUpdate((float alpha) =>
        {
            muzzleFlashColor.a = alpha;
            muzzleFlash.color = muzzleFlashColor;
        }).setLoopPingPong(1);
        Color muzzleFlashAdditiveColor = muzzleFlashAdditive.color;
        LeanTween.value(muzzleFlashAdditive.gameObject, 0f, 0.6f, .05f).setOnUpdate((float alpha) =>
        {
            muzzleFlashAdditiveColor.a = alpha;
            muzzleFlashAdditive.color = muzzleFlashAdditiveColor;
        }).setDelay(.05f).setLoopPingPong(1);
    }
}
