/*
 * Drives a player's Animator and visual effects, and mirrors them across the network through
 * Photon RPCs. Public actions such as Jump or Fall reset and set triggers through SetTrigger, and
 * only the owning client sends it. Speed grades from the locally controlled player's stomach tween
 * the run-speed parameter and spawn or remove a trail. InitOrder must run before blinking, because
 * it fills the renderer list that UpdateBlinking walks.
 */
using System.Linq;
using DeadlyRun.Configs;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
    public class PlayerAnimator : Photon.MonoBehaviour
    {
        private Animator animator;
        protected const string IdleAnimationTrigger = "idle";
        protected const float IdleBreathAnimationId = 0.0f;
        protected const string PrepareAnimationTrigger = "prepare";
        protected const string PrepareAnimationTypeVarName = "idleType";
        protected const string RunSpeed = "runSpeed";
        protected const int PrepareAnimationsCount = 6;
        public const string RunAnimationTrigger = "run";
        public const string JumpAnimationTrigger = "jump";
        public const string DanceAnimationTrigger = "dance";
        public const string JumpFinishAnimationTrigger = "jumpFinish";
        public const string FallAnimationTrigger = "fall";
        public const string StandUpAnimationTrigger = "standUp";
        public const string EatAnimationTrigger = "eat";
        public const string ThrowBackAnimationTrigger = "throw_back";
        public const string FinishAnimationTrigger = "finish";
        public const string FinishAnimationTypeValName = "placeOnFinish";
        public const int WinAnimationsCount = 3;
        public const int LoseAnimationsCount = 3;
        public const string WinAnimationTypeVarName = "finishWinType";
        public const string LoseAnimationTypeVarName = "finishLoseType";

        public Animator Animator
        {
            // Finds the first Animator on this object or its children on the first read, then
            // caches it.
            get { return animator ?? (animator = GetComponentInChildren<Animator>()); }
            private set { animator = value; }
        }

        public PlayerSounds Sounds;

        private float currentRunSpeed;

        public const string DanceTypeVarName = "danceType";
        protected SpriteRenderer[] renderers;
        private Tweener speedTweener;
        [SerializeField] private Transform trailParent;
        [SerializeField] private GameObject trailPrefab;
        private Transform currentTrail;
        private PlayerController playerController;

        void Start()
        {
            playerController = GetComponent<PlayerController>();

            // Only the locally controlled player subscribes, so speed grade changes come from the
            // owner and reach other clients through the RPC.
            if (playerController.IsControlledLocally)
            {
                playerController.Stomach.FoodEaten += OnSpeedGradeChanged;
            }

            
        }

        void OnSpeedGradeChanged(int grade)
        {
            photonView.RPC("ChangeSpeedGrade", PhotonTargets.All, grade);
            ChangeSpeedGrade(grade);
        }


        [PunRPC]
        void ChangeSpeedGrade(int grade)
        {
            // Folds the grade into three levels: 0 stays 0, 1 or 2 become 1, and anything else,
            // negatives included, becomes 2.
            switch (grade)
            {
                 case (0):
                    grade = 0;
                    break;
                 case (1):
                 case (2):
                    grade = 1;
                    break;
                 default:
                    grade = 2;
                    break;
            }

            speedTweener.Kill();
            // The target is grade / 2, so 0, 0.5 or 1, reached over half a second. The old tween
            // is killed first so two tweens never write the parameter at once.
            speedTweener = DOVirtual.Float(currentRunSpeed, grade / 2f, 0.5f, OnSpeedUpdate);

            // A trail is created only when none exists, so repeated nonzero grades keep a single
            // trail under trailParent.
            if (grade > 0 && !currentTrail)
            {
                var go = Instantiate(trailPrefab, Vector3.zero, Quaternion.identity);
                currentTrail = go.transform;
                currentTrail.parent = trailParent;
                currentTrail.localPosition = Vector3.zero;
            }

            if (grade == 0 && currentTrail)
            {
                // The trail is detached before the delayed destroy, so for its last two seconds it
                // no longer moves with the player.
                currentTrail.SetParent(null);
                Destroy(currentTrail.gameObject, 2f);
                currentTrail = null;
            }
        }


        void OnSpeedChanged(Vector3 speed)
        {
            float startSpeed = GameGlobalMonoBehaviour<RunTimeConfig>.Instance.GetBasic(PlayerParam.Speed);
            float maxSpeedGrade = startSpeed*1.4f;

            // Maps speed.x onto 0..1 between base speed and 1.4 times base. With base 10, a speed
            // of 12 gives 0.5, and values outside that range are clamped.
            float t = Mathf.InverseLerp(startSpeed, maxSpeedGrade, speed.x);
            speedTweener.Kill();

            speedTweener = DOVirtual.Float(currentRunSpeed, t, 0.5f, OnSpeedUpdate);
        }

        private void OnSpeedUpdate(float value)
        {
            // Reads the backing field, so nothing is applied or recorded until the Animator
            // property has been read once.
            if(!animator)   
                return;

            animator.SetFloat(RunSpeed, value);
            currentRunSpeed = value;
        }

        private void SetTrigger(string name)
        {
            // On clients that do not own the view this call does nothing. AllBuffered also runs
            // the trigger on the sender and stores it for clients that join later.
            if (photonView.isMine)
            {
                photonView.RPC("SetTriggerRemote", PhotonTargets.AllBuffered, name);
            }
        }

        private void ResetTrigger(string name)
        {
            if (photonView.isMine)
            {
                photonView.RPC("ResetTriggerRemote", PhotonTargets.AllBuffered, name);
            }
        }

        [PunRPC]
        void ResetTriggerRemote(string name)
        {
            Animator.ResetTrigger(name);
        }

        [PunRPC]
        void SetTriggerRemote(string name)
        {
            Animator.SetTrigger(name);

            if (name == DanceAnimationTrigger)
            {
                // Each receiving client rolls its own value, giving 0, 0.25, 0.5 or 0.75.
                var danceType = Random.Range(0, 4);
                Animator.SetFloat(DanceTypeVarName, danceType / 4f);
            }
        }

        public void Fall()
        {
            // Pending stand-up and run triggers are cleared so they cannot fire once the fall
            // starts.
            ResetTrigger(StandUpAnimationTrigger);
            ResetTrigger(RunAnimationTrigger);

            SetTrigger(FallAnimationTrigger);
        }

        public void Eat()
        {
            // While layer 0 is in the FallDown state the eat is skipped entirely, and so is the
            // controller's Eat call.
            if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("FallDown"))
            {
                SetTrigger(EatAnimationTrigger);
                playerController.Eat();
            }
        }

        public void Finish(int place)
        {
            
            SetTrigger(FinishAnimationTrigger);            

            // The place and the variant blend values are set only on the local Animator, not
            // through an RPC.
            Animator.SetInteger(FinishAnimationTypeValName, place);
            // Place 1 or lower picks a win variant. Every other place picks a lose variant.
            if(place <=1)
            {
                int winAnimType = Random.Range(0, WinAnimationsCount);
                // Rolls 0..2 over 2, giving 0, 0.5 or 1.
                Animator.SetFloat(WinAnimationTypeVarName, (float)winAnimType / (WinAnimationsCount - 1));
            }
            else
            {
                int loseAnimType = Random.Range(0, LoseAnimationsCount);
                Animator.SetFloat(LoseAnimationTypeVarName, (float) loseAnimType / (LoseAnimationsCount - 1));
            }
       }

        public void Jump()
        {
            ResetTrigger(JumpFinishAnimationTrigger);
            SetTrigger(JumpAnimationTrigger);
        }

        public void Run()
        {
            SetTrigger(RunAnimationTrigger);
        }

        public void ThrowBack()
        {
            SetTrigger(ThrowBackAnimationTrigger);
        }

        public void StandUp()
        {
            SetTrigger(StandUpAnimationTrigger); 
        }
        public void Prepare()
        {
            SetTrigger(PrepareAnimationTrigger);
            // Rolls 0..5 over 5, so values run from 0 up to 1.
            int prepareAnimationType = Random.Range(0, PrepareAnimationsCount);
            Animator.SetFloat(PrepareAnimationTypeVarName, prepareAnimationType / 5f);
        }

        public void EndJump()
        {
            SetTrigger(JumpFinishAnimationTrigger);
            // Jump is reset after jumpFinish is set, so a still-pending jump trigger does not fire
            // again.
            ResetTrigger(JumpAnimationTrigger);
        }

        public void UpdateBlinking(float value)
        {
            // Skips destroyed renderers. The renderers field stays null until InitOrder has run.
            foreach (var r in renderers.Where(r => r))
            {
                Color c = r.material.color;
                c.a = value;
                r.material.color = c;
            }
        }


        public void StopBlink()
        {
            UpdateBlinking(1f);
        }

        public void InitOrder(int order)
        {
            renderers = GetComponentsInChildren<SpriteRenderer>(true);
            foreach (var r in renderers)
            {
                // Adds rather than assigns. Order 2 turns a sorting order of 5 into 2005, and a
                // second call adds another 2000.
                r.sortingOrder += order*1000;
            }
        }

        public void Dance()
        {
            // Run is reset so a pending run trigger does not override the dance.
            ResetTrigger(RunAnimationTrigger);
            SetTrigger(DanceAnimationTrigger);
        }
    }
}
