/*
 * Extends the board audio library with serialized projector clips (a first pass and a loop) and an
 * array of trigger clips for the map.
 */
using UnityEngine;

public class MapAudioLibrary : BoardAudioLibrary
{
    #region Properties

    [Header("Projector Sounds")]
    [SerializeField]
    [Space(5)]
    private AudioClip projectorFirstPass;

    [SerializeField]
    private AudioClip projectorLoop;

    [Space(5)]
    [SerializeField]
    [Header("Triggers Audio")]
    private AudioClip[] triggers;

    private AudioSource projectorLoopSource;
    #endregion

    public void ReproduceTriggerClip(int audio)
    {
    }
}
