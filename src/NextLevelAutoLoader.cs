/*
 * Sets up the menu flow to load the named next level automatically. It also spawns an inter-scene
 * camera that persists across the scene loads.
 */
using DeadlyRun.Utils;
using UnityEngine;

public class NextLevelAutoLoader : MonoBehaviour
{
    public string NextLevelName;
    public void Start()
    {
        GameGlobalMonoBehaviour<MenuFlowController>.Instance.SelectLevel(NextLevelName);
        // The level must be selected before auto-loading is switched on.
        GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetAutoLoadNextLevel(true);

        var prefab = Instantiate(Resources.Load("Prefabs/Game/IntersceneCamera"));
        // Keeps the camera alive through the scene change it precedes.
        DontDestroyOnLoad(prefab);
    }
}
