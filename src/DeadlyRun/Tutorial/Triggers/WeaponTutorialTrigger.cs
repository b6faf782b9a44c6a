/*
 * Weapon tutorial zone that leaves time scaling to the controller; on entry it shows the weapon
 * hint and ends the trigger at once.
 */
using UnityEngine;

namespace DeadlyRun.Tutorial.Triggers
{
    public class WeaponTutorialTrigger : TutorialTrigger
    {
        protected override bool timeScale
        {
            get
            {
                return false;
            }
        }

        protected override void StartTutorial()
        {
            Controllers.WeaponTutorialController.Instance.ShowWeaponTutorial();
            End();
        }
    }
}
