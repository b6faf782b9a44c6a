/*
 * Plays a UFO's sound sequence: a start sound, then a looping hum that fades in. The hum fades out
 * when the UFO catches something or leaves, while the matching one-shot sound plays.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

using Random = UnityEngine.Random;

public class UfoSound : MonoBehaviour
{
    [CanBeNull, UsedImplicitly, SerializeField, EditorAssigned]
    private AudioSource startSound;
    [UsedImplicitly, SerializeField, CanBeNull, EditorAssigned]
    private AudioSource continuousSound;
    [CanBeNull, UsedImplicitly, SerializeField, EditorAssigned]
    private AudioSource catchSound;
    [CanBeNull, UsedImplicitly, SerializeField, EditorAssigned]
    private AudioSource awaySound;

    public void PlayStart()
    {
        startSound.Play();
        // The hum starts 2.1 s after the start sound. Its fade from 0 to the configured volume is
        // delayed by the same amount, so the fade begins when the hum becomes audible.
        var delay = 2.1f;
        // The editor-set volume is captured as the fade-in target before it is animated.
        var volume = continuousSound.volume;
        DOVirtual.Float(0f, volume, 0.5f, value => continuousSound.volume = value).SetDelay(delay);
        continuousSound.PlayDelayed(delay);
    }

    public void PlayCatch()
    {
        // Fades the hum to silence over 0.3 s while the catch sound plays.
        DOVirtual.Float(continuousSound.volume, 0f, 0.3f, value => continuousSound.volume = value);
        catchSound.Play();
    }

    public void PlayAway()
    {
        // Uses the same 0.3 s fade as PlayCatch, but plays the away sound instead.
        DOVirtual.Float(continuousSound.volume, 0f, 0.3f, value => continuousSound.volume = value);
        awaySound.Play();
    }
}
