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
        wearSound.Play();
    }

    public void PlayTakeOff()
    {
        takeOffSound.Play();
    }
}
