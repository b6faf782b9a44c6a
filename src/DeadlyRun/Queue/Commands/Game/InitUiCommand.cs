/*
 * When started, asks the injected game scene controller to subscribe; the background prefab given
 * to the constructor is kept in a field.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace DeadlyRun.Queue.Commands.Game{
    public class InitUiCommand : GameCommand{
        private readonly GameObject backgroundPrefab;

        public InitUiCommand(GameObject backgroundPrefab){
            this.backgroundPrefab = backgroundPrefab;
        }

        public override void Start(){
            GameController.Subscribe();
        }
    }
}
