/*
 * Keeps one sound player alive across scene loads: the first instance becomes the static instance,
 * and later copies destroy their own GameObject. Both play methods reuse efxSource, so a new clip
 * cuts off the one already playing.
 */
using UnityEngine;
using System;

public class SoundManager : MonoBehaviour
{
    public AudioSource efxSource;                   
    public AudioSource musicSource;                 
    public static SoundManager instance = null;     
    public bool mute = false;               


    public float lowPitchRange = 0.95f;             
    public float highPitchRange = 1.05f;            

    void Awake()
    {
        if (instance == null)
            instance = this;

        else if (instance != this)
            Destroy(gameObject);

        DontDestroyOnLoad(gameObject);
    }

    public void PlaySingle(AudioClip clip)
    {
        if (clip == null) return;
        this.efxSource.clip = clip;
        this.efxSource.Play();
    }
        
    public void RandomSfx(params AudioClip[] clips)
    {
        int randomIndex = UnityEngine.Random.Range(0, clips.Length);
        float randomPitch = UnityEngine.Random.Range(lowPitchRange, highPitchRange);

        // The random pitch stays set on efxSource, so later PlaySingle calls also play at that
        // pitch.
        this.efxSource.pitch = randomPitch;
        this.efxSource.clip = clips[randomIndex];
        efxSource.Play ();
    }
}
