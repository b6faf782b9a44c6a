/*
 * Finds the level descriptor in the open scenes and additively loads the scene named by its
 * Location, waiting for the load to complete.
 */
using System.Collections;
using DeadlyRun.Levels;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DeadlyRun.Queue.Commands
{
    public class LoadBackCommand : SimpleCommand
    {

        public override IEnumerator Update()
        {
            LevelDescriptor descriptor = Object.FindObjectOfType<LevelDescriptor>();
            AsyncOperation backasync = SceneManager.LoadSceneAsync(descriptor.Location.ToString(), LoadSceneMode.Additive);
            while (!backasync.isDone)
            {
                yield return null;
            }
            // One extra tick passes after the load before the command ends.
            yield return null;
        }
    }
}
