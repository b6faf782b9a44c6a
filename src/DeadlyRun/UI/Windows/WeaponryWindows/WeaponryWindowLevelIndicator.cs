/*
 * Label showing the level name of an active foreign lobby. Start hides it when there is no active
 * foreign lobby. Otherwise it subscribes SetLevelText to the lobby's level name changes, and
 * OnDestroy unsubscribes.
 */
using DeadlyRun.PlayFabIntegration.Lobby;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.WeaponryWindows
{
    public class WeaponryWindowLevelIndicator : MonoBehaviour
    {
        [SerializeField] 
        private Text LevelText;

        [UsedImplicitly]
        private void Start()
        {
            // With no active foreign lobby, the indicator deactivates itself and never subscribes,
            // so it stays hidden.
            if (PlayFabLobbyController.Instance.Foreign == null || !PlayFabLobbyController.Instance.Foreign.IsActive)
            {
                gameObject.SetActive(false);
            }
            else
            {
                PlayFabLobbyController.Instance.Foreign.OnCloudLevelNameChanged += SetLevelText;
            }
        }

        /// <summary>
        /// Prefixes the name, so "Desert" gives "Level: Desert". It reactivates the object and
        /// writes the text only when this differs from the current text, so repeated identical
        /// names do nothing.
        /// </summary>
        public void SetLevelText(string levelName)
        {
            string newText = "Level: " + levelName;
            if (LevelText.text != newText)
            {
                gameObject.SetActive(true);
                LevelText.text = newText;
            }
        }
        
        [UsedImplicitly]
        private void OnDestroy()
        {
            // The lobby controller or its foreign lobby may already be gone at teardown; then
            // there is nothing to unsubscribe from.
            if (PlayFabLobbyController.Instance == null || PlayFabLobbyController.Instance.Foreign == null)
            {
                return;
            }
            PlayFabLobbyController.Instance.Foreign.OnCloudLevelNameChanged -= SetLevelText;
        }
    }
}
