/*
 * Drives the menu's main "Next" button, which switches between a plain button and a panel for
 * race, arena or friends modes and forwards clicks to the menu flow. Each Show method turns on the
 * shared panel and its mode's objects. Restore hides all of them again and restores the plain
 * button. The isActive flag, set by Restore and by the friends start panel, decides whether clicks
 * go through. A click raises a static event first, then notifies the flow controller and its state
 * machine in that order.
 */
using System;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract.Menu
{
    public class NextButton : Window
    {
	    /// <summary>
	    /// Gates OnClick; while false, clicks are ignored and nothing is notified.
	    /// </summary>
	    private bool isActive = true;

	    [EditorAssigned]
		[SerializeField]
	    private Text nextText;

	    [EditorAssigned]
		[SerializeField]
	    private GameObject panel;

	    [SerializeField] [EditorAssigned]
	    private GameObject raceObject = default;

	    [SerializeField] [EditorAssigned]
	    private GameObject arenaForTicketsObject = default;

	    [SerializeField] [EditorAssigned]
	    private GameObject raceButton = default;

	    [EditorAssigned]
		[SerializeField]
	    private GameObject friendsObjects;

	    [EditorAssigned] 
		[SerializeField]
	    private GameObject arenaForCoinsObject;


	    [SerializeField] [EditorAssigned]
	    private GameObject simpleButton = default;

	    [EditorAssigned]
		[SerializeField]
	    private GameObject inactiveBg;

	    [EditorAssigned]
		[SerializeField]
	    private GameObject chains;

		public static event Action OnNextClick;

	    public void UpdateText(string text)
	    {
		    Debug.Log("updating next text");
		    nextText.text = L10n.Localize(text);
	    }

	    /// <summary>
	    /// Turns on only this mode's object and hides none of the others; Restore is what hides
	    /// every mode object.
	    /// </summary>
	    public void ShowRacePanel()
	    {
		    raceButton.SetActive(true);
		    simpleButton.SetActive(false);

		    panel.SetActive(true);
		    raceObject.SetActive(true);
	    }

	    public void ShowArenaForTicketPanel()
	    {
		    raceButton.SetActive(true);
		    simpleButton.SetActive(false);

		    panel.SetActive(true);
		    arenaForTicketsObject.SetActive(true);
	    }

	    public void ShowArenaForCoinsPanel()
	    {
		    raceButton.SetActive(true);
		    simpleButton.SetActive(false);

		    panel.SetActive(true);
		    arenaForCoinsObject.SetActive(true);
	    }

	    /// <summary>
	    /// Only the host (isClient false) sees the race button. With too few players the friends
	    /// button is told so and isActive becomes false, so Next clicks are ignored.
	    /// </summary>
	    public void ShowStartFriendsPanel(bool isClient, bool enoughtPlayers)
	    {
		    simpleButton.SetActive(false);

			panel.SetActive(true);
		    friendsObjects.SetActive(true);
		    raceObject.SetActive(false);
			arenaForTicketsObject.SetActive(false);
			arenaForCoinsObject.SetActive(false);
			friendsObjects.GetComponent<FriendsRaceButton>().IsClient = isClient;
		    friendsObjects.GetComponent<FriendsRaceButton>().NotEnoughtPlayers = !enoughtPlayers;
		    friendsObjects.GetComponent<FriendsRaceButton>().Show();
		    raceButton.SetActive(!isClient);
		    isActive = enoughtPlayers;
	    }

		/// <summary>
		/// Does not change isActive, so clicks stay blocked or allowed as the start panel left
		/// them.
		/// </summary>
		public void ShowCountdownFriendsPanel()
	    {
		    simpleButton.SetActive(false);

		    panel.SetActive(true);
		    friendsObjects.SetActive(true);
		    raceObject.SetActive(false);
			arenaForTicketsObject.SetActive(false);
			arenaForCoinsObject.SetActive(false);
		    friendsObjects.GetComponent<FriendsRaceButton>().StartCountdown();
	    }

	    private void Animate(Transform tr)
	    {
		    // Scales from the current size to 1.3 over 0.15 s, and the second yoyo loop brings it
		    // back, for 0.3 s in all.
		    tr.DOScale(1.3f, 0.15f).SetLoops(2, LoopType.Yoyo);
	    }

		/// <summary>
		/// Passing false shows the inactive background and chains and blocks clicks until a later
		/// call sets isActive back to true.
		/// </summary>
		public void Restore(bool active = true)
	    {
			UpdateText("Next");

		    simpleButton.SetActive(true);
		    inactiveBg.SetActive(!active);
		    chains.SetActive(!active);

		    panel.SetActive(false);
		    raceObject.SetActive(false);
		    arenaForTicketsObject.SetActive(false);
		    arenaForCoinsObject.SetActive(false);
		    friendsObjects.SetActive(false);

			isActive = active;
		}

		[UsedImplicitly]
	    public void OnClick()
	    {
		    if (!isActive)
				return;

		    // Static subscribers hear of the click before the flow controller and its state
		    // machine act on it.
		    OnNextClick?.Invoke();

		    var menuFlowController = GameGlobalMonoBehaviour<MenuFlowController>.Instance;
			menuFlowController.OnNextClicked();
		    menuFlowController.MenuStateMachine.OnNextClicked();
	    }

	    /// <summary>
	    /// Opens the mode hint pop-up for the arena; the race and friends versions below differ
	    /// only in the race type passed.
	    /// </summary>
	    [UsedImplicitly]
		public void ShowArenaInfo()
	    {
		    GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowGameModeHintPopUp(Analytics.RaceType.Arena);
	    }

		[UsedImplicitly]
	    public void ShowRaceInfo()
	    {
		    GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowGameModeHintPopUp(Analytics.RaceType.Multi);
	    }
	    
		[UsedImplicitly]
	    public void ShowFriendsInfo()
	    {
		    GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowGameModeHintPopUp(Analytics.RaceType.Friends);
	    }
    }
}
