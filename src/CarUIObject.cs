/*
 * Shows a menu car with the upgrade parts the player owns and animates parts as they are bought.
 * SetCarUIObjectUpdates hides every part and then shows armors, wheel sprites, turbo and gun from
 * the GameData upgrade levels for carId. AnimateGun, AnimateTurbo and AnimateArmor drop a part in
 * from above the screen and then bounce the body through CarDownAnimation, which also plays a
 * drill sound through the music controller found in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarUIObject : MonoBehaviour
{
    public int carId;
    public RectTransform carBody;
    public Vector2 moveAnimationDistance;
    public float animationTime = 0.5f;

    public RectTransform[] armors;
    public Image[] wheelImgs;
    public Image[] wheelForAnimImgs;
    public RectTransform turbo;
    public RectTransform gun;
    public Sprite[] wheelSprites;
    public bool isOnMap;

    public Image lockImg;
    public Image sheetImg;

    private MenuMusicController menuMusicController;

    void Start()
    {
        // Needs an object tagged MusicController that carries a MenuMusicController.
        menuMusicController = GameObject.FindGameObjectWithTag("MusicController").GetComponent<MenuMusicController>();
    }
    public void CarDownAnimation(float delay)
    {
        // Skipped while carBody is already tweening, so overlapping calls give one bounce. The
        // body moves by moveAnimationDistance over animationTime and then back over three times as
        // long with elastic easing; the return target is read when the first move completes, so
        // the body ends where it started.
        if (!LeanTween.isTweening(carBody))
        {
            LeanTween.move(carBody, carBody.anchoredPosition + moveAnimationDistance, animationTime).setOnComplete(() =>
            {
                LeanTween.move(carBody, carBody.anchoredPosition - moveAnimationDistance, animationTime * 3).setEase(LeanTweenType.easeOutElastic);
            }).setDelay(delay);

            // The drill sound is timed to halfway through the first move.
            LeanTween.delayedCall(delay + animationTime / 2, () =>
            {
                menuMusicController.PlayDrillSound();
            });
        }
    }

    public void SetCarUIObject()
    {
        // On the map the lock and sheet overlays are hidden.
        if (isOnMap)
        {
            lockImg.gameObject.SetActive(false);
            sheetImg.gameObject.SetActive(false);
        }

        SetCarUIObjectUpdates();
    }

    public void AnimateGun(float delay)
    {
        // The part is raised by 1.2 screen heights and the tween target is computed after that, so
        // it falls back over 0.2 s to its original position.
        gun.anchoredPosition = new Vector2(gun.anchoredPosition.x, gun.anchoredPosition.y + Screen.height * 1.2f);
        gun.gameObject.SetActive(true);

        LeanTween.moveY(gun, gun.anchoredPosition.y - Screen.height * 1.2f, 0.2f).setOnComplete(() =>
        {
            CarDownAnimation(0);
        }).setDelay(delay);
    }
    void AnimateUgrade(int armorIdx, float delay)
    {
        armors[armorIdx].anchoredPosition = new Vector2(armors[armorIdx].anchoredPosition.x, armors[armorIdx].anchoredPosition.y + Screen.height * 1.2f);
        armors[armorIdx].gameObject.SetActive(true);

        LeanTween.moveY(armors[armorIdx], armors[armorIdx].anchoredPosition.y - Screen.height * 1.2f, 0.2f).setOnComplete(() =>
        {
            CarDownAnimation(0);
        }).setDelay(delay);
    }

    public void AnimateArmor(int lastArmorBoughtIdx, int numberOfUpgradeBought, float delay)
    {
        // Animates the armor indexes just below lastArmorBoughtIdx; for example, last 3 with 2
        // bought animates indexes 1 and 2.
        for (int i = lastArmorBoughtIdx - numberOfUpgradeBought; i < lastArmorBoughtIdx; i++)
        {
            AnimateUgrade(i, delay);
        }
    }
    public void AnimateTurbo(float delay)
    {
        turbo.anchoredPosition = new Vector2(turbo.anchoredPosition.x, turbo.anchoredPosition.y + Screen.height * 1.2f);
        turbo.gameObject.SetActive(true);

        LeanTween.moveY(turbo, turbo.anchoredPosition.y - Screen.height * 1.2f, 0.2f).setOnComplete(() =>
        {
            CarDownAnimation(0);
        }).setDelay(delay);
    }
    public void AnimateWheels(float delay)
    {
        CarDownAnimation(delay);
        // The wheel sprite swap is timed to halfway through the body's first move, the same moment
        // as the drill sound.
        LeanTween.delayedCall(animationTime / 2 + delay, () =>
        {
            int skinSheetIndx = GameData.GetCarUpgradeLevel(carId, (int)GameData.CarUpgrades.Wheel);
            for (int i = 0; i < wheelImgs.Length; i++)
            {
                if (skinSheetIndx == 0)
                    break;
                // Level L uses sprite L - 1; level 0 leaves the current sprites in place.
                wheelImgs[i].sprite = wheelSprites[skinSheetIndx - 1];
            }
        });
    }

    public void UnlockAnimation()
    {
        Color color = Color.white;
        color.a = 0;

        // After 0.15 s the lock and sheet fade to transparent white while the lock moves up 80
        // units over 0.5 s.
        LeanTween.color(lockImg.rectTransform, color, 0.35f).setDelay(0.15f);
        LeanTween.color(sheetImg.rectTransform, color, 0.35f).setDelay(0.15f);
        LeanTween.move(lockImg.rectTransform, lockImg.rectTransform.anchoredPosition + new Vector2(0, 80), 0.5f);
    }

    public void SetCarUIObjectUpdates()
    {
        // Everything is hidden first, so parts from an earlier state do not stay visible.
        for (int i = 0; i < armors.Length; i++)
        {
            armors[i].gameObject.SetActive(false);
        }
        turbo.gameObject.SetActive(false);
        gun.gameObject.SetActive(false);

        int armorCount = GameData.GetCarUpgradeLevel(carId, (int)GameData.CarUpgrades.Armor);
        for (int i = 0; i < armorCount; i++)
        {
            if (armorCount == 0)
                break;
            armors[i].gameObject.SetActive(true);
        }

        int skinSheetIndx = GameData.GetCarUpgradeLevel(carId, (int)GameData.CarUpgrades.Wheel);
        for (int i = 0; i < wheelImgs.Length; i++)
        {
            if (skinSheetIndx == 0)
                break;
            wheelImgs[i].sprite = wheelSprites[skinSheetIndx - 1];
        }

        int turboLevel = GameData.GetCarUpgradeLevel(carId, (int)GameData.CarUpgrades.Turbo);
        if (turboLevel != 0)
        {
            turbo.gameObject.SetActive(true);
        }

        int gunLevel = GameData.GetCarUpgradeLevel(carId, (int)GameData.CarUpgrades.Gun);
        if (gunLevel != 0)
        {
            gun.gameObject.SetActive(true);
        }

        gameObject.SetActive(true);
    }
}
