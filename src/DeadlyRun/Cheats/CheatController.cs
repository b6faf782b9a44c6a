/*
 * Debug actions that change the saved profile or the menu flow. The reset actions edit PlayerPrefs
 * or the tutorial state and then call AppController.SoftReset, mostly after a short DOTween delay.
 * The other actions add or remove keys, tickets, experience, coins and teeth, unlock all clothes
 * or overwrite the daily reward date, tagging each currency change with the Cheat analytics source
 * and "_" where a string is needed.
 */
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace DeadlyRun.Cheats
{
    public class CheatController : MonoBehaviour
    {
        [UsedImplicitly]
        public void ResetProfile()
        {
            // Deletes every PlayerPrefs key, the save version key included, then soft-resets at
            // once; the other reset actions wait before SoftReset.
            PlayerPrefs.DeleteAll();
            AppController.SoftReset();
        }

        [UsedImplicitly]
        void Start()
        {
        }

        [UsedImplicitly]
        public void Tutorial()
        {
            // The tutorial race flag is set on the menu state machine first, so it is already in
            // place when the level loads half a second later.
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetTutorialRace(true);
            DOVirtual.DelayedCall(.5f, () => MenuSceneController.Instance.LoadTutorialLevel("Level0-d"));
        }

        public void Test()
        {
            var to = "contact@mail.example";
            var subject = "The Council for the Advancement of the Deadly Run";
            var body = "Is it true that the game made a real zombies?";

            // Subject and body go through Uri.EscapeDataString so spaces and punctuation stay
            // intact inside the mailto query; the address is appended as is.
            Application.OpenURL("mailto:" + to + "?subject=" + System.Uri.EscapeDataString(subject) + "&body=" + System.Uri.EscapeDataString(body));
        }
        [UsedImplicitly]
        public void RenewUITutorial()
        {
            Core.Players.Profile.Tutorial.ResetUITutorial();
            // SoftReset waits one second after the tutorial state changes.
            DOVirtual.DelayedCall(1f, () => AppController.SoftReset());
        }
        [UsedImplicitly]
        public void CompleteUITutorial()
        {
            Core.Players.Profile.Tutorial.CompleteUITutorial();
            DOVirtual.DelayedCall(1f, () => AppController.SoftReset());
        }
        
        [UsedImplicitly]
        public void ResetProfileWithoutTutorial()
        {
            PlayerPrefs.DeleteAll();
            // Unlike ResetProfile, the wipe keeps one key: the save version key is written back at
            // once with the current SavesVersion.
            PlayerPrefs.SetInt(Core.Players.Saves.LocalSaver.VersionKey, Core.Players.Saves.LocalSaver.SavesVersion);
            DOVirtual.DelayedCall(.1f, () => AppController.SoftReset());
        }
        [UsedImplicitly]
        public void AddKey()
        {
            Core.Players.Profile.Inventory.AddKeys(1, Analytics.CurrencyItemType.Cheat);
        }
        [UsedImplicitly]
        public void RemoveKey()
        {
            // Removal happens only while Keys is above zero, so this action never takes the count
            // below zero.
            if (Core.Players.Profile.Inventory.Keys > 0)
                Core.Players.Profile.Inventory.RemoveKey(Analytics.CurrencyItemType.Cheat);
        }
        [UsedImplicitly]
        public void AddTicket()
        {
            Core.Players.Profile.Inventory.AddTicket(Analytics.CurrencyItemType.Cheat, "_");
        }
        [UsedImplicitly]
        public void RemoveTicket()
        {
            // No count check is made here, unlike RemoveKey.
            Core.Players.Profile.Inventory.SpendTicket(Analytics.CurrencyItemType.Cheat, "_");
        }
        [UsedImplicitly]
        public void AddExp(int amount)
        {
            Core.Players.Profile.Level.AddExp(amount, Analytics.CurrencyItemType.Cheat);
        }
        [UsedImplicitly]
        public void AddCoins(int amount)
        {
            Core.Players.Profile.Wallet.AddCurrency(Game.Players.Wallet.CurrencyType.CoinZ, amount, Analytics.CurrencyItemType.Cheat, "_");
        }
        [UsedImplicitly]
        public void AddTeeth(int amount)
        {
            Core.Players.Profile.Wallet.AddCurrency(Game.Players.Wallet.CurrencyType.Teeth, amount, Analytics.CurrencyItemType.Cheat, "_");
        }
        [UsedImplicitly]
        public void UnblockAllClothes()
        {
            Core.Players.Profile.Inventory.UnblockAll();
        }
        [UsedImplicitly]
        public void ResetDailyReward()
        {
            // Stores the literal "TMP" as the last daily reward date.
            Core.Players.Profile.Inventory.UpdateLastDailyRewardDate("TMP");
        }
    }
}
