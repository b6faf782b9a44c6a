/*
 * Menu-level tests of the game's economy: wallet, boosters, banks, clothes, weapon slots, chests,
 * quests, race rewards and interstitial ads. Each test starts from StartMenu, optionally with a
 * setup action, and drives the UI with Do("click ...") and Reach on the menu state machine. Small
 * helpers turn a wanted control into the host's click syntax: Nth counts controls in hierarchy
 * order so a click can name the N-th clone, and Buy finds the Buy button of the bank cell that
 * shows a given icon. Many tests take a few frame steps and then call RestartToMenu, so the
 * asserts that follow check what the profile kept. Wealth sums every kind of chest reward, so a
 * single before-and-after count checks all of a chest's rewards.
 */
using System;
using System.Reflection;
using Analytics;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Core.Players.Data;
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Game.Players.Store;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Quests;
using DeadlyRun.UI;
using DeadlyRun.UI.Components.Views;
using DeadlyRun.UI.Game.Items;
using DeadlyRun.UI.States;
using DeadlyRun.UI.Windows.InventoryWindow;
using Newtonsoft.Json;
using PlayFab;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;

namespace DeadlyRun.Tests
{
    /// <summary>
    /// The wallet, banks, customize, weapon roll, chests, quests and the rewards
    /// after a race, from the first scene into MainMenu for a player past the menu tutorial.
    /// </summary>
    public class ShopTests : GameTest
    {
        private static MenuStateMachine Menu => MenuFlowController.Instance.MenuStateMachine;
        /// <summary>
        /// Read from the wallet on every access, so each read gives the current balance.
        /// </summary>
        private static int Coins => Profile.Wallet.GetAmount(CurrencyType.CoinZ);
        private static int Teeth => Profile.Wallet.GetAmount(CurrencyType.Teeth);

        private static void Next() => Do("click NextButton(Clone)");

        /// <summary>
        /// Returns the first active object of the type, or null when none exists, which the polls
        /// below rely on.
        /// </summary>
        private static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        /// <summary>
        /// N of the host's `click NAME N`: the place of the first control that matches among these, in hierarchy order.
        /// </summary>
        private static int Nth<T>(IEnumerable<T> controls, Func<T, bool> which) => controls.TakeWhile(control => !which(control)).Count() + 1;

        /// <summary>
        /// The bank's cell that shows this icon: Ticket2 is the second tickets pack, Hard1 the first teeth pack.
        /// </summary>
        private static ShopItemCell Cell(string icon) =>
            Find<BankWindow>().GetComponentsInChildren<ShopItemCell>().First(cell => cell.transform.Find(icon).gameObject.activeSelf);

        /// <summary>
        /// Only interactable Buy buttons whose parent is a ShopItemCell(Clone) are counted, so the
        /// N matches the host's numbering. If the cell showing Hard2 holds the second such button,
        /// the click becomes "ShopItemCell(Clone)/Buy 2". Nth is one more than the number of
        /// buttons before the match.
        /// </summary>
        private static void Buy(string icon) => Do("click ShopItemCell(Clone)/Buy " + Nth(Find<BankWindow>().GetComponentsInChildren<Button>()
            .Where(buy => buy.interactable && buy.transform.parent.name == "ShopItemCell(Clone)"), buy => buy.transform.parent == Cell(icon).transform));

        /// <summary>
        /// Adds up the Second value of every pair in the chest, giving the total over all booster
        /// kinds.
        /// </summary>
        private static int Boosters => Profile.Inventory.Chest.Boosters.Sum(pair => pair.Second);

        [Fact]
        public void ABoosterBoughtWithCoinsLandsInTheChestAndTooFewCoinsOpenTheCoinsBank()
        {
            // The setup action passed to StartMenu adds 2000 coins through the Cheat source before
            // the test begins.
            StartMenu(() => Profile.Wallet.AddCurrency(CurrencyType.CoinZ, 2000, CurrencyItemType.Cheat));
            Do("click Boosters");
            Reach("BoostersModalWindowState", 1);
            int coins = Coins, boosters = Boosters;

            Do("click BoosterShopItemCell(Clone)");
            // A booster costs PerkCost and goes straight into the chest.
            Assert.Equal(coins - GameValues.PerkCost(), Coins);
            Assert.Equal(boosters + 1, Boosters);

            // Adding minus the balance brings the wallet to exactly zero.
            Profile.Wallet.AddCurrency(CurrencyType.CoinZ, -Coins, CurrencyItemType.Cheat);
            Do("click BoosterShopItemCell(Clone)");
            // With no coins, the same click opens the coins bank instead of buying, and the
            // booster count stays the same.
            Reach("CoinsBankState", 2);
            Assert.Equal(boosters + 1, Boosters);
            // Five frames pass before the restart; the restart then checks that the booster and
            // the empty wallet were kept.
            EngineLoop.Step(5);

            RestartToMenu();
            Assert.Equal(boosters + 1, Boosters);
            // TotalBoostersCount must agree with the pair sum in Boosters.
            Assert.Equal(boosters + 1, Profile.Inventory.Chest.TotalBoostersCount);
            Assert.Equal(0, Coins);
        }

