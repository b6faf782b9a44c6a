/*
 * A set of screen aspect ratios, declared from 4x3 to 2x1.
 */
namespace DeadlyRun.Assets.Source.Tools
{
    public enum AspectRatio
    {
        _4x3,
        _3x2,
        _16x10,
        _16x9,
        _2x1
    }
}
