using UnityEngine;

/// <summary>
/// Sound manager: sound effects, the rising unfold note and the music groups.
/// </summary>
public class SM : MonoBehaviour
{
    public static SM inst;

    public AudioSource sfxSource;
    /// <summary>Tutorial voice-overs play on their own source at their own volume.</summary>
    public AudioSource tutorialSource;
    public AudioSource unfoldSource;
    public float tutorialVolume = 0.8f;

    /// <summary>One clip per SFXType, indexed by (int)SFXType.</summary>
    public AudioClip[] sfxClips;
    public AudioClip unfoldClip;

    public GroupTransitionPlayer campaignMusic;
    public GroupTransitionPlayer dailyMusic;

    void Awake()
    {
        inst = this;
    }

    public void PlaySFX(SFXType t, bool tutorial = false)
    {
        int i = (int)t;
        AudioClip clip = sfxClips != null && i < sfxClips.Length ? sfxClips[i] : null;
        if (clip == null)
        {
            Debug.LogWarning("No clip for " + t);
            return;
        }
        if (tutorial)
        {
            tutorialSource.volume = tutorialVolume;
            tutorialSource.PlayOneShot(clip);
        }
        else
        {
            sfxSource.PlayOneShot(clip);
        }
    }

    /// <summary>Each unfold sounds a semitone higher than the one before, starting again after an octave.</summary>
    public void PlayUfold(int unfolds)
    {
        int semitone = Mathf.Max(unfolds - 1, 0) % 12;
        unfoldSource.pitch = Mathf.Pow(2f, semitone / 12f);
        unfoldSource.PlayOneShot(unfoldClip);
    }

    public void TransitionMusic(GameType type)
    {
        (type == GameType.Daily ? dailyMusic : campaignMusic).TransitionToGroup();
    }
}
