/*
 * Start button for a friends race. Show picks panels from the IsClient and NotEnoughtPlayers
 * flags, and StartCountdown replaces them with a 3-2-1 counter.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI
{
	public class FriendsRaceButton : MonoBehaviour
	{
		[SerializeField] private GameObject clientStartPanel;
		[SerializeField] private GameObject hostStartPanel;
		[SerializeField] private GameObject notEnoughtPlayersPanel;
		[SerializeField] private GameObject chains;
		[SerializeField] private GameObject inactiveButtonBg;
		
		[SerializeField] private GameObject countingPanel;
		[SerializeField] private Text countdown;

		[HideInInspector] public bool IsClient;
		[HideInInspector] public bool NotEnoughtPlayers;

		public void StartCountdown()
		{
			clientStartPanel.SetActive(false);
			hostStartPanel.SetActive(false);
			countingPanel.SetActive(true);

			// Started by name, so StopCoroutine("Countdown") can halt it.
			StartCoroutine("Countdown");
		}

		private IEnumerator Countdown()
		{
			// Shows 3, 2, 1 for one second each. When the loop ends, "1" stays on screen.
			var value = 3;
			while (value > 0)
			{
				countdown.text = value.ToString();
				yield return new WaitForSeconds(1);
				value--;
			}
		}

		internal void Show()
		{
			// Everything is cleared before the flags are applied. Results: a client sees only its
			// start panel; a host short of players sees the not-enough panel, chains and inactive
			// background; any other host sees the host start panel.
			clientStartPanel.SetActive(IsClient);
			notEnoughtPlayersPanel.SetActive(false);
			chains.SetActive(false);
			inactiveButtonBg.SetActive(false);
			hostStartPanel.SetActive(false);
			
			notEnoughtPlayersPanel.SetActive(NotEnoughtPlayers && !IsClient);
			chains.SetActive(NotEnoughtPlayers && !IsClient);
			inactiveButtonBg.SetActive(NotEnoughtPlayers && !IsClient);
			hostStartPanel.SetActive(!NotEnoughtPlayers && !IsClient);
		}
	}
}
