/*
 * Plays named sound effects and looping music through static calls that forward to the single
 * instance stored in Awake, and keeps a saved on/off sound flag. Initialize must run before the
 * static helpers that read the flag, because it creates that flag, adds the looping AudioSource
 * and starts the menu theme. Effects are looked up by clip name in gameSounds and played on a pool
 * of child AudioSources. The pool grows only when every pooled source is busy. Music is looked up
 * in gameMusics and played on the manager's own looping source.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour, IInitializer
{
    /// <summary>
    /// Created in Initialize, so IsUsingSound and SwitchUseSound need Initialize to have run first.
    /// </summary>
    private static BoolUserData useSound;

    public AudioClip[] gameSounds;
    public AudioClip[] gameMusics;

    /// <summary>
    /// Set in Awake, and every static Play and SetMusicVolume call goes through it.
    /// </summary>
    private static SoundManager instance;

    private string status = "waiting";

    /// <summary>
    /// Effect sources on child objects, grown only by GetFreeSound.
    /// </summary>
    private List<AudioSource> audioSourceList = new List<AudioSource>();

    public static void PlayExplosion()
    {
        instance.playSound("Explosion");
    }

    public static void PlayJewel()
    {
        instance.playSound("Diamond");
    }

    public static void PlayClick()
    {
        instance.playSound("Click");
    }

    public static void PlayNewHighscore()
    {
        instance.playSound("NewHighScore");
    }

    public static void PlayPastFriendScore()
    {
        instance.playSound("PastHighScore");
    }

    public static void PlayCheckPoint()
    {
        instance.playSound("CheckPoint");
    }

    public static void PlayNewBalloon()
    {
        instance.playSound("NewBalloon");
    }

    public static void PlayLoopTheme(string themeName)
    {
        instance.PlayLoop(themeName);
    }

    public static bool IsUsingSound()
    {
        return useSound.GetValue();
    }

    /// <summary>
    /// Flips the stored flag and mutes or unmutes everything through the global AudioListener
    /// volume, so music and effects follow the same switch.
    /// </summary>
    public static void SwitchUseSound()
    {
        bool soundOn = useSound.GetValue();
        soundOn = !soundOn;
        useSound.SetValue(soundOn);
        if (soundOn == true)
        {
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }
    }

    public string GetName()
    {
        return "SoundManager";
    }

    public string GetStatus()
    {
        return status;
    }

    public void Initialize(System.Action<bool> success)
    {
        useSound = new BoolUserData("useSound", true);
        if (useSound.GetValue() == false)
        {
            AudioListener.volume = 0;
        }
        // This is the looping music source; effect sources live on child objects, so GetComponent
        // on this object finds this one.
        gameObject.AddComponent<AudioSource>().loop = true;
        SoundManager.PlayLoopTheme("MenuTheme");
        status = "success";
        success(true);
    }

    public static void SetMusicVolume(float volume)
    {
        // Changes only the music source, not the pooled effect sources.
        instance.GetComponent<AudioSource>().volume = volume;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    public void PlayLoop(string loopName)
    {
        // A name with no matching clip leaves the current music playing unchanged.
        foreach (AudioClip clip in gameMusics)
        {
            if (clip.name == loopName)
            {
                GetComponent<AudioSource>().clip = clip;
                GetComponent<AudioSource>().Play();
                return;
            }
        }
    }

    public void playSound(string clipName)
    {
        // Unknown names play nothing, and the first clip with a matching name wins.
        foreach (AudioClip clip in gameSounds)
        {
            if (clip.name == clipName)
            {
                AudioSource audioSource = GetFreeSound();
                audioSource.clip = clip;
                audioSource.Play();
                return;
            }
        }
    }

    private AudioSource GetFreeSound()
    {
        // Reuse the first idle source; only when all are playing (for example three overlapping
        // effects with three pooled sources) is a fourth one created.
        for (int i = 0; i < audioSourceList.Count; i++)
        {
            if (audioSourceList[i].isPlaying == false)
            {
                return audioSourceList[i];
            }
        }

        GameObject go = new GameObject();
        go.transform.parent = gameObject.transform;
        go.name = "SOUND";
        AudioSource audioSource = go.AddComponent<AudioSource>();
        audioSourceList.Add(audioSource);
        return audioSource;
    }

    void Update()
    {

    }
}
