/*
 * Button that shows the selected map name, or "Random map" when no map is selected, and opens
 * level selection when clicked unless the HUD is blocked.
 */
using DeadlyRun.PlayFabIntegration.Lobby;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class SelectMapButton : MonoBehaviour
{
    [SerializeField]
    private Text mapName;

    private string level = string.Empty;

    [UsedImplicitly]
    private void Awake()
    {
        // A selected name that contains "Level0" is cleared before the label is chosen.
        if (MenuFlowController.LevelName != null && MenuFlowController.LevelName.Contains("Level0"))
        {
            MenuFlowController.Instance.SelectLevel(null);
        }
        string mapText = string.IsNullOrEmpty(MenuFlowController.LevelName) ? "Random map" : MenuFlowController.LevelName;

        // level starts empty and mapText is never empty, so on Awake this branch always runs and
        // sends the name to the lobby.
        if (level != mapText)
        {
            level = mapText;
            mapName.text = level;
            PlayFabLobbyController.Instance.Own.UpdateLevelName(level);
        }
    }

    [UsedImplicitly]
    public void OnClick()
    {
        if (!MenuFlowController.Instance.MenuStateMachine.IsHudBlocked)
        {
            MenuFlowController.Instance.MenuStateMachine.OnSelectLevelClicked();
        }
    }
}
