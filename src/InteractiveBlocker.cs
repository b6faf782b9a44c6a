/*
 * Turns a shared Image on or off from anywhere to block input; the Image from the last Awake is
 * used, and calls do nothing without one.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class InteractiveBlocker : MonoBehaviour
{
    static Image image;

    [UsedImplicitly]
    private void Awake()
    {
        image = GetComponent<Image>();
    }


    public static void Block()
    {
        if (image)
            image.enabled = true;
    }

    public static void Unblock()
    {
        if (image)
            image.enabled = false;
    }
}
