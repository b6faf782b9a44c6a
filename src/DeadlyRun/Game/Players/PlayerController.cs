#define ANALYTICS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Game.Items;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.Game.Players.Clothes;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.Modifiers;
using DeadlyRun.Game.Players.States;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Tools;
using DeadlyRun.UI;
using DeadlyRun.UI.Controls;
using DeadlyRun.UI.Game;
using DeadlyRun.UI.Game.Hitlist;
using DeadlyRun.UI.Game.Items;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;
#if ANALYTICS
using Analytics;
#endif

namespace DeadlyRun.Game.Players
{
	public class PlayerController : Photon.MonoBehaviour, Base.Physics.ICameraTarget
	{
		public event Action Drowned = () => { };

		public event Action<Vector3, Vector3> Respawning = (a, b) => { };

		public event Action<bool> OnFall = (a) => { };

		public event Action<PlayerController> Finished = (a) => { };

		public event Action<PlayerItemType> ItemUsed = (a) => { };

		public event Action<Tuple<PlayerItemType, PlayerItemType>> WeaponChanged = (a) => { };

		public event Action WeaponsSwitched = () => { };

		public event Action<Vector3, Vector3> SpeedChanged = (a, b) => { };

		public event Action<Vector3> GroundSpeedChanged = (a) => { };

		public event Action PlayerJumped = () => { };

		private readonly List<IPlayerItem> activeItems = new List<IPlayerItem>();

		private readonly List<Modifier> modifiers = new List<Modifier>();

		protected int notFinishedCount
		{
			get
			{
				return FindObjectsOfType<PlayerController>()
					.Count(x => x.CurrentState.StateType != StateType.FinishState);
			}
		}

		protected int currentPlace
		{
			get
			{
				var notFinishedPlayers = FindObjectsOfType<PlayerController>()
					.Where(x => x.CurrentState.StateType != StateType.FinishState)
					.OrderBy(x => -x.position.x)
					.ToArray();
				for (var index = 0; index < notFinishedPlayers.Count(); index++)
				{
					if (notFinishedPlayers[index] == this)
					{
						return index + 1;
					}
				}

				return -1;
			}
		}

		public Tuple<PlayerItemType, PlayerItemType> CurrentWeapons
		{
			get
			{
				return weaponPocket.CurrentWeapons;
			}
		}

		public Skeleton Skeleton
		{
			get
			{
				return skeleton;
			}
		}

		public bool HasShield
		{
			get
			{
				return HasItem(PlayerItemType.AngelWings);
			}
		}

		public bool HasImmortality
		{
			get
			{
				return HasItem(PlayerItemType.ImmortalModfier);
			}
		}

		public float RespawnStartTime { get; private set; }
		public string Name { get; private set; }
		public PlayerAnimator Animator { get; private set; }
		public PlatformLevelItem LastPlatform { get; private set; }
		public float CurrentHorizontalSpeed { get { return Values.Get(PlayerParam.Speed) * SpeedMultiplier; } }

		public Vector3 CurrentSpeed
        {
			get
            {
				return currentSpeed;
            }
			set
            {
				if (currentSpeed != value)
                {
					Vector3 delta = value - currentSpeed;
					currentSpeed = value;
					SpeedChanged(currentSpeed, delta);
                }
            }
        }

		public float SpeedMultiplier
		{
			get
			{
				return speedMultiplier;
			}
			set
			{
				if (speedMultiplier != value)
				{
					speedMultiplier = value;
					GroundSpeedChanged(new Vector3(Values.Get(PlayerParam.Speed) * speedMultiplier, PlayerPhysics.Velocity.y));
				}
			}
		}
		private float speedMultiplier = 1f;
		public PlayerValues Values { get; } = new PlayerValues();
		public Stomach Stomach { get; } = new Stomach();
		public PlayerCostume Costume { get; } = new PlayerCostume();

		public PlayerState CurrentState
		{
			get { return currentState; }
			private set { currentState = value; }
		}

		public virtual bool IsControlledByLocalPlayer { get { return true; } }
		public bool IsControlledLocally { get { return photonView.isMine; } }

		public bool HasMoreWeapons { get { return weaponPocket.hasMoreItems; } }

