/*
 * Plays the level's background music and the one-shot sound effects through two audio sources,
 * honoring the music and sound settings in GameData. Init picks the track by level and starts it
 * silent, and PlayBackgroundMusic and StopBackgroundMusic fade volume with LeanTween tweens tied
 * to this object. The effect methods pick among variant clips and randomize volume so repeated
 * sounds vary.
 */
using UnityEngine;

public class LevelMusicController : MonoBehaviour {


    [Space(15)]
    [Header("Audio sources")]
    [Space(5)]
    public AudioSource musicSource;
    public AudioSource soundSource;

    [Space(15)]
    [Header("Audio clips")]
    [Space(5)]
    public AudioClip buttonClick;

    [Space(5)]
    public AudioClip gpLoop1;
    public AudioClip gpLoop2;
    public AudioClip gpLoop3;
    public AudioClip gpLoop4;

    [Space(5)]
    public AudioClip zombieRoar1;
    public AudioClip zombieRoar2;
    public AudioClip zombieDeath1;
    public AudioClip zombieDeath2;
    public AudioClip zombieSplat;

    [Space(5)]
    public AudioClip shot1;
    public AudioClip shot2;

    [Space(5)]
    public AudioClip explosion;

    [Space(5)]
    public AudioClip crateBreak1;
    public AudioClip crateBreak2;
    public AudioClip crateBreak3;

    [Space(5)]
    public AudioClip coin1;
    public AudioClip coin2;


    #region SoundController

    /// <summary>
    /// Level ids 1 to 4 select a loop; any other id keeps the clip already on the source.
    /// </summary>
    public void Init()
    {
        // set diff. music based on levelId
        if(GameData.ActualLevelId == 1)
        {
            musicSource.clip = gpLoop1;
        }
        else if (GameData.ActualLevelId == 2)
        {
            musicSource.clip = gpLoop2;
        }
        else if (GameData.ActualLevelId == 3)
        {
            musicSource.clip = gpLoop3;
        }
        else if (GameData.ActualLevelId == 4)
        {
            musicSource.clip = gpLoop4;
        }
        // Starting at zero lets PlayBackgroundMusic fade in from silence.
        musicSource.volume = 0f;

        if (GameData.IsMusicEnabled)
        {
            PlayBackgroundMusic();
        }
    }

    // call it after Init();
    public void PlayBackgroundMusic()
    {
        // Cancelling first keeps a fade-in and a fade-out from driving the volume at the same
        // time.
        if (LeanTween.isTweening(gameObject))
        {
            LeanTween.cancel(gameObject);
        }

        musicSource.Play();

        // Fades from the current volume to 0.7 over 0.6 seconds.
        LeanTween.value(gameObject, musicSource.volume, 0.7f, 0.6f)
            .setOnUpdate((float volume) => {
                musicSource.volume = volume;
            });
    }

    public void StopBackgroundMusic()
    {
        if (GameData.IsMusicEnabled)
        {
            if (LeanTween.isTweening(gameObject))
            {
                LeanTween.cancel(gameObject);
            }

            // Stop runs only when the fade-out completes; if a fade-in cancels it first, the music
            // keeps playing.
            LeanTween.value(gameObject, musicSource.volume, 0f, 0.6f)
                .setOnUpdate((float volume) => {
                    musicSource.volume = volume;
                })
                .setOnComplete(() => {
                    musicSource.Stop();
                });
        }
    }

    public void PlayClickSound()
    {
         
        if (GameData.IsSoundsEnabled)
        {
            soundSource.PlayOneShot(buttonClick);
         }
    }

    public void PlayShotSound()
    {
        
        if (GameData.IsSoundsEnabled)
        {
            // Integer Range excludes the maximum, so values 0 to 98 give 50 of 99 chances for the
            // first clip.
            if (Random.Range(0, 99) < 50)
            {
                soundSource.PlayOneShot(shot1, SoundVolume() + 0.1f);
            }
            else
            {
                soundSource.PlayOneShot(shot2, SoundVolume() + 0.1f);
            }
        }
    }

    public void PlayZombieDeathSound()
    {
        
        if (GameData.IsSoundsEnabled)
        {
            if(Random.Range(0, 99) < 50)
            {
                soundSource.PlayOneShot(zombieDeath1, SoundVolume());
            }
            else
            {
                soundSource.PlayOneShot(zombieDeath2, SoundVolume());
            }
        }
    }

    public void PlayZombieRoarSound()
    {
        if (GameData.IsSoundsEnabled)
        {
            if (Random.Range(0, 99) < 50)
            {
                soundSource.PlayOneShot(zombieRoar1, 0.25f);
            }
            else
            {
                soundSource.PlayOneShot(zombieRoar2, 0.25f);
            }
        }
    }

    public void PlayZombieSplatSound()
    {
        
        if (GameData.IsSoundsEnabled)
        {
            soundSource.PlayOneShot(zombieSplat, SoundVolume() + 0.1f);
        }
    }

    public void PlayExplosionSound()
    {
        
        if (GameData.IsSoundsEnabled)
        {
            // Adding 2 to SoundVolume gives a scale of 2.8 to 3.3, making the explosion far louder
            // than other effects.
            soundSource.PlayOneShot(explosion, SoundVolume() + 2f);
        }
    }

    public void PlayCreateBreakSound()
    {
        
        if (GameData.IsSoundsEnabled)
        {
            // Values 0 to 98 split into three bands of 33, so each crate clip is equally likely.
            int rand = Random.Range(0, 99);
            if(rand < 33)
            {
                soundSource.PlayOneShot(crateBreak1, SoundVolume() - 0.1f);
            }
            else if(rand < 66)
            {
                soundSource.PlayOneShot(crateBreak2, SoundVolume() - 0.1f);
            }
            else if(rand < 100)
            {
                soundSource.PlayOneShot(crateBreak3, SoundVolume() - 0.1f);
            }
        }
    }

    public void PlayCoinSound()
    {
        
        if (GameData.IsSoundsEnabled)
        {
            // Range(1, 100) yields 1 to 99, so the first coin clip gets 50 of 99 chances.
            if (Random.Range(1, 100) <= 50)
            {
                soundSource.PlayOneShot(coin1);
            }
            else
            {
                soundSource.PlayOneShot(coin2);
            }
        }
    }

    /// <summary>
    /// The same pitch goes to both sources so music and effects shift together.
    /// </summary>
    public void SetPitch(float pitch)
    {
        if (soundSource != null)
        {
            soundSource.pitch = pitch;
            musicSource.pitch = pitch;
        }
    }

    /// <summary>
    /// Float Range includes both ends, giving a volume scale between 0.8 and 1.3.
    /// </summary>
    private float SoundVolume()
    {
        return Random.Range(0.8f, 1.3f);
    }
    #endregion
}
