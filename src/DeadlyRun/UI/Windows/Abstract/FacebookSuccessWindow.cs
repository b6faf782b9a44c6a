/*
 * Adds a name label and a completion callback to the message pop-up. Init sets both along with the
 * parent, and Ok restores the parent and closes before invoking the callback, which may be null.
 */
using System;
using DeadlyRun.UI.Windows.Abstract;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class FacebookSuccessWindow : FacebookMessageWindow
    {
        [SerializeField]
        [EditorAssigned]
        private Text username;
        private Action callback;
        
        public void Init(string fbName, FacebookWindow parent, Action callback, bool alignCenter = false)
        {
            Init(parent, alignCenter);
            username.text = fbName;
            this.callback = callback;
        }
        
        [UsedImplicitly]
        public override void Ok()
        {
            base.Ok();
            callback?.Invoke();
        }
    }
}
