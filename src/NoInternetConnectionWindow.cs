/*
 * Soft-resets the app when the internet connection comes back, with the handler attached to a
 * static AppConfig event on Start and detached on destroy.
 */
using DeadlyRun;
using UnityEngine;

public class NoInternetConnectionWindow : MonoBehaviour
{

    private void Start()
    {
        AppConfig.InternetStatusChanged += OnInternetStatusChanged;
    }

    private void OnInternetStatusChanged(bool connected)
    {
        if (connected)
        {
            AppController.SoftReset();
        }
    }

    private void OnDestroy()
    {
        AppConfig.InternetStatusChanged -= OnInternetStatusChanged;
    }

}
