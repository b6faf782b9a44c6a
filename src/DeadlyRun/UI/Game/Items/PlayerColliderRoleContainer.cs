/*
 * Links a player's collider to the role flags and the network handler that InteractableWithPlayer
 * reads. Player is taken from the handler's playerController.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Networking;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    public class PlayerColliderRoleContainer : MonoBehaviour
    {
        public PlayerColliderRole Role;
        public NetworkPlayerHandler PlayerHandler;

        public PlayerController Player => this.PlayerHandler.playerController;
    }
}
