/*
 * Pop-up that explains why the player left a lobby. Callers set the static DisconectReason before
 * the window is created, and Awake turns it into one of four editable texts.
 */
using System;
using DeadlyRun.PlayFabIntegration.Lobby;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Lobby
{
	public class DisconnectedFromLobbyPopUpWindow : Window
	{
		[SerializeField, TextArea(3, 10)] private string lobbyFull = "LOBBY\nIS\nFULL";
		[SerializeField, TextArea(3, 10)] private string kick = "YOU\nKICKED\nOUT";
		[SerializeField, TextArea(3, 10)] private string other = "DISCONECTED\nFROM\nLOBBY";
		[SerializeField, TextArea(3, 10)] private string connectionTimeOut = "CONNECTION\nTIME\nOUT";

		[SerializeField] private Text text;
		
		/// <summary>
		/// Defaults to Other. Awake never resets it, so a value left here is reused by the next
		/// window that opens.
		/// </summary>
		public static PlayFabLobby.DisconectReason DisconectReason  = PlayFabLobby.DisconectReason.Other;
		
		[UsedImplicitly]
		public override void Awake()
		{
			base.Awake();
			
			// Each reason maps to one text. Any enum value not listed here throws, so a new reason
			// needs its own case.
			switch (DisconectReason)
			{
				case PlayFabLobby.DisconectReason.LobbyFull:
					text.text = lobbyFull;
					break;
				case PlayFabLobby.DisconectReason.Kick:
					text.text = kick;
					break;
				case PlayFabLobby.DisconectReason.Other:
					text.text = other;
					break;
				case PlayFabLobby.DisconectReason.ConnectionTimeOut:
					text.text = connectionTimeOut;
					break;
				// Leaving on purpose, or a lobby that can no longer be read, shows the generic text.
				case PlayFabLobby.DisconectReason.Self:
				case PlayFabLobby.DisconectReason.ServerError:
					text.text = other;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
