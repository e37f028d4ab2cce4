/*
 * Plays UI sound effects and background music through a pair of AudioSources that survive scene
 * loads. Music changes run through one fade coroutine at a time: the playing track fades out, and
 * the new clip is loaded from Resources and faded up to the volume in Settings. When music stops
 * on its own, Update schedules a replay of the same clip, which playBGM or stopBGM can cancel
 * through isWaitingDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;
    public AudioSource sfxSource;
    public AudioSource musicSource;

    public AudioClip mouseOver;
    public AudioClip mouseClick;

    private Coroutine fadeCor;

    public float fadeTime = 2f;

    /// <summary>
    /// True while a delayed replay is pending; delayedBGM plays only if this is still set after its
    /// wait.
    /// </summary>
    public bool isWaitingDelay = false;
    /// <summary>
    /// Time before which Update skips its check, which spaces replay attempts at least 10 seconds
    /// apart.
    /// </summary>
    float delayCooldown = 0f;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (Time.time < delayCooldown)
        {
            return;
        }

        if (!musicSource.isPlaying && !isWaitingDelay)
        {
            
            // With no clip there is nothing to replay, so the check just waits another 10 seconds.
            if(musicSource.clip == null)
            {
                delayCooldown = Time.time + 10f;
                return;
            }
                
            // Rebuilds the resource path on the assumption that the clip lives under Music/ with
            // its asset name.
            string tempMusic = ("Music/" + musicSource.clip.name).Trim();
            Debug.Log(tempMusic);
            StartCoroutine(delayedBGM(tempMusic));
            isWaitingDelay = true;
            delayCooldown = Time.time + 10f;
        }
    }

    public void playSFX(string name)
    {
        AudioClip sfx = (AudioClip)Resources.Load(name, typeof(AudioClip));
        if (sfx == null)
        {
            Debug.Log("NET SFX: " + name);
        }

        // While DialogueManager reports isBGPlaying, effects wait 1.2 seconds before sounding.
        if (DialogueManager.instance.isBGPlaying)
        {
            StartCoroutine(delayedSFX(sfx));
        }
        else
        {
            sfxSource.PlayOneShot(sfx);
        }
    }

    IEnumerator delayedSFX(AudioClip clip,float time = 1.2f)
    {
        yield return new WaitForSeconds(time);
        sfxSource.PlayOneShot(clip);
        yield return null;
    }

    IEnumerator delayedBGM(string clip, float time = 3f)
    {
        yield return new WaitForSeconds(time);
        // The replay is skipped if playBGM or stopBGM cleared the flag, or if music started,
        // during the 3-second wait.
        if (isWaitingDelay && !musicSource.isPlaying)
        {
            playBGM(clip);
        }
        yield return null;
    }
    public void playBGM(string name)
    {
        // Stopping the old fade first means only one coroutine ever changes the musicSource
        // volume.
        if (fadeCor != null)
        {
            StopCoroutine(fadeCor);
        }

        fadeCor = StartCoroutine(fade(true, name));
        isWaitingDelay = false;
    }

    public void stopBGM()
    {
        if (fadeCor != null)
        {
            StopCoroutine(fadeCor);
        }

        fadeCor = StartCoroutine(fade(false));
        // Cancels any pending automatic replay, so the stopped music stays stopped.
        isWaitingDelay = false;
    }

    public void stopSFX()
    {
        sfxSource.Stop();
    }

    public void playMouseOver()
    {
        sfxSource.PlayOneShot(mouseOver);
    }

    public void playMouseClick()
    {
        sfxSource.PlayOneShot(mouseClick);
    }

    private IEnumerator fade(bool play, string name = "")
    {
        float elapsed = 0f;

        if (play)
        {
            if (musicSource.isPlaying)
            {
                // The rate is set so the current volume reaches about 0 in fadeTime: e.g. 0.8 over
                // 2 s drops 0.4 per second.
                float fadeOutStep = musicSource.volume / fadeTime;
                //fade out
                while (elapsed < fadeTime)
                {
                    musicSource.volume -= fadeOutStep * Time.deltaTime;
                    elapsed += Time.deltaTime;
                    yield return null;
                }
                musicSource.Stop();
            }

            musicSource.volume = 0f;
            //fade in            
            elapsed = 0f;

            AudioClip bgm = (AudioClip)Resources.Load(name, typeof(AudioClip));
            if (bgm == null)
            {
                Debug.Log("NET MUSIC: " + name);
            }

            // The requested name is recorded even when loading failed.
            DialogueManager.instance.currentBGM = name;
            musicSource.clip = bgm;
            musicSource.Play();
            float step = Settings.instance().vBGM / fadeTime;
            while (elapsed < fadeTime)
            {
                musicSource.volume += step * Time.deltaTime;
                elapsed += Time.deltaTime;
                yield return null;
            }
            // Sets the exact target, since the summed deltaTime steps can over- or undershoot it.
            musicSource.volume = Settings.instance().vBGM;
        }
        else
        {
            //fade out
            float step = musicSource.volume / fadeTime;
            while (elapsed < fadeTime)
            {
                musicSource.volume -= step * Time.deltaTime;
                elapsed += Time.deltaTime;
                yield return null;
            }
            musicSource.Stop();
            // With no clip left, Update has nothing to replay.
            musicSource.clip = null;
            musicSource.volume = Settings.instance().vBGM;
        }
        yield return null;
    }
}
