/*
 * Creates the race for the given game mode, hands it the game UI and registers it on the game
 * scene controller, then asks it to prepare over the Photon application. The command stays current
 * in the queue until the race raises Prepared. When the local player joins, that player is stored
 * on the controller and shown in the UI with its current weapons, and the screen fades in.
 */
using System.Collections;
using DeadlyRun.Game;
using DeadlyRun.Network.NetworkApplications;
using UnityEngine;

namespace DeadlyRun.Queue.Commands.Game
{
    public class PrepareRaceCommand : GameCommand
    {
        private readonly IGameMode mode;
        private bool racePrepared;
        private Race race;
        private bool tutorialRace;
        private readonly GameUIView gameUi;
        PhotonNetworkApplication networkApp;

        public PrepareRaceCommand(IGameMode mode, GameUIView gameUi, PhotonNetworkApplication application, bool tutorialRace)
        {
            this.mode = mode;
            this.gameUi = gameUi;
            this.tutorialRace = tutorialRace;
            networkApp = application;
        }

        public override void Start()
        {
            race = Race.Create(mode);
            race.GameUI = gameUi;
            GameController.Race = race;
            // Handlers are attached before Prepare is called, so events raised during that call
            // still reach them.
            race.Prepared += OnRacePrepared;
            race.MyPlayerJoined += RaceOnMyPlayerJoined;
            race.Prepare(networkApp);
        }

        private void RaceOnMyPlayerJoined()
        {
            Debug.Log("My player joined and spawned");
            var player = race.UserPlayer;
            GameController.LocalPlayer = player;

            gameUi.InitUserPlayer(player);
            gameUi.ChangeWeapon(player.CurrentWeapons, false);
            Fader.FadeIn();
        }

        private void OnRacePrepared()
        {
            racePrepared = true;
        }

        public override IEnumerator Update()
        {
            while (!racePrepared)
            {
                yield return null;
            }
            race.Prepared -= OnRacePrepared;
            race.MyPlayerJoined -= Fader.FadeIn;
        }
    }
}