        [Fact]
        public void ABoosterTappedBeforeTheRaceIsSpentAndSpeedsThePlayerUp()
        {
            StartMenu();
            int speedBoosters = Profile.Inventory.Chest.GetBoosterAmounts(BoosterType.Speed);
            OpenWeaponry();
            Next();
            // The booster button only exists once the game scene has its local player.
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance?.LocalPlayer != null && GameObject.Find("SpeedBooster") != null, 30));
            var me = GameSceneController.Instance.LocalPlayer;
            float speed = me.Values.Get(Configs.PlayerParam.Speed);

            // It takes two clicks, yet only one speed booster is taken from the chest, as the next
            // assert shows.
            Do("click SpeedBooster");
            Do("click SpeedBooster");

            Assert.Equal(speedBoosters - 1, Profile.Inventory.Chest.GetBoosterAmounts(BoosterType.Speed));
            Assert.True(me.Values.Get(Configs.PlayerParam.Speed) > speed);
        }

        [Fact]
        public void ATeethPackForRealMoneyIsRefusedUnpaidAndGivenOnlyWhenPaidAndValidated()
        {
            StartMenu();
            int teeth = Teeth;
            // The bank is opened through the state machine directly rather than by a click.
            Menu.OnBankClicked(CurrencyType.Teeth);
            Reach("TeethBankState", 2);
            // With no completed purchase, the buy adds no teeth and records no purchase.
            Buy("Hard2");
            EngineLoop.RunFor(1);
            Assert.Equal(teeth, Teeth);
            Assert.Empty(StandInBilling.CompletedPurchases);

            Menu.OnBankClicked(CurrencyType.Teeth);
            Reach("TeethBankState", 2);
            // The next purchase is set to complete, and the bank is opened again before buying.
            StandInBilling.CompleteNextPurchaseForTest();
            Buy("Hard2");
            Assert.True(EngineLoop.RunUntil(() => StandInBilling.CompletedPurchases.Count == 1, 5));
            // The teeth gained equal the second hard pack for the player's level.
            Assert.Equal(teeth + GameValues.AmountOfCurrencyPackForLevel(Profile.Level.Level, 2, ShopItemType.CoinsPackHard), Teeth);
        }

        [Fact]
        public void TicketsBoughtForCoinsArrive()
        {
            StartMenu(() => Profile.Wallet.AddCurrency(CurrencyType.CoinZ, 5000, CurrencyItemType.Cheat));
            int coins = Coins;
            // Arena followed by Next reaches the tickets bank.
            Do("click Arena");
            Next();
            Reach("TicketsBankState", 2);
            // The amount is the cell's Amount text, and the price is the part of the Price text
            // before its first space.
            int tickets = int.Parse(Cell("Ticket2").transform.Find("Amount").GetComponent<Text>().text);
            int price = int.Parse(Cell("Ticket2").transform.Find("Price").GetComponent<Text>().text.Split(' ')[0]);

            Buy("Ticket2");

            // Because this checks equality rather than an increase, the player must start with no
            // tickets.
            Assert.Equal(tickets, Profile.Inventory.Tickets);
            Assert.Equal(coins - price, Coins);
            EngineLoop.Step(5);
            RestartToMenu();
            Assert.Equal(tickets, Profile.Inventory.Tickets);
        }

        [Fact]
        public void AnAdWatchedInTheBankGivesCoinsAndASkippedOneNothing()
        {
            StartMenu();
            int coins = Coins;
            // This is the size of the ad coins pack at the player's current level.
            int pack = GameValues.AmountOfCurrencyPackForLevel(Profile.Level.Level, 1, ShopItemType.CoinsPackForAd);
            Menu.OnBankClicked(CurrencyType.CoinZ);
            Reach("CoinsBankState", 2);

            // A skipped ad gives nothing; only a finished one adds the pack.
            Advertisement.StandInResult = ShowResult.Skipped;
            Do("click ShopItemCellWithAd(Clone)/Buy");
            EngineLoop.Step(5);
            Assert.Equal(coins, Coins);

            Advertisement.StandInResult = ShowResult.Finished;
            Do("click ShopItemCellWithAd(Clone)/Buy");
            EngineLoop.Step(5);
            Assert.Equal(coins + pack, Coins);
        }

        /// <summary>
        /// Opens Customize and presses the tile of this cloth.
        /// </summary>
        private static void PressCloth(int clothId)
        {
            Do("click Customize");
            Reach("CustomizeWindowState", 1);
            // The tiles are filled after the window opens, so this waits until one for the cloth
            // exists; its place among the window's CustomizeElement children then gives the N for
            // the click.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<CustomizeElement>().Any(e => e.Cloth.id == clothId), 5));
            Do("click CustomizeElement(Clone) " + Nth(Find<CustomizeWindow>().GetComponentsInChildren<CustomizeElement>(), e => e.Cloth.id == clothId));
        }

        private static void CloseCustomize()
        {
            Do("click BackButton(Clone)");
            // The window must be gone, and then five frames pass before any restart.
            Assert.True(EngineLoop.RunUntil(() => Find<CustomizeWindow>() == null, 5));
            EngineLoop.Step(5);
        }

        [Fact]
        public void AClothBoughtWornAndTakenOffStaysSoAfterARestart()
        {
            StartMenu();
            int coins = Coins;
            PressCloth(2);
            // Buying takes the cloth's Price in coins.
            Do("click Buy");
            Assert.Equal(coins - Profile.Inventory.GetClothById(2).Price, Coins);
            CloseCustomize();

            RestartToMenu();
            Assert.True(Profile.Inventory.GetClothById(2).IsPurchased);
            // After a restart the bought cloth is owned and worn as the hat.
            Assert.Equal(2, Profile.Costume.GetWearedCloth(Configs.ClothType.Hat));

            PressCloth(2);
            // After TakeOff, the weapons tab shows one WeaponPanel for each weapon in WeaponsInfo.
            Do("click TakeOff");
            Do("click WeaponsButton");
            Assert.Equal(WeaponsInfo.Instance.Weapons.Count, Object.FindObjectsOfType<WeaponPanel>().Length);
            CloseCustomize();
            RestartToMenu();
            // The restart keeps both the removal and the ownership.
            Assert.False(Profile.Costume.HasClothOfType(Configs.ClothType.Hat));
            Assert.True(Profile.Inventory.GetClothById(2).IsPurchased);

            // Opened on the weapons tab (as a weapon reward opens it), the clothes tab shows the tiles.
            CustomizeWindowState.StartCustomizeTab = CustomizeWindow.CustomizeTab.Weapons;
            // StartCustomizeTab is static, so the value set above is still in effect when this
            // click opens the window.
            Do("click Customize");
            Reach("CustomizeWindowState", 1);
            Do("click ClothesButton");
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<CustomizeElement>().Any(), 5));
        }

        private static void OpenWeaponry()
        {
            // Local mode is set before Race is clicked, so the race that follows is local.
            MenuSceneController.Instance.IsLocalGameMode = true;
            Do("click Race");
            Assert.True(EngineLoop.RunUntil(() => Find<WeaponryWindow>() != null, 5));
        }

        [Fact]
        public void ARaceRerollIsFreeAndTheExtraSlotOpensForATooth()
        {
            StartMenu();
            OpenWeaponry();
            int coins = Coins, teeth = Teeth, seed = Profile.Data.RandomSeed;
            // A reroll costs no coins and changes RandomSeed.
            Do("click Reroll");
            Assert.Equal(coins, Coins);
            Assert.NotEqual(seed, Profile.Data.RandomSeed);

            Do("click AdBlock");
            Reach("UnlockWeaponSlotPopUpState", 2);
            // BuySlot takes OpenWeaponSlotCost teeth.
            Do("click BuySlot");
            Assert.Equal(teeth - GameValues.OpenWeaponSlotCost(), Teeth);
            int slots = MenuSceneController.Instance.GameMode.WeaponSlots;
            // After Next the profile holds one weapon more than the mode's WeaponSlots.
            Next();
            Assert.Equal(slots + 1, Profile.Weapons.Count);
        }

        [Fact]
        public void TheExtraSlotOpensForAWatchedAdOnly()
        {
            StartMenu();
            OpenWeaponry();
            int teeth = Teeth;
            Do("click AdBlock");
            Reach("UnlockWeaponSlotPopUpState", 2);
            // A skipped ad leaves the unlock popup open.
            Advertisement.StandInResult = ShowResult.Skipped;
            Do("click WatchAd");
            EngineLoop.Step(5);
            Assert.NotNull(Find<UnlockWeaponSlotPopUp>());

            Advertisement.StandInResult = ShowResult.Finished;
            Do("click WatchAd");
            // A finished ad opens the slot without taking any teeth.
            Reach("PopupDefaultState", 2);
            Next();
            Assert.Equal(MenuSceneController.Instance.GameMode.WeaponSlots + 1, Profile.Weapons.Count);
            Assert.Equal(teeth, Teeth);
        }

        [Fact]
        public void TooFewTeethForTheExtraSlotOrAQuestSkipOpenTheTeethBank()
        {
            // The setup action empties the teeth by subtracting the balance.
            StartMenu(() => Profile.Wallet.AddCurrency(CurrencyType.Teeth, -Teeth, CurrencyItemType.Cheat));
            OpenWeaponry();
            Do("click AdBlock");
            Reach("UnlockWeaponSlotPopUpState", 2);
            Do("click BuySlot");
            // With no teeth, BuySlot opens the teeth bank and the popup closes.
            Reach("TeethBankState", 2);
            Assert.True(EngineLoop.RunUntil(() => Find<UnlockWeaponSlotPopUp>() == null, 5));

            // Two Backs lead back to the menu screen.
            Do("click BackButton(Clone)");
            Do("click BackButton(Clone)");
            Reach("MenuScreenState");
            // Closing a quest asks for confirmation, and with no teeth Ok opens the teeth bank.
            Do("click Quests");
            Do("click Close");
            Reach("CloseQuestPopUpState", 2);
            Do("click Ok");
            Reach("TeethBankState", 2);
            Assert.True(EngineLoop.RunUntil(() => Find<OkCancelWindow>() == null, 5));
        }

        /// <summary>
        /// Everything a chest can hold, counted one for each cloth or weapon.
        /// </summary>
        private static int Wealth() => Coins + Teeth + Profile.Inventory.Keys + Profile.Inventory.Tickets + Boosters
            + AppConfig.ClothesConfig.clothes.Count(cloth => cloth.IsOpened) + Profile.Inventory.Weapons.Count;

        [Fact]
        public void AKeyOpensAChestAndItsRewardsArrive()
        {
            // The setup action gives one key, so at least one chest can be opened.
            StartMenu(() => Profile.Inventory.AddKeys(1, CurrencyItemType.Cheat));
            Do("click Keys");
            Reach("Choose Chest", 1);
            int keys = Profile.Inventory.Keys, wealth = Wealth();
            // The first chest that is not silver needs a key.
            var chest = Object.FindObjectsOfType<ChestView>().First(view => !view.isSilver);

            Do("click " + chest.name);
            Assert.True(EngineLoop.RunUntil(() => Find<ChestRewardWindow>() != null, 2));
            // Opening the chest takes exactly one key.
            Assert.Equal(keys - 1, Profile.Inventory.Keys);
            Next();
            Assert.True(EngineLoop.RunUntil(() => Find<ChestRewardWindow>() == null, 10));

            // Wealth counts keys too, so it drops by the spent key and rises by the rewards; 100
            // with rewards of 50 and 1 gives 150.
            Assert.Equal(wealth - 1 + chest.Rewards.Sum(reward => reward.Amount), Wealth());

            Do("click KeyToggle");
            Do("click BuyKeys");
            // keys was read before the chest used one, so keys + 2 here means BuyKeys added three.
            Assert.Equal(keys + 2, Profile.Inventory.Keys);
        }

        [Fact]
        public void TheSilverChestOpensForAWatchedAdWithoutAKeyOnlyInItsRound()
        {
            // Seventeen keys cover every chest opened below.
            StartMenu(() => Profile.Inventory.AddKeys(17, CurrencyItemType.Cheat));
            ChestView silver = null;
            // Seeds 0 to 29 for Unity's Random are tried until the room shows a silver chest; each
            // miss leaves the room so the next visit lays the chests out again.
            for (int seed = 0; silver == null; seed++)
            {
                Assert.True(seed < 30);
                UnityEngine.Random.seed = seed;
                Do("click Keys");
                Reach("Choose Chest", 1);
                silver = Object.FindObjectsOfType<ChestView>().FirstOrDefault(view => view.isSilver);
                if (silver == null)
                {
                    Do("click BackButton(Clone)");
                    Assert.True(EngineLoop.RunUntil(() => Find<ChestRoomWindow>() == null, 5));
                }
            }
            int keys = Profile.Inventory.Keys, wealth = Wealth();

            Do("click " + silver.name);
            Assert.True(EngineLoop.RunUntil(() => Find<ChestRewardWindow>() != null, 2));
            Next();
            Assert.True(EngineLoop.RunUntil(() => Find<ChestRewardWindow>() == null, 10));

            // The silver chest takes no key, so wealth grows by exactly its rewards, and none of
            // them is teeth.
            Assert.Equal(keys, Profile.Inventory.Keys);
            Assert.Equal(wealth + silver.Rewards.Sum(reward => reward.Amount), Wealth());
            Assert.DoesNotContain(silver.Rewards, reward => reward.Type == RewardType.Teeth);

            // The rest of this round and the whole next one: every chest gives its own rewards, for a
            // key unless silver in that round; after the round's last (i == 7) the next one pops in
            // only once its rewards are in.
            var chests = Object.FindObjectsOfType<ChestView>();
            // First come the remaining chests of this round, then the same views again, which the
            // next round fills with new contents.
            var order = chests.Where(view => view != silver).Concat(chests).ToList();
            for (int i = 0; i < order.Count; i++)
            {
                // Only a silver chest opens without a key.
                bool ad = order[i].isSilver;
                keys = Profile.Inventory.Keys;
                // The key about to be spent is taken off beforehand, and nothing is taken for a
                // silver chest.
                wealth = Wealth() - (ad ? 0 : 1);
                Do("click " + order[i].name);
                Assert.True(EngineLoop.RunUntil(() => Find<ChestRewardWindow>() != null, 2));
                Next();
                // After the round's last chest, the wait is for a view scaled below 1, the next
                // round popping in, instead of for the window to close.
                Assert.True(EngineLoop.RunUntil(() => i == 7 ? chests.Any(view => view.transform.localScale.x < 1) : Find<ChestRewardWindow>() == null, 10));
                Assert.Equal(wealth + order[i].Rewards.Sum(reward => reward.Amount), Wealth());
                Assert.Equal(ad ? keys : keys - 1, Profile.Inventory.Keys);
                Assert.True(EngineLoop.RunUntil(() => Find<ChestRewardWindow>() == null, 10));
            }
        }

        /// <summary>
        /// Puts this quest list in the player's saves on the server, as the game writes it.
        /// </summary>
        private static void GiveQuests(DateTime renewed, params Quest[] quests)
        {
            // The completed list is empty and the counter is 0; the renewed date alone decides
            // whether the game refills the list.
            var save = new PlayerQuestsSave(quests.ToList(), new List<Quest>(), 0, renewed);
            // The save is serialized with Json.NET and written under PlayerQuests.QUESTS for the
            // current PlayFab id.
            PlayFabTitle.SetUserData(PlayFabManager.Instance.PlayFabId, PlayerQuests.QUESTS, JsonConvert.SerializeObject(save));
        }

        private static bool Running() => GameSceneController.Instance?.LocalPlayer?.CurrentState?.StateType == Game.Players.States.StateType.RunState;

        [Fact]
        public void QuestsProgressInARaceAreClaimedAndOneIsSkippedForTeeth()
        {
            // The three quests are given before the menu loads them, so the profile starts with
            // exactly these.
            StartMenu(() => GiveQuests(DateTime.Now, new TakeFirstPlaceNTimes(0), new JumpNTimes(0), new UseJerkNTimes(0)));
            Assert.Equal(3, Profile.Quests.GetAllQuests().Count);
            int teeth = Teeth;

            OpenWeaponry();
            Next();
            Assert.True(EngineLoop.RunUntil(Running, 30));
            var me = GameSceneController.Instance.LocalPlayer;
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("RunButton") != null, 5));
            Input.PressKey(KeyCode.Space);
            EngineLoop.Step(2);
            Assert.True(EngineLoop.RunUntil(Running, 5));
            // The player is put just before the food, and the food is then spent with RunButton.
            me.transform.position = GameObject.Find("Food").transform.position + new Vector3(-1.5f, 0.5f);
            Assert.True(EngineLoop.RunUntil(() => me.Stomach.Count == 1, 2));
            Do("click RunButton");
            EngineLoop.RunFor(AppConfig.GameConfig.BrainsDuration[0]);
            // Teleporting to 2 units before the finish, and 1 up, ends the race in first place.
            me.transform.position = Find<FinishLevelItem>().transform.position + new Vector3(-2, 1);
            Assert.True(EngineLoop.RunUntil(() => In("ShowNextButtonState"), 30));
            Assert.Equal(1, GameSceneController.Instance.Race.UserFinishPlace);
            // One jump and one jerk in the race leave 49 jumps and 4 jerks to do.
            Assert.Equal("49", Profile.Quests.GetAllQuests().OfType<JumpNTimes>().Single().LeftToDoValue);
            Assert.Equal("4", Profile.Quests.GetAllQuests().OfType<UseJerkNTimes>().Single().LeftToDoValue);
            Assert.True(Profile.Quests.HasNotRewardedQuests);

            Next();
            Reach("RewardsWindowsState");
            Next();
            Assert.True(EngineLoop.RunUntil(() => GameSceneController.Instance == null && MenuSceneController.Instance != null, 30));
            int coins = Coins;
            Do("click Quests");
            Reach("QuestsModalWindowState", 1);
            // The finished first-place quest pays RewardForQuestTier(0) once the quest window
            // opens.
            Assert.True(EngineLoop.RunUntil(() => Coins > coins, 5));
            Assert.Equal(coins + GameValues.RewardForQuestTier(0), Coins);

            // Only buttons named Close are counted, and the one in the row whose Description
            // starts with "Jump" is picked.
            Do("click QuestItem(Clone)/Close " + Nth(Find<QuestListWindow>().GetComponentsInChildren<Button>().Where(close => close.name == "Close"),
                close => close.transform.parent.Find("Description").GetComponent<Text>().text.StartsWith("Jump")));
            Reach("CloseQuestPopUpState", 2);
            Do("click Ok");
            // Skipping a quest costs 2 teeth.
            Assert.Equal(teeth - 2, Teeth);
            EngineLoop.Step(5);

            RestartToMenu();
            // After the restart, the claimed quest and the skipped quest are gone and only the
            // jerk quest is left.
            Assert.IsType<UseJerkNTimes>(Assert.Single(Profile.Quests.GetAllQuests()));
        }

        private static void RaceToTheRewards()
        {
            OpenWeaponry();
            Next();
            // A full race can take up to 150 seconds before Next is offered.
            Assert.True(EngineLoop.RunUntil(() => In("ShowNextButtonState"), 150));
            Next();
            Reach("RewardsWindowsState");
        }

        [Fact]
        public void RaceRewardsArriveAndTheBonusChestForAnAdGivesItsRewards()
        {
            StartMenu();
            RaceToTheRewards();
            var rewards = Profile.Data.RewardsStack.ToList();
            int coins = Coins, exp = Profile.Level.ExpInfo.ExpValue;
            // A race gives coins first and experience second, and the indexes below rely on that
            // order.
            Assert.Equal(new[] { RewardType.Coins, RewardType.Exp }, rewards.Select(reward => reward.Type));

            // This routes the next Next to the ad bonus chest.
            Menu.SetRewardForAdvertising(true);
            Next();
            Reach("RewardForAdvertisingState");
            // The coins and experience are credited by the time the ad chest state is reached.
            Assert.Equal(coins + rewards[0].Amount, Coins);
            Assert.Equal(exp + rewards[1].Amount, Profile.Level.ExpInfo.ExpValue);

            var chest = Find<RewardForAdvertisingWindow>();
            // The chest's private rewards field is read by reflection, because the bonus must be
            // known before it is paid.
            var bonus = (List<Reward>)typeof(RewardForAdvertisingWindow).GetField("rewards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chest);
            Assert.Contains(bonus, reward => reward.Type == RewardType.Key);
            // Experience is added to Wealth, since the bonus can also hold experience.
            int wealth = Wealth() + Profile.Level.ExpInfo.ExpValue;
            Do("click WatchAd");
            EngineLoop.Step(5);
            Next();
            Assert.True(EngineLoop.RunUntil(() => !In("RewardForAdvertisingState"), 10));
            Assert.Equal(wealth + bonus.Sum(reward => reward.Amount), Wealth() + Profile.Level.ExpInfo.ExpValue);
        }

        [Fact]
        public void AChestHoldsAsManyBoosterKindsAsItsCapacityAndCountsEachStack()
        {
            // The chest holds at most two booster kinds, whatever their amounts.
            var chest = new BoostersChest(2);
            chest.AddBooster(BoosterType.Speed, 2, CurrencyItemType.Cheat);
            chest.AddBooster(BoosterType.Jump, 1, CurrencyItemType.Cheat);
            Assert.True(chest.HasSpaceForBooster(BoosterType.Speed));
            // A third kind finds no space while Speed and Jump are held.
            Assert.False(chest.HasSpaceForBooster(BoosterType.Cooldown));

            chest.AddBooster(BoosterType.Speed, 1, CurrencyItemType.Cheat);
            // Jump at 1 is removed and frees its slot, while decrementing the missing Cooldown
            // changes nothing.
            chest.DecrementOrRemove(BoosterType.Jump, CurrencyItemType.None);
            chest.DecrementOrRemove(BoosterType.Cooldown, CurrencyItemType.None);

            Assert.Equal(3, chest.GetBoosterAmounts(BoosterType.Speed));
            Assert.Equal(0, chest.GetBoosterAmounts(BoosterType.Jump));
            Assert.Equal(3, chest.TotalBoostersCount);
            Assert.True(chest.HasSpaceForBooster(BoosterType.Cooldown));
        }

        [Fact]
        public void RewardsAndPricesFollowTheBalanceFormulas()
        {
            // Fixed balance values are pinned here; the loop below checks only their shape.
            Assert.Equal(750, GameValues.TotalExpForLevel(3));
            Assert.Equal(1250, GameValues.GetRewardForArenaPlace(2));
            foreach (var level in new[] { 1, 5, 10 })
            {
                var money = Enumerable.Range(1, 4).Select(place => GameValues.MoneyForPlace(level, place)).ToList();
                var exp = Enumerable.Range(1, 4).Select(place => GameValues.ExpRewardPerPlace(level, place)).ToList();
                Assert.All(money, coins => Assert.Equal(0, coins % 5));
                // OrderByDescending is stable, so equality means the rewards never grow as the
                // place gets worse.
                Assert.Equal(money.OrderByDescending(coins => coins), money);
                Assert.Equal(exp.OrderByDescending(points => points), exp);
                // Even last place gets coins and experience.
                Assert.True(money[3] > 0 && exp[3] > 0);
            }
            var quests = Enumerable.Range(0, 3).Select(GameValues.RewardForQuestTier).ToList();
            Assert.All(quests, coins => Assert.Equal(0, coins % 10));
            // Ordered and distinct equal to the original means each tier pays strictly more than
            // the one before.
            Assert.Equal(quests.OrderBy(coins => coins).Distinct(), quests);
            // CFQ(0, 8) gives the same value as the tier 0 reward.
            Assert.Equal(quests[0], GameValues.CFQ(0, 8));
            Assert.True(GameValues.PerkCost() > 0 && GameValues.PerkCost() % 10 == 0);
            var soft = Enumerable.Range(1, 3).Select(size => GameValues.AmountOfCurrencyPackForLevel(1, size, ShopItemType.CoinsPackSoft)).ToList();
            Assert.All(soft, coins => Assert.Equal(0, coins % 100));
            Assert.Equal(soft.OrderBy(coins => coins).Distinct(), soft);
            // Index 1 of PackHardCoefs belongs to pack size 2, scaled by PremPLev.
            Assert.Equal(AppConfig.GameConfig.Balance.PackHardCoefs[1] * GameValues.PremPLev(),
                GameValues.AmountOfCurrencyPackForLevel(1, 2, ShopItemType.CoinsPackHard));
        }

        private bool AnInterstitialShows(Action act)
        {
            // Only the log text written after this point is searched, so earlier ads do not count.
            int from = Log.ToString().Length;
            act();
            return Log.ToString().Substring(from).Contains("[Ads] showing video:");
        }

        private static void LeaveTheGameFor(float seconds)
        {
            // The game loses focus for the given seconds and then regains it.
            Do("focus off");
            EngineLoop.RunFor(seconds);
            Do("focus on");
        }

        [Fact]
        public void ComingBackAfterTenSecondsShowsAnInterstitialButNotAfterAPurchaseNorToADonater()
        {
            StartMenu();
            // Eleven seconds away shows an ad, while nine seconds does not.
            Assert.True(AnInterstitialShows(() => LeaveTheGameFor(11)));
            Assert.False(AnInterstitialShows(() => LeaveTheGameFor(9)));

            Menu.OnBankClicked(CurrencyType.Teeth);
            Reach("TeethBankState", 2);
            Buy("Hard1");
            // The first return after a purchase shows no ad, but the next one does.
            Assert.False(AnInterstitialShows(() => LeaveTheGameFor(11)));
            Assert.True(AnInterstitialShows(() => LeaveTheGameFor(11)));

            // A non-zero SPENT_MONEY value, loaded by the restart, marks the player as one who
            // paid, and then no ad shows.
            PlayFabTitle.SetUserData(PlayFabManager.Instance.PlayFabId, PlayerData.SPENT_MONEY, "5");
            RestartToMenu();
            Assert.False(AnInterstitialShows(() => LeaveTheGameFor(11)));
        }

        /// <summary>
        /// What a day of races does to every kind of quest: enough to complete each of them.
        /// </summary>
        private static void PlayADay()
        {
            // Each of the five races finishes first and reports 50 jumps, 4 jerks, 500 units of
            // movement and three uses of every weapon.
            for (int race = 0; race < 5; race++)
            {
                Profile.Quests.StartRace();
                for (int i = 0; i < 50; i++)
                    Profile.Quests.Jump();
                for (int i = 0; i < 4; i++)
                    Profile.Quests.UseJerk();
                Profile.Quests.Move(new Vector3(500, 0));
                foreach (var weapon in WeaponsInfo.Instance.WeaponsTypes.Concat(WeaponsInfo.Instance.WeaponsTypes).Concat(WeaponsInfo.Instance.WeaponsTypes))
                    Profile.Quests.AddWeaponUsage(weapon);
                Profile.Quests.FinishRace(1);
            }
        }

        [Fact]
        public void TheQuestListIsRefilledOnANewDayAndEachQuestPaysOnce()
        {
            // A list renewed today stays empty after loading.
            StartMenu(() => GiveQuests(DateTime.Now));
            Assert.Empty(Profile.Quests.GetAllQuests());

            // A list renewed yesterday is refilled with one quest of each tier 0, 1 and 2.
            GiveQuests(DateTime.Now.AddDays(-1));
            RestartToMenu();
            var quests = Profile.Quests.GetAllQuests();
            Assert.Equal(new[] { 0, 1, 2 }, quests.Select(quest => quest.Tier).OrderBy(tier => tier));
            Profile.Quests.Jump();
            Profile.Quests.UseJerk();
            Profile.Quests.Move(new Vector3(100, 0));
            Profile.Quests.AddWeaponUsage(Profile.Inventory.Weapons[0]);
            Profile.Quests.FinishRace(2);
            // Progress read after one event of each kind must survive the restart.
            var progress = quests.Select(quest => quest.LeftToDoValue).ToList();
            EngineLoop.Step(5);
            RestartToMenu();
            quests = Profile.Quests.GetAllQuests();
            Assert.Equal(progress, quests.Select(quest => quest.LeftToDoValue));
            int coins = Coins;

            PlayADay();
            Assert.All(quests, quest => Assert.True(quest.IsCompleted));
            Do("click Quests");
            Reach("QuestsModalWindowState", 1);
            // Opening the quests pays every completed quest its Reward once.
            Assert.True(EngineLoop.RunUntil(() => Coins == coins + quests.Sum(quest => quest.Reward), 10));
            Do("click BackButton(Clone)");
            Reach("DefaultModalWindowState", 1);
            EngineLoop.Step(5);

            // Claimed quests leave the list, and a restart neither brings them back nor pays them
            // again.
            Assert.Empty(Profile.Quests.GetAllQuests());
            RestartToMenu();
            Assert.Empty(Profile.Quests.GetAllQuests());
            Assert.Equal(coins + quests.Sum(quest => quest.Reward), Coins);
        }
    }
}
