/*
 * Puts one player's name on the left side of an entry and leaves the right text empty.
 */
namespace DeadlyRun.UI.Game.Hitlist.HitEvents
{
    public abstract class SinglePlayerEvent : HitEvent
    {
        public override string LeftText { get; }

        public override string RightText => "";

        protected SinglePlayerEvent(string player)
        {
            this.LeftText = player;
        }
    }
}
