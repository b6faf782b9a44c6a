/*
 * Reloads LevelScene behind a screen fade. Once the fade-out callback runs, the fader object is
 * kept alive through the load, then the scene is unloaded and loaded again.
 */
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;

public class LevelLoader : GameGlobalMonoBehaviour<LevelLoader>
{
    public static readonly List<string> AllRaceLevels;

    [SerializeField] public string levelName = "SampleLevel";

    static LevelLoader()
    {
        // Level1 to Level9.
        AllRaceLevels = Enumerable.Range(1, 9)
                .Select(i => "Level" + i)
                .ToList();
    }

    public void LoadLevel()
    {
        Fader.FadeOut(() =>
        {
	        DontDestroyOnLoad(Fader.Instance);
	        SceneManager.UnloadScene("LevelScene");
            SceneManager.LoadScene("LevelScene"); 
        });
    }
}
