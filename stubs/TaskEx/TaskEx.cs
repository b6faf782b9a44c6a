// Stand-in for the async back-port's TaskEx: Delay waits game time on the engine loop.
using UnityEngine;

namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task Delay(int milliseconds) => EngineLoop.Delay(milliseconds / 1000f);
    }
}
