/*
 * Shows the local player's race place as a big number and refreshes it when the place changes.
 * Start waits until the scene controller reports a local player, then shows the first place with
 * both flags false; Update polls the race each frame and passes true flags only on a change.
 */
using System.Collections;
using DeadlyRun.Game;
using DeadlyRun.Game.Players;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Game;
using JetBrains.Annotations;
using UnityEngine;

public class CurrentPlaceIndicator : MonoBehaviour
{
    [SerializeField] private BigNumberForPlace bigNumber;

    private PlayerController myPlayer;
    private GameSceneController controller;
    private Race race;
    private int currentPlace;

    [UsedImplicitly]
    IEnumerator Start()
    {
        controller = FindObjectOfType<GameSceneController>();
        while (!myPlayer)
        {
            myPlayer = controller.LocalPlayer;
            yield return null;
        }

        race = controller.Race;
        currentPlace = race.GetCurrentPlaceOf(myPlayer);

        bigNumber.SetNumber(currentPlace, false, false);
    }

    [UsedImplicitly]
    void Update()
    {
        // A level that hides places removes both the number and this indicator.
        if ((FindObjectOfType<LevelSpecificParams>()?.ShouldNotShowPlace ?? false))
        {
            Destroy(bigNumber.gameObject);
            Destroy(gameObject);
            return;
        }

        // Update can run while Start is still waiting for the player, so the race is fetched here
        // and the frame is skipped.
        if (race == null)
        {
            race = controller.Race;
            return;
        }

        var newPlace = race.GetCurrentPlaceOf(controller.LocalPlayer);
        if (newPlace != currentPlace)
        {
            currentPlace = newPlace;
            bigNumber.SetNumber(currentPlace, true, true);
        }
    }
}
