/*
 * Lowers the camera while the local player passes through this trigger. Starting sets the follow
 * offset of the scene's CameraSmoothFollow2D one unit down, and the local player's exit ends the
 * trigger and resets the offset to zero.
 */
namespace DeadlyRun.Tutorial.Triggers
{
    public class CameraDownTrigger : TutorialTrigger
    {
        private CameraSmoothFollow2D cameraSmoothFollow2D;

        protected override bool timeScale => false;

        /// <summary>
        /// No End here, so the trigger stays open until the exit handler below ends it.
        /// </summary>
        protected override void StartTutorial()
        {
            cameraSmoothFollow2D =
                FindObjectOfType<CameraSmoothFollow2D>();

            cameraSmoothFollow2D.Offset = new UnityEngine.Vector3(0, -1, 0);
        }

        /// <summary>
        /// Only the local player's exit, once StartTutorial has found the camera, restores it.
        /// </summary>
        public void OnTriggerExit2D(UnityEngine.Collider2D collision)
        {
            var playerController = collision.gameObject.GetComponent<Game.Players.PlayerController>();
            if (cameraSmoothFollow2D == null || playerController == null || !playerController.IsControlledByLocalPlayer)
                return;

            End();

            cameraSmoothFollow2D.Offset = UnityEngine.Vector3.zero;
        }
    }
}
