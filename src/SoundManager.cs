/*
 * Plays named sound effects through AudioSources on one GameObject, keyed by integer id. The first
 * instance to run Awake becomes the one returned by GetInstance. PlayAudio gets or adds the source
 * for an id and plays a clip loaded from Resources under Audio/, but only when the sound_effect
 * preference is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SoundManager : MonoBehaviour
{
    // source types
    public const int AUDIO_SOURCE_CONCAT = 1;
    /// <summary>
    /// Several ids coincide: 1 for concat, draw and deal cards, and 5 and 6 likewise. Ids that
    /// coincide share one AudioSource, so a new clip replaces the one playing.
    /// </summary>
    public const int AUDIO_SOURCE_DRAW = 1;
    public const int AUDIO_SOURCE_MAGIC_STICK = 3;
    public const int AUDIO_SOURCE_COLLECT = 4;
    public const int AUDIO_SOURCE_BUTTON_CLICKED_1 = 5;
    public const int AUDIO_SOURCE_AUTO_COLLECT = 6;
    public const int AUDIO_SOURCE_DEAL_CARDS = 1;
    public const int AUDIO_SOURCE_DIALOG_GAME_RESULT = 5;
    public const int AUDIO_SOURCE_CELEBRATE_FIREWORK = 6;
    public const int AUDIO_SOURCE_AUTO_MOVE_FAIL = 6;
    
    // clips types
    public const string AUDIO_CLIP_CONCAT = "concat&draw";
    public const string AUDIO_CLIP_DRAW = "concat&draw";
    public const string AUDIO_CLIP_MAGIC_STICK = "magic_stick";
    public const string AUDIO_CLIP_COLLECT = "score_collect_";
    public const string AUDIO_CLIP_BUTTON_CLICKED_1 = "btn_game&btn_settings";
    public const string AUDIO_CLIP_AUTO_COLLECT = "auto_collect";
    public const string AUDIO_CLIP_DEAL_CARDS = "deal_cards";
    public const string AUDIO_CLIP_DIALOG_GAME_RESULT = "dialog_show_game_result";
    public const string AUDIO_CLIP_CELEBRATE_FIREWORK = "firework";
    public const string AUDIO_CLIP_AUTO_MOVE_FAIL = "auto_move_fail";

    private static SoundManager sInstance = null;
    
    /// <summary>
    /// Maps each source id to the AudioSource component created for it on this GameObject.
    /// </summary>
    private Dictionary<int, AudioSource> mAudioSources = new Dictionary<int, AudioSource>();

    // Use this for initialization
    void Awake()
    {
        // A later instance removes only its own component, leaving its GameObject in place.
        if (sInstance == null)
        {
            sInstance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        // Destroys each AudioSource this manager handed out, so none outlive it.
        foreach (KeyValuePair<int, AudioSource> entry in mAudioSources)
        {
            Destroy(entry.Value);
        }
        
        // clear reference to audio sources
        mAudioSources.Clear();
    }

    // assume all id is unique, pre-created if necessary
    public AudioSource GetOrCreateAudioSource(int sourceId)
    {
        AudioSource audioSource;
        if (!mAudioSources.TryGetValue(sourceId, out audioSource))
        {
            // create new one and put it to the queue
            // bug fix for Unity 4.3.3f1
            // http://forum.unity3d.com/threads/fix-for-the-bug-addcomponent-causes-getcomponent-to-be-unable-to-find-any-still-to-be-added-component.232074/
            gameObject.AddComponent<AudioSource>();
            
            // does not support GetComponentAtIndex in Unity 4.3.3f1
            var audioSources = gameObject.GetComponents<AudioSource>();
            foreach (var aAudioSource in audioSources)
            {
                // Takes the first AudioSource on the object that is not yet mapped to an id. If
                // the object already had an unmapped one, that source is chosen instead of the one
                // just added.
                if (!mAudioSources.ContainsValue(aAudioSource))
                {
                    audioSource = aAudioSource;
                    break;
                }
            }

            mAudioSources.Add(sourceId, audioSource); // memorize it
        }

        return audioSource;
    }
    
    public void PlayAudio(int sourceId, string audioClip)
    {
        PlayAudio(sourceId, audioClip, 1.0f, false);
    }

    public void PlayAudio(int sourceId, string audioClip, bool isLoop)
    {
        PlayAudio(sourceId, audioClip, 1.0f, isLoop);
    }

    public void PlayAudio(int sourceId, string audioClip, float volumn, bool isLoop)
    {
        // When the preference is off nothing happens, and no AudioSource is created for the id.
        if (Prefs.Instance.GetBool("sound_effect"))
        {
            AudioSource audioSource = GetOrCreateAudioSource(sourceId);
            // The clip is loaded again on every call. A later PlayAudio on the same id swaps its
            // clip, volume and loop flag.
            audioSource.clip = LoadAudioClip(audioClip);
            audioSource.volume = volumn;
            audioSource.loop = isLoop;
            audioSource.Play();
        }
    }

    public void StopAudio(int sourceId)
    {
        AudioSource audioSource;
        // Unknown ids are ignored; no source is created just to stop it.
        if (mAudioSources.TryGetValue(sourceId, out audioSource))
        {
            audioSource.Stop();
        }
    }

    public static SoundManager GetInstance()
    {
        // Null until some SoundManager has run Awake.
        return sInstance;
    }

    private static AudioClip LoadAudioClip(string clip)
    {
        return Resources.Load<AudioClip>("Audio/" + clip);
    }
}
