/*
 * Loads the named scene additively and holds the queue until the load completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DeadlyRun.Queue.Commands.Game
{
    public class LoadStageCommand : SimpleCommand
    {
        private string levelName;

        public LoadStageCommand(string levelName)
        {
            this.levelName = levelName;
        }

        public override IEnumerator Update()
        {
            AsyncOperation async = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
            // Polled once per queue tick; when the loop exits, the enumerator is exhausted and the
            // queue ends the command.
            while (!async.isDone)
            {
                yield return null;
            }
        }
    }
}
