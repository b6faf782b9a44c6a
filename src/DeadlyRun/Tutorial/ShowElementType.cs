/*
 * How a tutorial step treats a UI element: not shown, shown, or highlighted.
 */
namespace DeadlyRun.Tutorial
{
    public enum ShowElementType
    {
        DontShow,
        JustShow,
        Highlight
    }
}
