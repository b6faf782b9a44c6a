using System.Collections;
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.Game.Players.States;
using DeadlyRun.UI;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Game.Items.PlayerItems
{
	public class AngelWings : PlayerItem
	{
		#region Properties

		public override PlayerItemType Type {
			get { return PlayerItemType.AngelWings; }
		}

		#endregion



		#region Public

		public float timeToPullOff = 0f;

		#endregion





		#region InternalUse

		// Call on owner executeNumber
		public override void InternalUse (PlayerController player)
		{
			// Check if we need to activate wings or extend
			int ownerId = player.photonView.viewID;

			// If the owner already wears wings, this pickup only resets the worn wings' timer, and
			// its own network object is then removed.
			if (player.HasItem (PlayerItemType.AngelWings))
			{
				// Extend wings time
				// Call rpc to add time
				if (photonView.isMine)
				{
					// Sent to all clients so each one finds the worn wings by name under the owner
					// and resets their timer.
					photonView.RPC ("UpdateTime", PhotonTargets.All, ownerId);

					PhotonNetwork.Destroy (gameObject);
				}
			}
			else if (player.HasItem (PlayerItemType.DiscoMusic) && !player.HasItem (PlayerItemType.ProtectiveHeadphones))
			{
				// With disco music active and no headphones, these wings are spent on headphones
				// instead.
				player.Use(PlayerItemType.ProtectiveHeadphones);

				if (photonView.isMine)
				{
					PhotonNetwork.Destroy (gameObject);
				}
			}
			else
			{
				// Renamed so that UpdateTime can find the worn wings among the owner's children.
				transform.name = WINGS_NAME;

				// Start for all
				photonView.RPC ("StartWings", PhotonTargets.All, ownerId);
			}
		}

		#endregion



		#region RPC

		/// <summary>
		/// RPC call for add wings time
		/// </summary>
		[PunRPC]
		void UpdateTime(int photonViewIdOfOwner)
		{
			owner = GetTargetByViewId (photonViewIdOfOwner).GetComponent<PlayerController> ();

			// Sometime owner not found
			if (owner == null)
			{
				return;
			}

			Transform[] allChildren = owner.GetComponentsInChildren<Transform> ();
			Transform wingsObject = allChildren.FirstOrDefault (transform1 => transform1.gameObject.name == WINGS_NAME);

			if (wingsObject == null) 
			{
				// Player not have wings
				return;
			}

			// Add time to pull off
			AngelWings wings = wingsObject.GetComponent<AngelWings> ();

			// Resets rather than adds, so the remaining time becomes one full duration again.
			wings.timeToPullOff = owner.Values.Get(PlayerParam.WingsDuration);
		}
			
		const string SpineBoneName = "joint_Spine1";
		const string WINGS_NAME = "AngelWings";

		/// <summary>
		/// RPC call for start wings
		/// </summary>
		[PunRPC]
		void StartWings(int photonViewIdOfOwner)
		{
			owner = GetTargetByViewId (photonViewIdOfOwner).GetComponent<PlayerController>();

			// Set owner as immortal
			owner.SetShield (true);

			wingsOwner = owner;


			// Set transform to owner spine
			Transform[] allChildren = owner.GetComponentsInChildren<Transform>();
			// First throws if the owner has no child with this bone name.
			Transform spineTransform = allChildren.First(transform1 => transform1.gameObject.name == SpineBoneName);

			// Keep the world rotation so it can be reapplied as the local rotation after
			// reparenting.
			Quaternion rotation = transform.rotation;

			// Convert to spine transform
			transform.SetParent(spineTransform, true); // set parent
			transform.localPosition = new Vector3(0, 0, -0.0f); // set position

			transform.localRotation = rotation;

			transform.Rotate (Vector3.up, 90, Space.Self);

			owner.AddActiveItem (this);

			timeToPullOff = owner.Values.Get(PlayerParam.WingsDuration);

			// Start coroutine that finish wings after time - only for local
			if (owner.IsControlledByLocalPlayer)
			{
				StartCoroutine (WaitFinish());
			}

			sound.PlayWear();
		}

		/// <summary>
		/// Wait for powerUp effect finish.
		/// Wait in cycle to add time
		/// </summary>
		IEnumerator WaitFinish()
		{
			// Ticks in 0.1 s steps so that UpdateTime can raise timeToPullOff during the wait. For
			// example, 5 s lasts about 50 ticks.
			while (timeToPullOff > 0)
			{
				timeToPullOff -= 0.1f;
				yield return new WaitForSeconds(0.1f);
			}

			CallFinishRPC (false);
		}

		public void CallFinishRPC(bool causedByFall)
		{
			// Buffered so that players who join later also see the wings finished.
			photonView.RPC ("Finish", PhotonTargets.AllBuffered, causedByFall);
		}

		/// <summary>
		/// RPC call for finish wings powerUp (destroyed or timeOut)
		/// </summary>
		[PunRPC]
		void Finish(bool causedByFall)
		{
			ForceFinish(causedByFall);
		}

		/// <summary>
		/// Finish the specified causedByFall.
		/// At this method we should start animation or partile and then destroy after some time
		/// FINISH ON ALL TO PROVIDE PARTICLES
		/// </summary>
		/// <param name="causedByFall">If set to <c>true</c> caused by fall.</param>
		public override void ForceFinish (bool causedByFall)
		{
			// Unity null checks: the object or its owner may already be destroyed after the player
			// left.
			if (!this || !gameObject || !wingsOwner) 
			{
				// Player left game
				return;
			}

			// Hide wings
			GetComponent<SpriteRenderer> ().enabled = false;

			// Show particle
			particles.SetActive (true);


			// Destroy at local
			DOVirtual.DelayedCall (2f, () => Destroy (gameObject));

			// Visuals run on every client. Shield, item list, sound and network destroy run only
			// where this view is mine.
			if (!photonView.isMine) 
			{
				return;
			}

			if(causedByFall)
			{
				wingsOwner.OnItemUse(Type);
			}

			wingsOwner.SetShield(false);
			wingsOwner.RemoveActiveItem(this);

			GetComponent<SpriteRenderer> ().enabled = false;

			sound.PlayTakeOff();

			// Destroy at network
			DOVirtual.DelayedCall (2f, () => { PhotonNetwork.Destroy (gameObject); });
		}

		#endregion



		#region Commands

		public override Command ProcessCommand (Command original)
		{
			// A fall is absorbed: the wings end, and a disabled or hanging owner is sent back to
			// running. Otherwise null drops the command.
			if (original is FallCommand)
			{
				Command command = null;
				if(wingsOwner.CurrentState.StateType == StateType.Disabled || wingsOwner.CurrentState.StateType == StateType.HangState)
				{
					command = new RunCommand();
				}

				CallFinishRPC (true);

				return command;
			}

			return original;
		}

		#endregion

		[SerializeField] 
		GameObject particles;
		PlayerController wingsOwner;

		[UsedImplicitly]
		[SerializeField, EditorAssigned]
		WearTakeOffSound sound;
	}
}
