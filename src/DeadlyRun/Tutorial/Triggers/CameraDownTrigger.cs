namespace DeadlyRun.Tutorial.Triggers
{
    /// <summary>
    /// Lowers the camera by one unit while the player is in the trigger and restores it on exit.
    /// </summary>
    public class CameraDownTrigger : TutorialTrigger
    {
        private CameraSmoothFollow2D cameraSmoothFollow2D;

        protected override bool timeScale => false;

        protected override void StartTutorial()
        {
            cameraSmoothFollow2D =
                FindObjectOfType<CameraSmoothFollow2D>();

            cameraSmoothFollow2D.Offset = new UnityEngine.Vector3(0, -1, 0);
        }

        /// <summary>
        /// Uses the camera found in StartTutorial, so an exit before the start finds the field
        /// unset.
        /// </summary>
        public void OnTriggerExit2D(UnityEngine.Collider2D collision)
        {
            End();

            cameraSmoothFollow2D.Offset = UnityEngine.Vector3.zero;
        }
    }
}
