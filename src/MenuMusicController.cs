/*
 * Plays the menu's background music with LeanTween volume fades and plays one-shot effects on a
 * separate source, gated by the music and sound flags in GameData. InitMusic zeroes the music
 * volume first, so the first fade-in rises from silence. Both fade methods cancel any tween on
 * this GameObject before starting, so a start and a stop never drive the volume at once.
 */
using UnityEngine;

public class MenuMusicController : MonoBehaviour
{
    //Audio sources
    [Space(15)]
    [Header("Audio sources")]
    [Space(5)]
    public AudioSource musicSource;
    public AudioSource soundSource;

    //Audio clips
    [Space(15)]
    [Header("Audio clips")]
    [Space(5)]
    public AudioClip buttonClick;
    public AudioClip katching;
    public AudioClip drill;
    public AudioClip coin1;
    public AudioClip coin2;

    public void InitMusic()
    {
        musicSource.volume = 0; //when the app opens the background music volume is 0

        if (GameData.IsMusicEnabled)
            PlayBackgroundMusic();
    }

    #region Background music
    public void PlayBackgroundMusic()
    {
        if (LeanTween.isTweening(gameObject))
            LeanTween.cancel(gameObject);

        musicSource.Play();
        // Fades from the current volume rather than from zero, so a fade-in that interrupts a
        // fade-out carries on from the level it reached and climbs to 0.7 over 0.6 seconds.
        LeanTween.value(gameObject, musicSource.volume, 0.7f, 0.6f).setOnUpdate((float volume) => {
            musicSource.volume = volume;
        });
    }

    public void StopBackgroundMusic()
    {
        if (LeanTween.isTweening(gameObject))
            LeanTween.cancel(gameObject);

        // The source is stopped only in the completion callback, so if PlayBackgroundMusic cancels
        // this tween partway, playback continues.
        LeanTween.value(gameObject, musicSource.volume, 0f, 0.6f).setOnUpdate((float volume) => {
            musicSource.volume = volume;
        }).setOnComplete(() => {
            musicSource.Stop();
        });
    }
    #endregion

    #region Sounds
    public void PlayClickSound()
    {
        if (GameData.IsSoundsEnabled)
            soundSource.PlayOneShot(buttonClick);
    }

    public void PlayDrillSound()
    {
        if (GameData.IsSoundsEnabled)
            soundSource.PlayOneShot(drill);
    }

    public void PlayKatchingSound()
    {
        if (GameData.IsSoundsEnabled)
            soundSource.PlayOneShot(katching);
    }

    public void PlayCoinSound()
    {
        if (GameData.IsSoundsEnabled)
        {
            // The integer Random.Range excludes its upper bound, so it yields 1 to 99; 50 of those
            // 99 values pick coin1, which gives a near even split.
            if (Random.Range(1, 100) <= 50)
                soundSource.PlayOneShot(coin1);
            else
                soundSource.PlayOneShot(coin2);
        }
    }
    #endregion
}
