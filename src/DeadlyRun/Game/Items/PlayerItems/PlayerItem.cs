using System;
using System.Linq;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using UnityEngine;

namespace DeadlyRun.Game.Items.PlayerItems
{
	/// <summary>
	/// A networked item object: Use records the player who used it as its owner and runs the
	/// item's own InternalUse.
	/// </summary>
	public abstract class PlayerItem : Photon.MonoBehaviour, IPlayerItem
	{
		[NonSerialized]
		public PlayerController owner;

		public abstract PlayerItemType Type { get; }

		public void Use(PlayerController player)
		{
			owner = player;
			InternalUse(player);
		}

		public virtual void InternalUse(PlayerController player)
		{
			owner = player;
		}

		public virtual void ForceFinish(bool causedByFall)
		{
		}

		public virtual Command ProcessCommand(Command command)
		{
			return command;
		}

		protected virtual void Start()
		{
		}

		/// <summary>
		/// The object whose view has that id (a player's, as sent in RPCs), or null.
		/// </summary>
		protected Transform GetTargetByViewId(int viewId)
		{
			return FindObjectsOfType<PhotonView>().FirstOrDefault(view => view.viewID == viewId)?.transform;
		}
	}
}
