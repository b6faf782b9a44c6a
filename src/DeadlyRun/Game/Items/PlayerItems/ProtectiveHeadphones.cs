using DeadlyRun.Configs;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.States;
using UnityEngine;

namespace DeadlyRun.Game.Items.PlayerItems
{
	/// <summary>
	/// Worn on the head while a disco ball plays: the wearer does not hear the music, so the dance
	/// that the music makes of its commands is undone. They come off with the dance or when their
	/// time (a ball's duration, extended by each later ball) runs out; a fall leaves them on.
	/// </summary>
	public class ProtectiveHeadphones : PlayerItem
	{
		private float finishTime;
		private bool worn;

		public override PlayerItemType Type
		{
			get { return PlayerItemType.ProtectiveHeadphones; }
		}

		public override void InternalUse(PlayerController player)
		{
			base.InternalUse(player);
			photonView.RPC("PutOn", PhotonTargets.All, player.photonView.viewID);
		}

		[PunRPC]
		void PutOn(int ownerId)
		{
			owner = GetTargetByViewId(ownerId).GetComponent<PlayerController>();
			// Ahead of the music in the item list, so they get its dance after it is made.
			owner.AddActiveItemBefore(this, PlayerItemType.DiscoMusic);
			transform.SetParent(owner.HeadTransform, false);
			finishTime = Time.time + owner.Values.Get(PlayerParam.DiscoBallDuration);
			worn = true;
			if (owner.IsControlledLocally && owner.CurrentState.StateType == StateType.DanceState)
			{
				owner.HandleCommand(new RunCommand());
			}
		}

		public void AddTime(float time)
		{
			finishTime += time;
		}

		private void Update()
		{
			if (worn && Time.time > finishTime)
			{
				ForceFinish(false);
			}
		}

		public override void ForceFinish(bool causedByFall)
		{
			if (causedByFall || !worn)
			{
				return;
			}
			worn = false;
			owner.RemoveActiveItem(this);
			if (photonView.isMine)
			{
				PhotonNetwork.Destroy(gameObject);
			}
		}

		public override Command ProcessCommand(Command command)
		{
			var dance = command as DanceCommand;
			return dance != null ? dance.Replaced : command;
		}
	}
}
