/*
 * Plays named sound clips through one AudioSource on the same object, and keeps the first instance
 * as a static entry point. Clips are looked up by key in a list set in the inspector, and the
 * AudioSource is fetched on first play or stop.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AudioClipDefinition
{
    public string? Key;
    public AudioClip? AudioClip;
}

public class AudioManager : MonoBehaviour
{
    #nullable disable
    public static AudioManager instance;

    [SerializeField] private List<AudioClipDefinition> AudioClips;
    private AudioSource audioSource;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void PlayAudio(string Key)
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        // The first definition with a matching key wins. Playing swaps the clip on the single
        // source, so a sound that is already playing is cut off.
        var audioDef = AudioClips.Where(x => x.Key == Key).FirstOrDefault();
        if (audioDef == null)
        {
            Debug.LogError("Could not find the requested audio clip " + Key);
            return;
        }
        
        audioSource.clip = audioDef.AudioClip;
        audioSource.Play();



    }

    public void StopAudio()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        audioSource.Stop();
        
    }


    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
