/*
 * The current UTC time in milliseconds since the Unix epoch.
 */
using System;

namespace Util
{
    public static class Extensions
    {
        public static long currentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