		public bool CanJump
		{
			get
			{
				return
					(CurrentState.StateType == StateType.RunState || CurrentState.StateType == StateType.JumpState)
					&& (PlayerPhysics.CanJump || PlayerPhysics.CanDoubleJump);
			}
		}

		public Transform HeadTransform
		{
			get
			{
				return skeleton.HeadTransform;
			}
		}

		public bool OnFloor
		{
			get
			{
				return PlayerPhysics.OnFloor;
			}
		}

		public float AvHorizontalSpeed { get; private set; }

		public Vector3 position
		{
			get
			{
				if (this == null || transform == null || transform.gameObject == null)
				{
					return Vector3.zero;
				}
				else
				{
					return transform.position;
				}
			}
		}

		public bool NeedsPerfectSync
		{
			get
			{
				return GetComponent<Networking.NetworkPlayerHandler>().PreciseSyncWithNoPrediction;
			}
			set
			{
				GetComponent<Networking.NetworkPlayerHandler>().PreciseSyncWithNoPrediction = value;
			}
		}

		public int StartPlace { get; set; }

		[SerializeField]
		private FullBodyCollision fullBodyCollision;

		public CommandHandler InputHandler;
		public StateType StartingState = StateType.PrepareState;

		protected Base.Physics.PlayerPhysics PlayerPhysics;
		private Vector3 currentSpeed;
		private Quaternion defaultRotation;

		[SerializeField]
		private Skeleton skeleton;

		private BrainInHand brain;
		private Pow pow;
		private BoosterApplyEffect boosterApplyEffect;

		/// <summary>
		/// PlayFab id of local player.
		/// This should be sent after Photon.OnCreate event (wait for Init RPC).
		/// </summary>
		public string PlayFabId;

		public bool ShouldTrack { get; set; } = true;

		/// <summary>
		/// Tries to set current state.
		/// </summary>
		/// <returns><c>true</c>, if current state was set, <c>false</c> otherwise.</returns>
		/// <param name="value">Value.</param>
		public bool TrySetCurrentState(PlayerState value)
		{
			var canChangeStateAnyway = CurrentState?.EndState(this) ?? true;
			if (CurrentState?.StateType == value.StateType)
			{
				if (value.StateType == StateType.JumpState)
				{
					SetCurrentState(value);
				}
				return canChangeStateAnyway;
			}

			if (canChangeStateAnyway)
			{
				SetCurrentState(value);
				if (CurrentState.StateType == StateType.FallState)
				{
					var fallState = CurrentState as FallState;
					OnFall(fallState.IsObstacleCaused);
				}
			}
			else
			{
				Debug.LogWarning(string.Format("{0}: Previous state: {1}, next: {2}. Cannot change this state right now.",
												gameObject.name, CurrentState?.StateType, value.StateType));
			}
			return canChangeStateAnyway;
		}

		protected void SetCurrentState(PlayerState value)
		{
			CurrentState = value;
			CurrentState.StartState(this);

			var isObstacle = false;
			if (value.StateType == StateType.FallState)
			{
                var fallValue = value as FallState;
                if(fallValue != null) isObstacle = fallValue.IsObstacleCaused;
			}
			photonView.RPC("UpdateStateRpc", PhotonTargets.AllBuffered, (int)value.StateType, isObstacle);
		}

		[PunRPC]
		protected void UpdatePlayFabId(string playFabId)
		{
			PlayFabId = playFabId;
			user = new PlayFabFriend(playFabId);
			user.Init();
		}

		[PunRPC]
		protected void UpdateStateRpc(int stateType, bool isObstacle)
		{
			if (!IsControlledLocally)
				CurrentState = PlayerState.Create((StateType)stateType);
			if (CurrentState.StateType == StateType.FallState)
			{
				if (isObstacle)
				{
					pow.Action();
				}
			}
		}

