/*
 * Kinds of item a player can use; None means no item, and LegoWeapon reports itself as Lego.
 */
namespace DeadlyRun.Game.Items.PlayerItems
{
    public enum PlayerItemType
    {
        None,
        Ufo,
        Tobasco,
        DiscoBall,
        DiscoMusic,
        ProtectiveHeadphones,
        AngelWings,
        ImmortalModfier,
        Fish,
        Lego,
        Missile,
        ProximityMine,
        VACUUM_CLEANER
    }
}
