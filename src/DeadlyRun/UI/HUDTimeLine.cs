/*
 * Race progress strip for players. Init stores the x range, and AddIcon then creates one icon per
 * player under this object, at the start marker. Each icon gets the start and finish transforms,
 * that range and a highlight flag for the local player. Init must come first, because each icon
 * copies startX and finishX when it is created. Clear destroys every icon made so far.
 */
using System.Collections.Generic;
using DeadlyRun.Game.Players;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI
{
public class HUDTimeLine : MonoBehaviour
{
    public Image timeLineBack;
    public GameObject iconPrefab;
    public Transform start;
    public Transform finish;

    private float startX, finishX;
 

    public void Init(float startX, float finishX)
    {
        this.startX = startX;
        this.finishX = finishX;
    }
    
    public void AddIcon(PlayerController player, bool isLocalPlayer)
    {
        var icon = Instantiate(iconPrefab);

        icons.Add(icon);

        icon.transform.SetParent(this.transform);
        icon.transform.localPosition = start.localPosition;
        
        var scale = 1f;
        // The two-argument Vector3 constructor sets z to 0, so the icon's z scale is 0.
        icon.transform.localScale = new Vector3(scale, scale);

        var playerIcon = icon.GetComponent<PlayerIcon>();

        playerIcon.Player = player;
        playerIcon.IsHighlighted = isLocalPlayer;

        playerIcon.StartTransform = start;
        playerIcon.FinishTransform = finish;
        playerIcon.StartX = startX;
        playerIcon.FinishX = finishX;
    }

    /// <summary>
    /// Destroys the icons and empties the list, so a second Clear finds nothing destroyed.
    /// </summary>
    public void Clear()
    {
        foreach (var icon in icons)
        {
            Destroy(icon.gameObject);
        }
        icons.Clear();
    }

    /// <summary>
    /// Every created icon is recorded here so Clear can destroy it.
    /// </summary>
    List<GameObject> icons = new List<GameObject>();
}
}