		[UsedImplicitly]
		protected virtual void Awake()
		{
			Animator = GetComponentInChildren<PlayerAnimator>();
			skeleton = GetComponentInChildren<Skeleton>();
			brain = GetComponent<BrainInHand>();
			pow = GetComponent<Pow>();
			boosterApplyEffect = GetComponent<BoosterApplyEffect>();
			PlayerPhysics = GetComponent<Base.Physics.PlayerPhysics>();
			hitCounter = GetComponent<HitCounter>();

			Stomach.MultiplierChanged += StomachOnMultiplierChanged;
			weaponPocket = new WeaponPocket(DeadlyRun.Core.Players.Profile.Weapons);
			weaponPocket.WeaponChanged += pair => WeaponChanged(pair);
			lastWeaponUsageTime = Time.time;
        }

		[UsedImplicitly]
		protected virtual void Start()
		{
			name = "LocalPlayer";
			TrySetCurrentState(PlayerState.Create(StartingState));
			AddPhysics();
			if (!fullBodyCollision)
			{
				fullBodyCollision = gameObject.GetComponentsInChildren<FullBodyCollision>().First(
					collision => collision.name == "FullBodyTrigger");
			}
			fullBodyCollision.OnTriggerEnter += OnFullBodyTriggerEnter2D;
			fullBodyCollision.OnTriggerStay += OnFullBodyTriggerStay2D;
		}

		public virtual PlayerItemType AddRandomWeapon()
		{
			var itemType = Core.Players.Profile.Inventory.CurrentlyAvailableWeapons.RandomElement();
			weaponPocket.PushWeapon(itemType);

			return itemType;
		}

		public virtual void AddWeapon(PlayerItemType item)
		{
			weaponPocket.PushWeapon(item);
		}

		public void Init(bool isBot)
		{
			if (!isBot)
			{
				photonView.RPC("UpdatePlayFabId", PhotonTargets.AllBuffered, GameGlobalMonoBehaviour<PlayFabManager>.Instance.PlayFabId);
			}
			DressClothes();
			Stomach.Values = Values;
			defaultRotation = transform.rotation;
		}

		public void Eat()
		{
			brain.Eat();
		}

		protected virtual void DressClothes()
		{
			if (!photonView.isMine) return;

			var costume = DeadlyRun.Core.Players.Profile.Costume;
			var allClothes = costume.CostumeIds.ToArray();
			var statistics = DeadlyRun.Core.Players.Profile.LocalPlayerValues;

			statistics.ParametersChanged += ValuesOnParametersChanged;
			statistics.BoosterActivated += ShowBoosterEffect;

			photonView.RPC("UpdateSkeletonView", PhotonTargets.AllBuffered, allClothes, costume.HeadIndex, costume.JawIndex, costume.Color, DeadlyRun.Core.Players.Profile.Data.DisplayName);
			photonView.RPC("UpdatePlayerValues", PhotonTargets.AllBuffered, statistics.Serialize());
		}

		public void ShowBoosterEffect(BoosterType boosterType)
		{
			photonView.RPC("ShowBoosterEffectRPC", PhotonTargets.AllBuffered, (int) boosterType);
		}

		[PunRPC]
		protected void ShowBoosterEffectRPC(int boosterType)
		{
			boosterApplyEffect.Show((BoosterType)boosterType);
		}

		private void ValuesOnParametersChanged()
		{
			photonView.RPC("UpdatePlayerValues", PhotonTargets.AllBuffered, DeadlyRun.Core.Players.Profile.LocalPlayerValues.Serialize());
		}

		[PunRPC]
		protected void UpdateSkeletonView(int[] clothesId, int headId, int jawId, int colorId, string playerName)
		{
			Costume.Wear(clothesId);
			Costume.DressUp(skeleton);

			GameGlobalMonoBehaviour<global::DeadlyRun.UI.ZombieSkin>.Instance.UpdateHead(skeleton, headId, jawId);
			GameGlobalMonoBehaviour<global::DeadlyRun.UI.ZombieSkin>.Instance.UpdateSkin(skeleton, colorId);
			Name = playerName;
		}

		[PunRPC]
		protected void UpdatePlayerValues(Dictionary<int, float> values)
		{
			Values.SetFromSerialized(values);
		}

		public void SetShield(bool active)
		{
		}

		public void ResetActiveItems(bool causedByFall)
		{
			for (var i = activeItems.Count - 1; i >= 0; i--)
			{
				while (activeItems.Count <= i)
				{
					i--;
				}
				if (i < 0)
				{
					return;
				}
				activeItems[i].ForceFinish(causedByFall);
			}
		}

