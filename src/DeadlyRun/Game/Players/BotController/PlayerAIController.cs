/*
 * Bot version of PlayerController. Awake installs an AIResolver as input handler, deals starting
 * weapons and subscribes to stomach and race-start events. Start derives the jump reach from the
 * physics settings, hands it to the resolver and begins drinking boosters outside the tutorial
 * race. Each Update refreshes the resolver's bounds, platform and jump flag, then may fire a
 * weapon before the base update. Weapons sit in two slots, First fired before Second, with
 * stackWeapons refilling Second. OnFellToPlatform tracks the platform the bot stands on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.States;
using DeadlyRun.Tools;
using DeadlyRun.UI;
using DeadlyRun.UI.Game;
using DeadlyRun.UI.Game.Items;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

namespace DeadlyRun.Game.Players.BotController
{
    public sealed class PlayerAIController : PlayerController
    {
        private const int MAX_BOOSTERS_COUNT = 4;
        /// <summary>
        /// Upper limit, in seconds, of the random wait before each booster is drunk.
        /// </summary>
        private const float MAX_BOOSTER_DELAY = 2.5f;

        private PlatformLevelItem currentPlatform;

        public int BotNumber { get; set; }
        /// <summary>
        /// Two weapon slots, where First is tried before Second and None marks an empty slot.
        /// </summary>
        public Tuple<PlayerItemType, PlayerItemType> weapons;
        /// <summary>
        /// Reserve weapons that refill the Second slot in list order.
        /// </summary>
        public List<PlayerItemType> stackWeapons;
        /// <summary>
        /// When true, the 1% per-frame firing roll is skipped.
        /// </summary>
        public bool IgnorShootVariable = false;

        /// <summary>
        /// Fills the first empty slot. If both slots are full, the weapon is still returned and
        /// logged but not stored.
        /// </summary>
        public override PlayerItemType AddRandomWeapon()
        {
            var weapon = RandonWeapon();
            if (weapons.First == PlayerItemType.None)
                weapons.First = weapon;
            else if (weapons.Second == PlayerItemType.None)
                weapons.Second = weapon;
            Debug.Log($" - Bot: Addad {weapon}.");
            return weapon;
        }

        private PlayerItemType RandonWeapon()
        {
            return Core.Players.Profile.Inventory.CurrentlyAvailableWeapons.RandomElement();
        }

        /// <summary>
        /// Fills both slots and puts the rest of the profile's weapon count in the stack. A count
        /// of 5 gives 2 slotted and 3 stacked; a count of 2 or less stacks nothing. The collections
        /// must already exist, as Awake ensures.
        /// </summary>
        void AddStartWeapons()
        {
            weapons.First = RandonWeapon();
            weapons.Second = RandonWeapon();
            for (int i = 0; i < Core.Players.Profile.Weapons.Count - 2; i++)
            {
                stackWeapons.Add(RandonWeapon());
            }
            Debug.Log($" - Bot: Addad {Core.Players.Profile.Weapons.Count} weapons.");
        }

        private float previousWeaponUsageTime;
        /// <summary>
        /// Captured once in Awake. TryShoot never fires while it is false.
        /// </summary>
        private bool tutorialCompleted;
        public override bool IsControlledByLocalPlayer => false;
        
        public bool IsEasy { get; set; }

        protected override void DressClothes()
        {
            var costumeIndexes = Core.Players.Profile.Inventory.GenerateCostumeForBot();
            ZombieSkin instance = GameGlobalMonoBehaviour<ZombieSkin>.Instance;
            string botName = AppConfig.RandomName();

            // AllBuffered delivers the costume, name and values to clients that join later too.
            // BoosterActivated is unsubscribed again in OnDestroy.
            photonView.RPC("UpdateSkeletonView", PhotonTargets.AllBuffered, costumeIndexes,
                 instance.RandomHeadIndex, instance.RandomJawIndex, instance.RandomColorIndex(), botName);
            Values.BoosterActivated += ShowBoosterEffect;
            photonView.RPC("UpdatePlayerValues", PhotonTargets.AllBuffered, Values.Serialize());
        }

        /// <summary>
        /// Clears the resolver's skipped platforms so that targets from the previous life are
        /// considered again.
        /// </summary>
        protected override void EndRespawn(Vector3 respawnPosition)
        {
            base.EndRespawn(respawnPosition);
            ((AIResolver) InputHandler).OnRespawn();
        }



        protected override void Awake()
        {
            base.Awake();
            // The slots and stack are created before AddStartWeapons writes to them.
            weapons = new Tuple<PlayerItemType, PlayerItemType>(PlayerItemType.None, PlayerItemType.None);
            stackWeapons = new List<PlayerItemType>();
            tutorialCompleted = Core.Players.Profile.Tutorial.IsRaceTutorialComplete;
            InputHandler = gameObject.AddComponent<AIResolver>();
            Stomach.StomachFullnessChanged += OnStomachFullnessChanged;
            AddStartWeapons();
            GameSceneController.Instance.Race.Started += GameSceneControllerOnGameStarted;
        }

        /// <summary>
        /// Empties the stomach with probability fullness/3, so 1 gives a third and 3 or more always
        /// triggers. It happens after 0, 1 or 2 seconds, because Random.Range with int arguments
        /// excludes the upper bound. A fullness of 0 does nothing.
        /// </summary>
        private void OnStomachFullnessChanged(int fullness)
        {
            if (fullness == 0) return;
            var probabilityOfCall = (float) fullness / 3;
            if (Random.value > probabilityOfCall) return;

            DOVirtual.DelayedCall(Random.Range(0, 3), EmptyStomach);
        }

        private void GameSceneControllerOnGameStarted()
        {
            // The weapon cooldown starts counting from the race start.
            previousWeaponUsageTime = Time.time;
        }

        protected override void Start()
        {
            base.Start();

            // Apex height is v²/(2g) and the time to apex is v/g, with g taken from the negative
            // gravity. For JumpForce 10 and gravity -20 that gives a height of 2.5 and a time of
            // 0.5; at run speed 8 the distance is 4.
            var maxHeight = AppConfig.GameConfig.JumpForce * AppConfig.GameConfig.JumpForce /
                            (-Physics2D.gravity.y * 2);
            var jumpTime = -AppConfig.GameConfig.JumpForce / Physics2D.gravity.y;
            var distance = AppConfig.GameConfig.BasicPlayerRunSpeed * jumpTime;

            var resolver = ((AIResolver) InputHandler);
            resolver.jumpMaxHeight = maxHeight;
            resolver.jumpDistance = distance;
            resolver.BotNumber = BotNumber;
            resolver.IsEasy = IsEasy;
            // Platforms are collected once here, so only those present at Start are known to the
            // resolver.
            resolver.SortPlatforms(GetBounds());

            if (!(GameSceneController.Instance.Race is TutorialRace))
                StartCoroutine(nameof(DrinkBoosters));

            name = string.Format("Bot{0}", BotNumber);
        }

        /// <summary>
        /// Easy bots drink none. Others drink 0 to 4 boosters, since the int range excludes 5. Each
        /// booster comes after a random wait and is rerolled until its type differs from those
        /// already drunk.
        /// </summary>
        private IEnumerator DrinkBoosters()
        {
            if (IsEasy)
                yield break;
            
            var boostersCount = Random.Range(0, 5);
            var boosterTypes = new List<BoosterType>();
            while (boostersCount > 0)
            {
                yield return new WaitForSeconds(Random.value * MAX_BOOSTER_DELAY);
                var booster = Booster.CreateRandom();
                while (boosterTypes.Contains(booster.Type))
                    booster = Booster.CreateRandom();

                Values.ActivateBooster(booster);
                boosterTypes.Add(booster.Type);
                boostersCount--;
            }
        }

        protected override void Update()
        {
            if (InputHandler != null)
            {
                // Updating AI variables.
                var resolver = ((AIResolver) InputHandler);
                resolver.playerBounds = GetBounds();
                resolver.currentPlatform = currentPlatform;
                // A jump check is requested only when physics allows a jump and the bot has landed
                // on a platform.
                resolver.needCheckJump = PlayerPhysics.CanJump && currentPlatform != null;
            }

            TryShoot();

            base.Update();
        }

        /// <summary>
        /// Firing needs a completed tutorial, a running state, an elapsed cooldown since the last
        /// use or race start, and a non-empty First slot. It then happens on a 1% roll per frame
        /// unless IgnorShootVariable is set.
        /// </summary>
        private void TryShoot()
        {
            if (!tutorialCompleted) return;
            if (CurrentState.StateType == StateType.FinishState) return;
            if (CurrentState.StateType == StateType.PrepareState) return;
            if (CurrentState.StateType == StateType.NoneState) return;

            if (Time.time <= previousWeaponUsageTime + Values.Get(PlayerParam.WeaponCooldownTime)) return;
            if (weapons.First == PlayerItemType.None) return; 


            if (Random.value > 0.99f || IgnorShootVariable)
            {
                //Shoot
                var shooted = false;
                if (IsShootingValid(weapons.First))
                {
                    var weaponType = weapons.First;
                    UseWeapon(weaponType);
                    Debug.Log($" - Bot: Shooted {weaponType}.");
                    // Second moves into First, so First always holds the next weapon to try.
                    weapons.First = weapons.Second;
                    weapons.Second = PlayerItemType.None;
                    shooted = true;
                }
                else if (IsShootingValid(weapons.Second))
                {
                    var weaponType = weapons.Second;
                    UseWeapon(weaponType);
                    Debug.Log($" - Bot: Shooted {weaponType}.");
                    weapons.Second = PlayerItemType.None;
                    shooted = true;
                }

                //Remove
                if (stackWeapons.Count > 0)
                {
                    if (!shooted)
                    {
                        var weaponType = weapons.First;
                        UseWeapon(weaponType);
                        Debug.Log($" - Bot: Droped weapon \"{weaponType}\".");
                        weapons.First = weapons.Second;
                        weapons.Second = PlayerItemType.None;
                        shooted = true;
                    }

                    // Add
                    var weapon = stackWeapons.First();
                    weapons.Second = weapon;
                    stackWeapons.Remove(weapon);
                    Debug.Log($" - Bot: Weapon {weapon} taked from stack.");
                }

                // The cooldown restarts only when a weapon was actually used.
                if (shooted)
                    previousWeaponUsageTime = Time.time;
            }
        }

        protected override void OnFellToPlatform(PlatformLevelItem platform)
        {
            base.OnFellToPlatform(platform);
            currentPlatform = platform;
        }

        /// <summary>
        /// Ufo, Missile and Tobasco need currentPlace other than 1. Fish and DiscoBall need
        /// notFinishedCount other than 1. Lego and ProximityMine need currentPlace below
        /// notFinishedCount, so place 2 of 4 passes and 4 of 4 fails. AngelWings always passes, and
        /// None or any other type never does.
        /// </summary>
        private bool IsShootingValid(PlayerItemType weapon)
        {
            var leadPos = currentPlace;
            var restPlayers = notFinishedCount;
            switch (weapon)
            {
                case PlayerItemType.None:
                    return false;
                case PlayerItemType.Ufo:
                case PlayerItemType.Missile:
                case PlayerItemType.Tobasco:
                    return leadPos != 1;
                case PlayerItemType.Fish:
                case PlayerItemType.DiscoBall:
                    return restPlayers != 1;
                case PlayerItemType.Lego:
                case PlayerItemType.ProximityMine:
                    return leadPos < restPlayers;
                case PlayerItemType.AngelWings:
                    return true;
                default:
                    return false;
            }
        }

        public override void OnDestroy()
        {
            Values.BoosterActivated -= ShowBoosterEffect;
            // The check guards the unsubscription when the scene controller is already gone.
            if (GameSceneController.Instance)
                GameSceneController.Instance.Race.Started -= GameSceneControllerOnGameStarted;
        }
    }
}
