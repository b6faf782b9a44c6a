/*
 * Declares an empty class with no members.
 */
namespace DeadlyRun.UI.Game.Items
{
    public class Nutrition
    {
    }
}
