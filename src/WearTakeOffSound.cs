/*
 * Plays the wear or take-off sound on request, doing nothing when that source is not assigned.
 */
using JetBrains.Annotations;
using UnityEngine;

public class WearTakeOffSound : MonoBehaviour
{
    [CanBeNull, UsedImplicitly, SerializeField, EditorAssigned]
    private AudioSource wearSound;
    [CanBeNull, UsedImplicitly, SerializeField, EditorAssigned]
    private AudioSource takeOffSound;


    private bool playedIncoming;

    public void PlayWear()
    {
        if (wearSound != null) wearSound.Play();
    }

    public void PlayTakeOff()
    {
        if (takeOffSound != null) takeOffSound.Play();
    }
}
