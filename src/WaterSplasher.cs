/*
 * Spawns a splash effect two units above the player each time the PlayerController on the same
 * object reports drowning.
 */
using DeadlyRun.Game.Players;
using UnityEngine;

public class WaterSplasher : MonoBehaviour
{
    public GameObject SplashFx;

    PlayerController playerController;

    void Start()
    {
        // Needs a PlayerController on this same GameObject.
        playerController = GetComponent<PlayerController>();
        playerController.Drowned += PlayerControllerOnDrowned;
    }

    private void PlayerControllerOnDrowned()
    {
        Instantiate(SplashFx, transform.position + new Vector3(0, 2), Quaternion.identity);
    }
}
