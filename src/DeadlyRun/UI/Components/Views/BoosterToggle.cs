/*
 * Represents one booster slot that the player can spend before a run. Start reads how many of this
 * booster the chest holds and shows the booster's name and first effect. With none owned and
 * boosters not infinite, it greys out. Otherwise it becomes active and places a potion icon. A
 * click on an active toggle empties the potion, applies the booster to the local player values and
 * uses one from the chest unless boosters are infinite. The active flag is set only in Start, so
 * each toggle fires at most once.
 */
namespace DeadlyRun.UI.Components.Views
{
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;
    using Analytics;
    using Core.Players;
    using Core.Players.Boosters;
    using DeadlyRun.Game.Players.Rewards;
    using DeadlyRun.Menu.Controllers;
    using DeadlyRun.Game.Players.Modifiers;
    using DeadlyRun.Tools;
    using DeadlyRun.UI.Game;
    using Utils;

    public class BoosterToggle : MonoBehaviour
    {
        [UnityEngine.SerializeField] [JetBrains.Annotations.EditorAssigned]
        private BoosterType boosterType;

        [SerializeField, EditorAssigned]
        private Transform viewParent;
        
        [JetBrains.Annotations.EditorAssignedAttribute, UnityEngine.SerializeField]
        private Text boosterName;

        [JetBrains.Annotations.EditorAssignedAttribute, UnityEngine.SerializeField]
        private Text effect;

        [UnityEngine.SerializeField, JetBrains.Annotations.EditorAssigned]
        private GameObject greyBottle;

        [UnityEngine.SerializeField, JetBrains.Annotations.EditorAssigned]
        private Color disabledColor;

        private bool active;

        private PotionView view;
        
        private Booster booster;
        
        [UsedImplicitly]
        public void Start()
        {
            var amount = Profile.Inventory.Chest.GetBoosterAmounts(boosterType);

            boosterName.gameObject.SetActive(true);
            boosterName.text = boosterType.ToString();

            effect.gameObject.SetActive(true);
            booster = Booster.CreateByType(boosterType);
            // Only the first effect's formatted value is shown, so every booster type needs at
            // least one effect.
            effect.text = booster.Effects[0].FormattedValue;

            // Both conditions must hold to grey out. With zero owned in an infinite-booster mode,
            // the toggle is still active.
            if (amount == 0 && !MenuSceneController.Instance.GameMode.InfinteBoosters)
            {
                greyBottle.SetActive(true);
                boosterName.color = effect.color = disabledColor;
            }
            else
            {
                active = true;
                view = Icons.GetBoosterView(boosterType);
                // Passing false keeps the icon's local layout relative to the new parent. Making
                // it the first sibling draws it behind the slot's other children.
                view.transform.SetParent(viewParent, false);
                view.transform.SetAsFirstSibling();
                boosterName.color = effect.color = Color.white;
            }
        }

        [UsedImplicitly]
        public void OnClick()
        {
            if (!active)
            {
                return;
            }

            // Cleared before any work, so later clicks return early and the booster cannot be
            // applied twice.
            active = false;
            view.Empty();
            var modifiers = Profile.LocalPlayerValues;
            modifiers.ActivateBooster(booster);

            if (!MenuSceneController.Instance.GameMode.InfinteBoosters)
            {
                // Instance can be null here, and then the check is false and None is passed. Only
                // an arena game mode spends with the Event currency type.
                var mode = GameSceneController.Instance?.GameMode is DeadlyRun.Game.ArenaMode ? CurrencyItemType.Event : CurrencyItemType.None;
                Profile.Inventory.Chest.DecrementOrRemove(boosterType, mode);
            }

            gameObject.DoPunch(1.3f, 0.2f);
        }
    }
}
