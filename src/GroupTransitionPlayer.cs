/*
 * Crossfades music from the semitone players that are currently active to a configured group.
 * TransitionToGroup compares the handler's active players with the group in both directions. It
 * then runs two coroutines side by side. One ramps the outgoing players' volume down to zero over
 * the fade-out time and stops them. The other waits a delay, starts the incoming players looping
 * and ramps them up to full volume. Players that are both active and in the group are neither
 * stopped nor restarted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroupTransitionPlayer : MonoBehaviour
{
    #region Inspector Variables

    /// <summary>
    /// The target group; membership here and against the active set is checked by reference
    /// equality.
    /// </summary>
    [SerializeField] private SemitoneVariationPlayer[] _semitonePlayers;
    /// <summary>
    /// When set, outgoing players are flagged as not playing as soon as the fade starts instead of
    /// only when it ends.
    /// </summary>
    [SerializeField] private bool _onTransitionStopNewSemitones;
    [SerializeField] private float _fadeOutTime;
    /// <summary>
    /// Seconds to wait before incoming players start, counted from the same moment as the fade-out,
    /// so a value below _fadeOutTime makes the two fades overlap.
    /// </summary>
    [SerializeField] private float _fadeInAfter;
    [SerializeField] private float _fadeInTime;

    #endregion Inspector Variables

    #region Public Methods

    [ContextMenu("Transition To")]
    public void TransitionToGroup()
    {
        // Fade out all semitones in active players not in our group
        
		List<SemitoneVariationPlayer> playersToStop = new List<SemitoneVariationPlayer>();
        // A nested scan: with n active players and m group players this makes n×m comparisons for
        // each of the two lists.
        foreach (SemitoneVariationPlayer player in SemitoneHandler.Instance.ActivePlayers)
        {
            bool inGroup = false;
            foreach (SemitoneVariationPlayer semiPlayer in _semitonePlayers)
            {
                inGroup |= (player == semiPlayer);
            }
            if (!inGroup)
            {
                playersToStop.Add(player);
            }
        }
        StartCoroutine(FadeOutPlayers(playersToStop));
        
		// Fade in all semitone clips in our group
        List<SemitoneVariationPlayer> playersToStart = new List<SemitoneVariationPlayer>();
        foreach (SemitoneVariationPlayer semitonePlayer in _semitonePlayers)
        {
            bool active = false;
            foreach (SemitoneVariationPlayer activePlayer in SemitoneHandler.Instance.ActivePlayers)
            {
                active |= (semitonePlayer == activePlayer);
            }
            if (!active)
            {
                playersToStart.Add(semitonePlayer);
            }
        }
        StartCoroutine(FadeInClips(playersToStart));
    }

    #endregion Public Methods

    #region Private Methods

    private IEnumerator FadeOutPlayers(List<SemitoneVariationPlayer> playersToStop)
    {
        // First set up for the transition
        if (_onTransitionStopNewSemitones)
        {
            foreach (SemitoneVariationPlayer player in playersToStop)
            {
                player.IsPlaying = false;
            }
        }

        float timeElapsed = 0.0f;
        while (timeElapsed < _fadeOutTime)
        {
            // Advances once per physics step by the fixed timestep. With _fadeOutTime 1 and
            // fixedDeltaTime 0.02, volume falls by 0.02 per step over 50 steps.
            yield return new WaitForFixedUpdate();
            timeElapsed += Time.fixedDeltaTime;

            // The clamp keeps volume within 0..1 when the last step overshoots the fade time; a
            // fade time of zero skips the loop entirely.
            float volume = 1.0f - Mathf.Clamp(timeElapsed / _fadeOutTime, 0.0f, 1.0f);
            foreach (SemitoneVariationPlayer player in playersToStop)
            {
                player.Volume = volume;
            }
        }

        // Runs after the loop so every outgoing player ends at exactly zero and stopped, even when
        // the loop never ran.
        foreach (SemitoneVariationPlayer player in playersToStop)
        {
            player.Volume = 0.0f;
            player.IsPlaying = false;
            player.Stop();
        }
    }

    private IEnumerator FadeInClips(List<SemitoneVariationPlayer> playersToStart)
    {
        // First wait and then set up for transition
        yield return new WaitForSeconds(_fadeInAfter);

        foreach (SemitoneVariationPlayer player in playersToStart)
        {
            // Looping starts before the ramp; the first volume is only set after the next fixed
            // update.
            player.LoopClip();
        }

        float timeElapsed = 0.0f;
        while (timeElapsed < _fadeInTime)
        {
            yield return new WaitForFixedUpdate();
            timeElapsed += Time.fixedDeltaTime;

            float volume = Mathf.Clamp(timeElapsed / _fadeInTime, 0.0f, 1.0f);
            foreach (SemitoneVariationPlayer player in playersToStart)
            {
                player.Volume = volume;
            }
        }

        // Pins full volume after the ramp, which also covers a zero fade-in time.
        foreach (SemitoneVariationPlayer player in playersToStart)
        {
            player.Volume = 1.0f;
        }
    }

    #endregion Private Methods
}
