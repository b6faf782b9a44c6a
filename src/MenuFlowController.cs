/*
 * Scene singleton that drives the menu UI. It builds windows and pop-ups from inspector prefabs
 * through UIBuilder into the "ModalWindows", "Navigation" and "PopUpWindows" layers. It keeps one
 * CurrentWindow, which receives back and next clicks, and at most one fade window. It forwards
 * menu changes to a MenuStateMachine built in Start from the scene controller's animator, so
 * members using sceneController or MenuStateMachine need Start to have run. It also holds the
 * selected level name between SelectLevel and TryToStartRace.
 */
using DeadlyRun.Controllers;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Game;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Game.UI;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.Tools.Ads;
using DeadlyRun.Tutorial;
using DeadlyRun.UI;
using DeadlyRun.UI.Lobby;
using DeadlyRun.UI.States;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.UI.Windows.Leaderbords;
using DeadlyRun.UI.Windows.WeaponryWindows;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MenuFlowController : GameGlobalMonoBehaviour<MenuFlowController>
{
    #region Inspector variables

    [SerializeField]
    [EditorAssigned] Button cheatsSwitcher;
    [SerializeField] [EditorAssigned] Button paramsSwitcher;

    [SerializeField]
    [EditorAssigned]
    private BackButton backPrefab;

    [SerializeField]
    [EditorAssigned]
    private BoosterShopWindow boosterShopWindow;

    [SerializeField]
    [EditorAssigned]
    private ChestRoomWindow chestRoomWindowPrefab;

    [SerializeField]
    [EditorAssigned]
    private CreateZombieWindow createZombieWindowPrefab;

    [SerializeField]
    [EditorAssigned]
    private GameModeHintPopUp gameModeHintPopUpPrefab;

    [SerializeField] [EditorAssigned] private BankWindow bankPrefab;

    [SerializeField] [EditorAssigned] private Window exitAppWindowPrefab;

    /// <summary>
    /// The single live fade instance: ShowFade creates it only while null, and RemoveFade closes it
    /// and sets it back to null.
    /// </summary>
    private Window fadedBack;

    [SerializeField]
    [EditorAssigned]
    private Window fadedBackPrefab;

    [SerializeField]
    [EditorAssigned]
    private Hud hud;

    [SerializeField]
    [EditorAssigned]
    private CustomizeWindow inventoryWindowPrefab;

    [SerializeField]
    [EditorAssigned]
    private MessagesWindow messagesWindowPrefab;

    [SerializeField]
    [EditorAssigned]
    private FriendsWindow friendsWindow;
    
    [SerializeField]
    [EditorAssigned]
    private NextButton nextPrefab;

    [SerializeField]
    [EditorAssigned]
    private QuestListWindow questsWindowPrefab;

    [SerializeField]
    [EditorAssigned]
    private NoAdsPopUpWindow noAdsPopUp;

    [SerializeField]
    [EditorAssigned] 
    private DisconnectedFromLobbyPopUpWindow disconnectedFromLobbyPopUp;

    /// <summary>
    /// Assigned in Start from MenuSceneController.Instance and null before that; TicketPrice and
    /// TryToStartRace read it.
    /// </summary>
    private MenuSceneController sceneController;

    [SerializeField]
    [EditorAssigned]
    private SelectLevelWindow selectLevelPrefab;

    [SerializeField]
    [EditorAssigned]
    private SideMenuWindow sideMenuPrefab;

    [SerializeField]
    [EditorAssigned]
    private Skeleton skeleton;

    [SerializeField] [EditorAssigned] private SettingsWindow settingsWindow;
    [SerializeField] [EditorAssigned] private WeaponryWindow weaponryWindowPrefab;
    [SerializeField] [EditorAssigned] private MessagePopUp messagePopUp;
    [SerializeField] [EditorAssigned] private UnlockWeaponSlotPopUp unlockWeaponSlotPopUp;
    
    [SerializeField] [EditorAssigned] private OkCancelWindow skipQuestPrefab;

    [SerializeField]
    [EditorAssigned]
    private LeaderboardWindow leaderboardWindowPrefab;

    #endregion

    /// <summary>
    /// Layer names passed to UIBuilder: modal windows and the fade go to the first layer, back and
    /// next buttons to the second.
    /// </summary>
    private const string ModalWindows = "ModalWindows";
    private const string Navigation = "Navigation";

    /// <summary>
    /// Static, so the choice outlives this instance. SelectLevel sets it; TryToStartRace reads it
    /// and clears it when called from the menu.
    /// </summary>
    public static string LevelName { get; private set; }

    /// <summary>
    /// Window that gets OnBackAction and OnNextAction. Only ShowMenu, ShowWeaponry,
    /// ShowLevelSelection and ShowPlayWithFriendsWindow replace it; other windows and pop-ups leave
    /// it as it was.
    /// </summary>
    public Window CurrentWindow { get; set; }

    public Skeleton Skeleton => skeleton;

    /// <summary>
    /// Created in Start, so it is null before Start runs.
    /// </summary>
    public MenuStateMachine MenuStateMachine { get; private set; }

    public Price? TicketPrice => sceneController.RacePrice;

    protected override void Init()
    {
        Skeleton.GetComponent<Animator>().SetTrigger("idle");
    }

    /// <summary>
    /// Re-fetches the HUD and the skeleton named "PlayerSkeleton" from the scene, then applies the
    /// costume to that skeleton. First throws if no Skeleton has that name.
    /// </summary>
    protected override void AwakeAgain()
    {
        base.AwakeAgain();
        hud = FindObjectOfType<Hud>();
        skeleton = FindObjectsOfType<Skeleton>().First(x => x.gameObject.name == "PlayerSkeleton");
        Profile.Costume.UpdateView(Skeleton);
    }


    /// <summary>
    /// Closes any fade before showing the side menu.
    /// </summary>
    public Window ShowStandartMenu()
    {
	    RemoveFade();
        return ShowMenu();
    }

    public virtual void HideHud(bool rightNow = false)
    {
        hud.Hide(rightNow);
    }

    public void ShowHud()
    {
        hud.Show();
    }

    public GameModeHintPopUp ShowGameModeHintPopUp()
    {
        return UIBuilder.CreatePopUpWithBackButton(gameModeHintPopUpPrefab, true, "PopUpWindows");
    }

    public BankWindow ShowBank()
    {
        return UIBuilder.CreatePopUpWithBackButton(bankPrefab, true, "PopUpWindows");
    }

    public void ShowObjectButtons()
    {
        // FindObjectOfType gives null when no panel exists, so these calls quietly do nothing
        // without a panel.
        FindObjectOfType<ObjectsPanel>()?.Appear();
    }

    public void Highlight(ObjectsPanel.LabelHighlightType type)
    {
        FindObjectOfType<ObjectsPanel>()?.Highlight(type);
    }

    public void Unhighlight(ObjectsPanel.LabelHighlightType type)
    {
        FindObjectOfType<ObjectsPanel>()?.Unhighlight(type);
    }

    #region Unity methods

    [UsedImplicitly]
    private void Start()
    {
        // Re-applies the costume after every profile load and also once now for data already
        // present; OnDestroy removes the handler.
        Profile.OnLoadComplete += InitSceleton;
        InitSceleton();
        sceneController = MenuSceneController.Instance;
        // Built after sceneController is set, because it needs the scene controller's menu
        // animator.
        MenuStateMachine = new MenuStateMachine(sceneController.MenuAnimator);
    }

    public void OnDestroy()
    {
        Profile.OnLoadComplete -= InitSceleton;
    }

    private void InitSceleton()
    {
        Profile.Costume.UpdateView(Skeleton);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Clears fade, back and next buttons so the main menu shows without navigation.
    /// </summary>
    public void OnMainMenuShown()
    {
        RemoveFade();
        HideBackButton();
        HideNextButton();
    }

    #endregion

    #region Actions

    /// <summary>
    /// Opens the side menu as the current window and enables modal windows on the state machine.
    /// The tutorial shade handler is attached before Show is called, and it adds the weaponry
    /// tutorial shade only while that tutorial is available.
    /// </summary>
    private Window ShowMenu()
    {
        ShowObjectButtons();
        var sideMenu = UIBuilder.CreateWindow<SideMenuWindow>(sideMenuPrefab, ModalWindows, false, false);
        CurrentWindow = sideMenu;
        MenuStateMachine.SetModalWindowsEnabled(true);
        sideMenu.Showing += () =>
        {
            if (Profile.Tutorial.IsWeaponryWindowTutorialAvailable)
            {
                TutorialShade.Create(DeadlyRun.Assets.Source.DeadlyRun.Tutorial.Tools.TutorialShadeSequence.Weaponry);
            }
        };
        sideMenu.Show();

        return CurrentWindow;
    }
    
    public void RemoveFade()
    {
	    fadedBack?.Close();
	    fadedBack = null;
    }

    /// <summary>
    /// Create fade window behind any popup 
    /// </summary>
    /// <returns> is window created succesfully</returns>
    public bool ShowFade()
    {
	    // Returns false and creates nothing while a fade already exists, so repeated calls never
	    // stack fades.
	    if (fadedBack == null)
	    {
		    fadedBack = UIBuilder.CreateWindow<Window>(fadedBackPrefab, ModalWindows, true, true);
		    return true;
	    }
	    return false;
    }

    /// <summary>
    /// Adds a back button, then opens the customize window on the given tab and weapon, bound to
    /// the player skeleton.
    /// </summary>
    public CustomizeWindow ShowCustomizeWindow(CustomizeWindow.CustomizeTab startCustomizeTab, PlayerItemType focusToWeapon)
    {
        ShowBackButton();
	    CustomizeWindow window = UIBuilder.CreateWindow<CustomizeWindow>(inventoryWindowPrefab, ModalWindows, false, true);
        window.Init(Skeleton, startCustomizeTab, focusToWeapon);
        return window;
    }

    public MessagesWindow ShowMessagesWindow()
    {
        ShowBackButton();
        return UIBuilder.CreateWindow<MessagesWindow>(messagesWindowPrefab, ModalWindows, false, true);
    }

    [UsedImplicitly]
    public void OnQuestsClick()
    {
        ShowBackButton();
        ShowQuestsWindow();
    }

    public QuestListWindow ShowQuestsWindow()
    {
        return UIBuilder.CreateWindow<QuestListWindow>(questsWindowPrefab, ModalWindows, false, true);
    }

    public LeaderboardWindow ShowLeaderboardWindow()
    {
        LeaderboardWindow window =
                UIBuilder.CreateWindow<LeaderboardWindow>(leaderboardWindowPrefab, ModalWindows, false, true);
        window.Init();
        return window;
    }

    /// <summary>
    /// The flag is passed into the window's Init; this method itself does not touch the back
    /// button.
    /// </summary>
    public ChestRoomWindow ShowChestRoom(bool hideBackButton)
    {
        ChestRoomWindow window =
            UIBuilder.CreateWindow<ChestRoomWindow>(chestRoomWindowPrefab, ModalWindows, false, true);
        window.Init(hideBackButton);
        return window;
    }

    /// <summary>
    /// Shows the fade behind the window, then binds the create-zombie window to the player
    /// skeleton.
    /// </summary>
    public Window ShowCreateZombieMenu()
    {
		ShowFade();
        CreateZombieWindow window =
            UIBuilder.CreateWindow<CreateZombieWindow>(createZombieWindowPrefab, ModalWindows, false, true);
        window.Init(Skeleton);
        return window;
    }

    public Window ShowWeaponry()
    {
        WeaponryWindow window =
            UIBuilder.CreateWindow<WeaponryWindow>(weaponryWindowPrefab, ModalWindows, false, true);
        // The window gets the current game mode's weapon slots and the existing next button, which
        // is null when none exists.
        window.Init(MenuSceneController.Instance.GameMode.WeaponSlots);
        window.UpdateNextButton(FindObjectOfType<NextButton>());
        CurrentWindow = window;
        MenuStateMachine.SetModalWindowsEnabled(true);
        return CurrentWindow;
    }

    public Window ShowNoAdsPopUp()
    {
        return UIBuilder.CreatePopUpWithBackButton(noAdsPopUp, true, "PopUpWindows");
    }

    public UnlockWeaponSlotPopUp ShowUnlockWeaponSlotPopUp()
    {
        return UIBuilder.CreatePopUpWithBackButton(unlockWeaponSlotPopUp, true, "PopUpWindows");
    }
    
    public Window ShowDisconectedFromLobbyPopUp()
    {
        return UIBuilder.CreatePopUpWithBackButton(disconnectedFromLobbyPopUp, true, "PopUpWindows");
    }
    
    /// <summary>
    /// Needs a current window, since Close is called on it directly; afterwards no window receives
    /// back or next actions.
    /// </summary>
    public void CloseCurrentWindow()
    {
        CurrentWindow.Close();
        CurrentWindow = null;
    }

    /// <summary>
    /// Adds fade, back and next buttons, then makes the level selection the current window and
    /// enables modal windows.
    /// </summary>
    public Window ShowLevelSelection()
    {
	    ShowFade();
        ShowBackButton();
        ShowNextButton();
        CurrentWindow = UIBuilder.CreateWindow<SelectLevelWindow>(selectLevelPrefab, ModalWindows, false, true);
        MenuStateMachine.SetModalWindowsEnabled(true);
        return CurrentWindow;
    }

    public SettingsWindow ShowSettings()
    {
        return UIBuilder.CreatePopUpWithBackButton<SettingsWindow>(settingsWindow, true, "PopUpWindows");
    }

    public MessagePopUp ShowMessagePopUp()
    {
        return UIBuilder.CreatePopUpWithBackButton(messagePopUp, true, "PopUpWindows");
    }

    public void ShowBackButton()
    {
        // At most one back button: a new one is created only when none is found in the scene.
        if (!FindObjectOfType<BackButton>())
        {
            UIBuilder.CreateWindow<BackButton>(backPrefab, Navigation, false, true);
        }
    }

    public void HideBackButton()
    {
        var back = FindObjectOfType<BackButton>();

        if (back)
        {
            back.Close();
        }
    }

    public void ShowNextButton()
    {
        // With no next button, a new one is created and handed to the current window, if there is
        // one. An existing one is shown again and its isClosing flag cleared, so a button that is
        // closing is reused rather than duplicated.
        var next = FindObjectOfType<NextButton>();
        if (next == null)
        {
            next = UIBuilder.CreateWindow<NextButton>(nextPrefab, Navigation, false, true);
            CurrentWindow?.UpdateNextButton(FindObjectOfType<NextButton>());
        }
        else
        {
            next.Show();
            next.isClosing = false; 
        }
    }

    public void RestoreNextButton()
    {
        FindObjectOfType<NextButton>()?.Restore(true);
    }

    /// <summary>
    /// Returns true only if a next button existed and was closed.
    /// </summary>
    public bool HideNextButton()
    {
        var next = FindObjectOfType<NextButton>();

        if (next)
        {
            next.Close();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The state machine handles the click first, then the current window, if any, runs its back
    /// action.
    /// </summary>
    public void OnBackClicked()
    {
        MenuStateMachine.OnBackClicked();
        CurrentWindow?.OnBackAction();
    }

    public void OnNextClicked()
    {
        // Unity's boolean check is false for destroyed objects, so the next action goes only to a
        // current window that still exists.
        if (CurrentWindow && CurrentWindow.gameObject)
        {
            CurrentWindow?.OnNextAction();
        }
    }

    /// <summary>
    /// Fills the booster shop with one pair per booster in the profile's booster list, made of the
    /// booster type and its amount in the inventory chest.
    /// </summary>
    public Window ShowBoosterShop()
    {
        var window = UIBuilder.CreatePopUpWithBackButton(boosterShopWindow, true, "PopUpWindows");
        var panelData = Profile.Boostery.boosters.Select(booster => 
            new Tuple<BoosterType, int>(booster, Profile.Inventory.Chest.GetBoosterAmounts(booster))).ToList();
        window.Init(panelData);
        return window;
    }

    public void SelectLevel(string currentSelectedLevel)
    {
        LevelName = currentSelectedLevel;
    }

    /// <summary>
    /// Try to start race
    /// </summary>
    /// <returns>can start race, or not</returns>
    public bool TryToStartRace(bool fromMenu = true)
    {
        // Loads LevelName through the scene controller. The result decides the return value and,
        // from the menu, whether the state machine moves to level loading.
        bool canStartRace = sceneController.LoadLevel(LevelName);

        Debug.Log($"Can load: {canStartRace}");
        
        // From the menu, the name is cleared whether or not loading succeeded. Any other caller
        // keeps it, so it can try again with the same level.
        if (fromMenu)
        {
            if (canStartRace)
            {
                MenuStateMachine.SetLoadLevel();
            }

            LevelName = null;
        }
        return canStartRace;
    }

    public void UpdateNextButton(string text)
    {
        FindObjectOfType<NextButton>()?.UpdateText(text);
    }

    #endregion

    public Window ShowExtAppPopUp()
    {
        return UIBuilder.CreatePopUpWithBackButton(exitAppWindowPrefab, true, "PopUpWindows");
    }

    /// <summary>
    /// Shows the fade, then makes the friends window the current window and enables modal windows.
    /// </summary>
    public Window ShowPlayWithFriendsWindow()
    {
		ShowFade();
        CurrentWindow = UIBuilder.CreateWindow<FriendsWindow>(friendsWindow, ModalWindows, false, true);
        MenuStateMachine.SetModalWindowsEnabled(true);
        return CurrentWindow;
    }

    /// <summary>
    /// Confirmation pop-up for skipping a quest, built from skipQuestPrefab.
    /// </summary>
    public OkCancelWindow ShowQuestClosePopUp()
    {
        return UIBuilder.CreatePopUpWithBackButton(skipQuestPrefab, true, "PopUpWindows");
    }
}
