/*
 * Keeps one persistent component that forwards each Escape key press to the menu flow controller's
 * back handling.
 */
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;

public class EscListener : MonoBehaviour
{
    public static EscListener Instance { get; private set; }

    private void Awake()
    {
        if (Instance)
        {
            // A second instance removes only this component, not its GameObject.
            Destroy(this);
        }
        else
        {
            DontDestroyOnLoad(this);
            Instance = this;
        }
    }

    [UsedImplicitly]
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.OnBackClicked();
        }
    }
}
