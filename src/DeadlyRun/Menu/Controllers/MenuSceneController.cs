/*
 * Drives the menu scene by holding the chosen game mode and handing level loading to it. Init
 * builds and starts an execution queue. Start and AwakeAgain both run a coroutine that waits a
 * frame, reads MenuFlowController.Instance, and starts the menu state machine only once the race
 * tutorial is complete. AwakeAgain calls OnMainMenuLoaded at once, before that coroutine runs, so
 * it uses the menuFlow stored by an earlier run. SelectGameMode or LoadTutorialLevel has to run
 * before LoadLevel, RacePrice or GameMode, since all of them read selectedGameMode.
 */
using System.Collections;
using DeadlyRun.Queue;
using DeadlyRun.Game;
using DeadlyRun.Utils;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Items.PlayerItems;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.Menu.Controllers
{
    public class MenuSceneController : GameGlobalMonoBehaviour<MenuSceneController>
    {
		#region Variables
        private MenuFlowController menuFlow;
        
        public Animator MenuAnimator { get; private set;}
        
        public Price? RacePrice
        {
            get { return selectedGameMode.RacePrice; }
        }

        public IGameMode GameMode
        {
            get { return selectedGameMode; }
        }

        private ExecutionQueue queue;
        private IGameMode selectedGameMode;

        public bool IsLocalGameMode { get; set; }
        #endregion

		#region Monobehaviour callbacks
		[UsedImplicitly]
        public void Start()
        {
            MenuAnimator = GetComponent<Animator>();
            // The false argument marks a first start, as against a return handled by AwakeAgain.
            StartCoroutine(ProcessMapViewStart(false));
        }

        #endregion

        #region Class lifecycle



        protected override void AwakeAgain()
        {
            base.AwakeAgain();
            // The coroutine runs only from the next frame, so the call below still uses the
            // controller stored earlier.
            StartCoroutine(ProcessMapViewStart(true));
           
            menuFlow.MenuStateMachine.OnMainMenuLoaded();
            
        }

        protected override void Init()
        {
            base.Init();
            var massInjector = new MassInjector();
            // The queue gets a new MassInjector and starts processing here, so it is running
            // before any menu code uses it.
            queue = new ExecutionQueue(massInjector);
            queue.StartProcessing();
        }
         
        #endregion

		#region Irregular methods
        private IEnumerator ProcessMapViewStart(bool awakeAgain)
        {
            UnityEngine.Debug.Log("Suscribing in menu scene controller");
            // Waits one frame so that MenuFlowController.Instance is read only after this frame's
            // startup.
            yield return null;
            menuFlow = MenuFlowController.Instance;
            if (Profile.Tutorial.IsRaceTutorialComplete)
            {
                menuFlow.MenuStateMachine.SetTutorialRace(false);
                menuFlow.MenuStateMachine.InitMenuStartUp();    
            }           
        }
        
        public void SelectGameMode(IGameMode gameMode)
        {
            // Copies the controller's current local flag onto the mode, so a later change to
            // IsLocalGameMode does not reach a mode that is already selected.
            gameMode.IsLocal = IsLocalGameMode;
            selectedGameMode = gameMode;
            MenuFlowController.Instance.MenuStateMachine.SetGameMode(gameMode.RaceType);
        }

        public void LoadTutorialLevel(string levelname)
        {
            selectedGameMode = new TutorialMode();
            MenuFlowController.Instance.MenuStateMachine.SetGameMode(Analytics.RaceType.Tutorial);
            // Sets the profile's weapons to an empty list, so the tutorial run starts without
            // player items.
            Profile.Weapons = new System.Collections.Generic.List<PlayerItemType>();
            LoadLevel(levelname);
        }

        public bool LoadLevel(string levelName)
        {   
            var levelLoader = LevelLoader.Instance;
            levelLoader.levelName = levelName;
            // On failure it returns false and skips the unsubscribe step.
            var isSuccess = selectedGameMode.TryLoadLevel(levelLoader);
            if (!isSuccess)
                return false;
        
            Unsubscribe();
            return true;
        }

        private void Unsubscribe()
        {
        }
        #endregion
    }
}
