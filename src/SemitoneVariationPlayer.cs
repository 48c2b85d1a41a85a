using UnityEngine;

/// <summary>
/// One music layer: loops its clip on its source until stopped.
/// </summary>
public class SemitoneVariationPlayer : MonoBehaviour
{
    public AudioSource source;
    public AudioClip clip;

    bool isPlaying;

    public float Volume
    {
        get { return source.volume; }
        set { source.volume = value; }
    }

    /// <summary>While false the layer starts no new pass of its clip (the one playing runs out).</summary>
    public bool IsPlaying
    {
        get { return isPlaying; }
        set
        {
            isPlaying = value;
            source.loop = value;
        }
    }

    /// <summary>Starts looping from silence; the group transition raises the volume.</summary>
    public void LoopClip()
    {
        source.clip = clip;
        Volume = 0f;
        IsPlaying = true;
        if (!source.isPlaying)
            source.Play();
        if (!SemitoneHandler.Instance.ActivePlayers.Contains(this))
            SemitoneHandler.Instance.ActivePlayers.Add(this);
    }

    public void Stop()
    {
        IsPlaying = false;
        source.Stop();
        SemitoneHandler.Instance.ActivePlayers.Remove(this);
    }
}
