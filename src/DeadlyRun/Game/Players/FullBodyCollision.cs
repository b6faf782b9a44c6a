/*
 * Relays Unity's 2D trigger callbacks on this object as C# events, so other components can react
 * to enter, exit and stay contacts.
 */
using System;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
    public class FullBodyCollision : MonoBehaviour
    {
        public event Action<Collider2D> OnTriggerEnter;
        public event Action<Collider2D> OnTrigerExit;
        /// <summary>
        /// Starts with an empty handler, so the stay relay needs no null check.
        /// </summary>
        public event Action<Collider2D> OnTriggerStay = (a => { });

        void OnTriggerEnter2D(Collider2D otherCollider)
        {
            if (OnTriggerEnter != null)
                OnTriggerEnter(otherCollider);
        }

        void OnTriggerExit2D(Collider2D otherCollider)
        {
            if (OnTrigerExit != null)
                OnTrigerExit(otherCollider);
        }

        void OnTriggerStay2D(Collider2D otherCollider)
        {
            OnTriggerStay(otherCollider);
        }
    }
}
