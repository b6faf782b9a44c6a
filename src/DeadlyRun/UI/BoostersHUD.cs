/*
 * When the HUD starts, a tip appears if the chest holds no booster with a count above zero, unless
 * the current game mode grants infinite boosters.
 */
using System.Linq;
using DeadlyRun.Core.Players.Boosters;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game.UI;
using DeadlyRun.UI.Game;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI
{
    public class BoostersHud : Hud
    {
        [EditorAssigned, SerializeField]
        private Text noBoostersTip;

        [UsedImplicitly]
        new public void Start()
        {
            var hasBooster = Inventory
                .Chest
                .Boosters
                .Any(tuple => tuple.Second > 0);

            // The tip is only switched on here, never hidden.
            if(!hasBooster
               && !GameSceneController.Instance.GameMode.InfinteBoosters)
                noBoostersTip.gameObject.SetActive(true);
        }
    }
}