		public virtual void HandleCommand(Command command)
		{
			for (var i = activeItems.Count - 1; i >= 0; i--)
			{
				command = activeItems[i].ProcessCommand(command);
			}
			if (command == null) return;

			command.ApplyTo(this);
		}

		public void RespawnTo(Vector3 respawnPosition)
		{
			if (!isRespawning && CurrentState.StateType != StateType.Disabled)
			{
				StartCoroutine(RespawnSequence(respawnPosition));
			}
		}

		private bool isRespawning;

		/// <summary>
		/// Respawn sequence. Store last position, wait some time (gamebalance), move to last position, allow to continue to run
		/// </summary>
		protected IEnumerator RespawnSequence(Vector3 respawnPosition)
		{
			isRespawning = true;

			// Set Disabled state duration time for respawn time
			TrySetCurrentState(PlayerState.Create(StateType.Disabled));

			Drowned();
			StopAddingEffects();

			var time = Values.Get(PlayerParam.RespawnTime);
			yield return new WaitForSeconds(time);

			EndRespawn(respawnPosition);
		}

		protected virtual void EndRespawn(Vector3 respawnPosition)
		{
			var oldPosition = transform.position;
			RespawnStartTime = Time.time;
			transform.position = respawnPosition;
			SetPhysicsEnabled(true);
			Respawning(oldPosition, transform.position);
			HandleCommand(new RunCommand());
			UseWeapon(PlayerItemType.ImmortalModfier);
			isRespawning = false;
		}

		private Vector3 prevPos;

		public virtual void MoveUpdate()
		{
			if (PlayerPhysics.CanRun)
			{
				PlayerPhysics.MoveUpdate(CurrentHorizontalSpeed);
				AvHorizontalSpeed = CurrentHorizontalSpeed;
			}
			else
			{
				PlayerPhysics.MoveUpdate(0f);
				AvHorizontalSpeed = 0f;
			}
		}

		public void TranslateX(float speed)
		{
			transform.Translate(speed * Time.deltaTime, 0, 0);
		}

		public virtual void MakeJump(bool noDouble)
		{
			if (PlayerPhysics.CanJump)
			{
				PlayerPhysics.MakeJump(noDouble);
				GetComponent<PlayerSounds>().PlayLand();
			}
			else if (PlayerPhysics.CanDoubleJump)
			{
				PlayerPhysics.MakeDoubleJump();
			}
			PlayerJumped();
		}

		public void ContinueJump()
		{
			PlayerPhysics.ContinueJump();
		}

		public virtual void ApplyModifier(Modifier playerModifier)
		{
			modifiers.Add(playerModifier);
			playerModifier.Apply(this);
			RecalculateSpeed();
		}

		public virtual void RemoveModifier(Modifier playerModifier)
		{
			if (modifiers.Remove(playerModifier))
			{
				playerModifier.Remove(this);
				RecalculateSpeed();
			}
		}

		public bool HasModifier(Modifier modifier)
		{
			return modifiers.Contains(modifier);
		}

		public void ApplyForce(Vector2 force)
		{
			PlayerPhysics.ApplyForce(force);
		}

		private void StomachOnMultiplierChanged(float multiplier)
		{
			RecalculateSpeed();
		}
		private void RecalculateSpeed()
		{
			var multiplier = 1f;
			multiplier *= Stomach.Multiplier;

			var speedModifiers = modifiers.OfType<SpeedModifier>();
			multiplier = SpeedModifier.CalculateTotalMultiplier(speedModifiers, multiplier);

			if (multiplier < 1f && HasItem(PlayerItemType.AngelWings))
			{

				multiplier = 1f;
			}
			SpeedMultiplier = multiplier;

			var jumpState = CurrentState as JumpState;
			if (jumpState != null)
			{
				jumpState.ChangeHorizontalVelocityBy(multiplier);
			}
		}

		public void AddActiveItem(IPlayerItem item)
		{
			activeItems.Add(item);
		}

