/*
 * Base for level items that need a Collider2D. It caches the collider's bounds in Awake and offers
 * an empty Interact hook.
 */
using DeadlyRun.Game.Players;
using UnityEngine;

namespace DeadlyRun.UI.Game.Items
{
    [RequireComponent(typeof(Collider2D))]
    public abstract class LevelItem : MonoBehaviour
    {
        public Bounds Bounds { get; private set; }

        public virtual void Awake()
        {
            // The bounds are read once, so later moves or resizes of the collider are not
            // reflected. Subclasses that override Awake must call this base method to set Bounds.
            this.Bounds = this.GetComponent<Collider2D>().bounds;
        }

        public virtual void Interact(PlayerController player)
        {
        }
    }
}
