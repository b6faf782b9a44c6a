using System;
using DeadlyRun.Game.Players.BotController;

namespace DeadlyRun.Game.Players.Networking
{
	/// <summary>
	/// Root of a spawned runner: makes it the user's player or a bot on the client that spawned it
	/// (a plain player, driven by its owner's RPCs, on the other clients), and makes the items the
	/// player uses.
	/// </summary>
	public class NetworkPlayerHandler : Photon.MonoBehaviour
	{
		[NonSerialized]
		public PlayerController playerController;

		/// <summary>
		/// Asks other clients to show this runner exactly where it is sent, without extrapolating.
		/// </summary>
		public bool PreciseSyncWithNoPrediction { get; set; }

		public void CreateRealLocalPlayer()
		{
			Attach(gameObject.AddComponent<PlayerController>());
		}

		public void CreateBotLocalPlayer(int botNumber, bool isEasy)
		{
			var bot = gameObject.AddComponent<PlayerAIController>();
			bot.BotNumber = botNumber;
			bot.IsEasy = isEasy;
			Attach(bot);
		}

		private void Attach(PlayerController controller)
		{
			playerController = controller;
			controller.ItemUsed += controller.Use;
		}

		private void OnPhotonInstantiate(PhotonMessageInfo info)
		{
			if (!photonView.isMine)
			{
				Attach(gameObject.AddComponent<PlayerController>());
			}
		}
	}
}
