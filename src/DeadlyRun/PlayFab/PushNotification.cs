/*
 * Registers an Android device for PlayFab push notifications through Google Cloud Messaging. Init
 * attaches three static callbacks and then starts the plugin. The ready callback asks for a token,
 * and the registration callback sends that token to PlayFab. Incoming messages are only logged,
 * and a successful registration stores a flag in PlayerPrefs.
 */
using PlayFab.ClientModels;
using UnityEngine;

namespace DeadlyRun.PlayFabPush
{
    using global::PlayFab;
    using global::PlayFab.Json;

    public static class PushNotification
    {
        private const string PUSH_NOTIFICATION_REGISTRED = "PushNotificationRegistred";
        private const string GOOGLE_PROJECT_ID = "YOUR_GCM_SENDER_ID";

        public static void Init()
        {
            Debug.LogWarning("Init push notifications");
            Debug.LogWarning("Push notifications not registred");
            // The handlers are attached before PlayFabAndroidPlugin.Init runs, so they are in
            // place before the plugin can raise them.
            PlayFabGoogleCloudMessaging._RegistrationReadyCallback += OnGCMReady;
            PlayFabGoogleCloudMessaging._RegistrationCallback += OnGCMRegistration;
            PlayFabGoogleCloudMessaging._MessageCallback += MessageCallback;
            PlayFabAndroidPlugin.Init(GOOGLE_PROJECT_ID);
        }
        private static void MessageCallback(string message)
        {
            Debug.LogError("PUSH: " + message);
        }

        private static void OnGCMRegistration(string deviceToken, string error)
        {
            Debug.LogWarning("OnGCMRegistration. Device: " + deviceToken + "Error: " + error);
            // Routing is updated whenever no error is reported, even if the token turns out empty.
            if (string.IsNullOrEmpty(error))
            {
                PlayFabAndroidPlugin.UpdateRouting(false);
            }

            // PlayFab registration runs only with a non-empty token and asks PlayFab to send the
            // confirmation message as a push.
            if (!string.IsNullOrEmpty(deviceToken))
            {
                Debug.LogWarning("GCM Init Success");
                var request = new AndroidDevicePushNotificationRegistrationRequest
                {
                    DeviceToken = deviceToken,
                    SendPushNotificationConfirmation = true,
                    ConfirmationMessage = "Thanks for playing!"
                };
                PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request,
                    result =>
                    {
                        Debug.LogWarning(result);
                        // The flag is written only in the success callback, so a failed
                        // registration leaves it unset.
                        PlayerPrefs.SetInt(PUSH_NOTIFICATION_REGISTRED, 1);
                    },
                    errorRes =>
                    {
                        Debug.LogError("Error: " + errorRes);
                    });
            }
            else
            {
                Debug.LogWarning("Push Token was null or empty. " + error);
            } 
        }

        private static void OnGCMReady(bool status)
        {
            Debug.LogWarning("OnGCMReady " + status);
            // The token is requested whatever the status value is.
            PlayFabGoogleCloudMessaging.GetToken();
        }
    }
}