		public void AddActiveItemBefore(IPlayerItem item, PlayerItemType type)
		{
			var previousItem = activeItems.FirstOrDefault(playerItem => playerItem.Type == type);
			if (previousItem != null)
			{
				var index = activeItems.IndexOf(previousItem);
				activeItems.Insert(index, item);
			}
			else
			{
				activeItems.Add(item);
			}
		}

		public void RemoveActiveItem(IPlayerItem item)
		{
			activeItems.Remove(item);
		}

		public void SetPhysicsEnabled(bool isEnabled)
		{
			PlayerPhysics.Reset();
			PlayerPhysics.enabled = isEnabled;
		}

		public void Use(PlayerItemType item)
		{
			if (item == PlayerItemType.None) return;

			var instance = PlayerItemFactory.CreateItem(item, IsControlledLocally);
			if (instance == null) return;

			instance.Use(this);
		}

		[UsedImplicitly]
		protected virtual void Update()
		{
			if (SingletonMonoBehaviour<GameSceneController>.Instance.IsUnderTheLevelFloor(this)
				&& !isRespawning
				&& CurrentState.StateType != StateType.Disabled)
			{
				var portals = FindObjectsOfType<RespawnPortal>();
				var closestPortal = portals.FirstOrDefault();
				foreach (var portal in portals)
				{
					if ((portal.transform.position - transform.position).sqrMagnitude <
						(closestPortal.transform.position - transform.position).sqrMagnitude)
					{
						closestPortal = portal;
					}
				}
				if (closestPortal == null)
				{
					Debug.LogError(string.Format("No spawn portals on level {0}.", SingletonMonoBehaviour<GameSceneController>.Instance.LoadedLevel));
					SingletonMonoBehaviour<GameSceneController>.Instance.FailMatch("No spawn portals on level.");
					return;
				}
				StartCoroutine(RespawnSequence(closestPortal.transform.position));
			}
			CurrentState.Update(this);
			var command = InputHandler?.HandleInput();
			if (command != null)
			{
				HandleCommand(command);
			}

			for (int i = 0; i < modifiers.Count; i++)
			{
				modifiers[i].ApplyUpdate(this);
			}

			if (PlayerPhysics.CanRun && (CurrentState.StateType == StateType.RunState || CurrentState.StateType == StateType.JumpState))
            {
				CurrentSpeed = new Vector3(CurrentState.HorizontalSpeed, PlayerPhysics.Velocity.y);
			}
            else if(!PlayerPhysics.CanRun)
            {
				CurrentSpeed = new Vector3(0, PlayerPhysics.Velocity.y);
			}
            else
			{
				CurrentSpeed = (transform.position - prevPos) / Time.deltaTime;
			}
			if (IsControlledByLocalPlayer && CurrentState.StateType != StateType.PrepareState && PlayerQuests.IsQuestsAvailable)
				Core.Players.Profile.Quests.Move(transform.position - prevPos);
			prevPos = transform.position;
		}

		protected virtual void OnFellToPlatform(PlatformLevelItem platform)
		{
			if ((CurrentState?.StateType == StateType.JumpState) 
				|| (CurrentState?.StateType == StateType.DanceState))
			{
				HandleCommand(new RunCommand());
			}
			if (platform.RespawnPlatform)
			{
				LastPlatform = platform;
			}
			GetComponent<PlayerSounds>().PlayLand();
		}

		public virtual Bounds GetBounds()
		{
			return GetComponent<Collider2D>().bounds;
		}

		private void AddPhysics()
		{
			PlayerPhysics = GetComponent<Base.Physics.PlayerPhysics>() ?? gameObject.AddComponent<Base.Physics.PlayerPhysics>();
			PlayerPhysics.FellToPlatform += OnFellToPlatform;
			PlayerPhysics.Values = Values;
		}

		private void OnFullBodyTriggerEnter2D(Collider2D otherCollider)
		{
			var levelItem = otherCollider.GetComponent<LevelItem>();
			levelItem?.Interact(this);

			var weapon = otherCollider.GetComponent<Weapon>();
			HitBy(weapon);
        }

		private void OnFullBodyTriggerStay2D(Collider2D otherCollider)
		{
			var weapon = otherCollider.GetComponent<Weapon>();
			HitByContinuous(weapon);
		}

