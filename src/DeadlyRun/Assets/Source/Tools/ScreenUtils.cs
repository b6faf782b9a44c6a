/*
 * Sorts the main camera's width-to-height aspect into one of four ratio buckets and reports
 * whether the screen is at least 3:2.
 */
using UnityEngine;

namespace DeadlyRun.Assets.Source.Tools
{
    public class ScreenUtils
    {
        public static AspectRatio AspectRatio
        {
            get
            {
                // Thresholds are checked from widest down: 1.78 gives _16x9, 1.6 gives _16x10, 1.5
                // gives _3x2, and 1.33 falls through to _4x3.
                if (Camera.main.aspect >= 1.7f)
                {
                    return AspectRatio._16x9;
                }
                else if (Camera.main.aspect >= 1.6f)
                {
                    return AspectRatio._16x10;
                }
                else if (Camera.main.aspect >= 1.5f)
                {
                    return AspectRatio._3x2;
                }
                else
                {
                    return AspectRatio._4x3;
                }
            }
        }

        public static bool TallScreen
        {
           // True for the _3x2, _16x10 and _16x9 buckets and false only for _4x3.
           get { return Camera.main.aspect >= 1.5f; } 
        }
    }
}
