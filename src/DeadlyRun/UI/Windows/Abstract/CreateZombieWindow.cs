#define ANALYTICS

using DeadlyRun.Configs;
using DeadlyRun.Controllers;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using Photon;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using Analytics;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class CreateZombieWindow : FacebookWindow
    {
        [SerializeField]
        [EditorAssigned]
        private GameObject caret;

        private Tween caretTween;

        [SerializeField]
        [EditorAssigned]
        private GameObject fbButtons;

        [SerializeField]
        [EditorAssigned]
        private InputField nameField;

        [SerializeField]
        [EditorAssigned]
        private ConnectFacebookHelpWindow prefab;

        
        private Skeleton skeleton;

        [SerializeField]
        [EditorAssigned]
        private Text textView;

        public void Init(Skeleton skeleton)
        {
            this.skeleton = skeleton;

            var name = Profile.Data.DisplayName;
            nameField.text = name;
            textView.text = name;

            nameField.onValueChanged.AddListener(OnTextFieldUpdated);
            nameField.onEndEdit.AddListener(OnNameInputComplete);

            caretTween =
                DOVirtual.DelayedCall(0.5f, () => { caret.SetActive(!caret.activeSelf); }).SetLoops(-1);



#if ANALYTICS
            An.TutorialFlow(TutorialPart.BackToMenu);
#endif
        }

        private void OnTextFieldUpdated(string text)
        {
            textView.text = nameField.text;
        }

        private void OnNameInputComplete(string text)
        {
            Profile.Data.UpdateDiplayName(nameField.text);
        }

        public override void OnOldFBAccountConected()
        {
            Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OldFbAccountLoaded();
            InternalNextAction();
        }

        public override void OnSuccess()
        {
            fbButtons.gameObject.SetActive(false);
        }

        public override void Restore()
        {
            Debug.Log("Restore zomie wndw");

            base.Restore();

            nameField.text = Profile.Data.DisplayName;
            Show();
        }

        public override void Show()
        {
            Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.ShowNextButton();

            base.Show();
        }

        [UsedImplicitly]
        public void RandomizeHead()
        {
            Profile.Costume.RandomHead(skeleton);
        }

        [UsedImplicitly]
        public void RandomizeSkin()
        {
            Profile.Costume.RandomSkin(skeleton);
        }

        [UsedImplicitly]
        public void RandomizeClothes()
        {
            var costume = Profile.Costume;
            costume.Clear();

            Profile.Inventory.RandomCostume(costume.CostumeIds).Select(id => AppConfig.ClothesConfig.clothes.Find(
                cloth => cloth.id == id)).ToList().ForEach(cloth => costume.Wear(cloth));

            costume.DressUp(skeleton);
        }

        [UsedImplicitly]
        public void ConnectToFb()
        {
            Connect(true);
        }

        [UsedImplicitly]
        public void Info()
        {
            Hide();

            var window = UIBuilder.CreateWindow<ConnectFacebookHelpWindow>(prefab, "ModalWindows");
            window.Init(this);
            Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.HideNextButton();
        }

        [UsedImplicitly]
        public void OnDestroy()
        {
            caretTween.Kill();
        }

        protected override void InternalNextAction()
        {
            Profile.Data.UpdateDiplayName(nameField.text, true);
            Profile.Costume.SaveZombieSkin();
            Profile.Tutorial.CompleteZombieCreation();
            Profile.Inventory.RemoveDefaultClothes(Profile.Costume.CostumeIds);
        }
    }
}