        private void HitByContinuous(Weapon weapon)
		{
			if (weapon == null) return;
			weapon.OnContinuousInteractWithPlayer(this);
		}

		public void HitBy(Weapon weapon)
		{
			if (!HasShield)
				weapon?.OnHittedWith(this);
			weapon?.OnInteractWithPlayer(this);
		}

		public void Finish(int place, bool shouldStop)
		{
			HandleCommand(new FinishCommand(place, shouldStop));
			Finished(this);
		}

		public void ResetRotationAndScale()
		{
			this.transform.rotation = defaultRotation;
			this.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		public void Consume(Nutrition nutrition)
		{
			Stomach.Add(nutrition, IsControlledByLocalPlayer);
		}

		/// <summary>
		/// Uses the weapon.
		/// </summary>
		/// <param name="itemType">Item type.</param>
		public void UseWeapon(PlayerItemType itemType)
		{
			ItemUsed(itemType);
        }

		public void UseWeapon()
		{
			var usedWeapon = weaponPocket.GetAndDiscardWeapon(IsControlledByLocalPlayer);
			ItemUsed(usedWeapon);
			if (IsControlledByLocalPlayer)
				An.UseWeapon((Time.time - lastWeaponUsageTime) - Values.Get(PlayerParam.WeaponCooldownTime), weaponPocket.CurrentSlot - 1, usedWeapon);
			lastWeaponUsageTime = Time.time;
		}

		public void UpdateCurrentWeapon()
		{
			weaponPocket.UpdateCurrentWeapon();
		}

		public void EmptyStomach()
		{
			Stomach.EatAll(IsControlledByLocalPlayer);
		}

		public bool HasItem(PlayerItemType type)
		{
			return activeItems.Any(item => item.Type == type);
		}

		public void RemoveActiveItem(PlayerItemType type)
		{
			activeItems.RemoveAll(item => item.Type == type);
		}

		public void PrepareForHit(IDamagingWeapon weapon)
		{
			hitCounter.Subscribe(weapon);
		}

		public void OnItemUse(PlayerItemType item)
		{
			hitCounter.OnItemUse(photonView.viewID, item);
		}

		public void RegToLog(ITargetedWeapon weapon)
		{
			hitCounter.Subscribe(weapon);
		}

		public void WarnPlayer(ITargetedWeapon weapon)
		{
			if (IsControlledByLocalPlayer)
			{
				SingletonMonoBehaviour<GameSceneController>.Instance.WarnPlayer(transform, weapon);
			}
		}

		public void AddVisualEffect(GameObject prefab)
		{
			var bones = skeleton.GetRandomBoneTransforms(5);
			StopAddingEffects();
			addingEffectsCoroutine = StartCoroutine(CreateEffectsCoroutine(prefab, bones));
		}

		private void StopAddingEffects()
		{
			if (addingEffectsCoroutine != null)
			{
				StopCoroutine(addingEffectsCoroutine);
				addingEffectsCoroutine = null;
			}
		}

		private Coroutine addingEffectsCoroutine;

		private IEnumerator CreateEffectsCoroutine(GameObject prefab, IEnumerable<Transform> bones)
		{
			foreach (var bone in bones)
			{
				var go = Instantiate(prefab);
				go.transform.SetParent(bone);
				go.transform.localPosition = Vector3.zero;
				yield return new WaitForSeconds(0.1f);
			}
		}

		public IPlayerItem GetActiveItem(PlayerItemType type)
		{
			return activeItems.Find(item => item.Type == type);
		}

		public void SwitchWeapons()
		{
			if (weaponPocket.SwitchWeapons())
			{
				WeaponsSwitched();
			}
		}

		private float lastWeaponUsageTime;
		private WeaponPocket weaponPocket;
		private DeadlyRun.UI.Game.Hitlist.HitCounter hitCounter;
		private PlayerState currentState;

		public virtual void OnDestroy()
		{
			DeadlyRun.Core.Players.Profile.LocalPlayerValues.ParametersChanged -= ValuesOnParametersChanged;
			DeadlyRun.Core.Players.Profile.LocalPlayerValues.BoosterActivated -= ShowBoosterEffect;
		}

        public PlayFabFriend user;
	}
}
