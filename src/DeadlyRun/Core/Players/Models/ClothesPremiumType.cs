/*
 * Two grades of clothing item: Demo and Premium.
 */
namespace DeadlyRun.Core.Players.Models
{
    public enum ClothesPremiumType
    {
        Demo,
        Premium
    }
}
