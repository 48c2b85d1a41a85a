using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the music players that are playing, so a group transition knows what to fade out.
/// </summary>
public class SemitoneHandler : MonoBehaviour
{
    public static SemitoneHandler Instance;

    public List<SemitoneVariationPlayer> ActivePlayers = new List<SemitoneVariationPlayer>();

    void Awake()
    {
        Instance = this;
    }
}
