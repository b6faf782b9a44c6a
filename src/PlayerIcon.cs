/*
 * Moves a map icon between a start marker and a finish marker in step with a player's x progress
 * along the track, and shows the player's head inside it. Setting Player moves the player's
 * skeleton head under the icon, scaled by 5000, turned 270 degrees about y and placed first in
 * sibling order. The icon removes itself once the player reaches the finish state.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.States;
using UnityEngine;

public class PlayerIcon : MonoBehaviour
{
    [SerializeField] private GameObject Arrow;

    private PlayerController player;

    public PlayerController Player
    {
        get { return player;
        }
        set
        {
            player = value;

            var head = player.Skeleton.Head;
            head.transform.SetParent(transform, false);

            
            int scale = 5000;
            head.transform.localScale = new Vector3(scale, scale, scale);
            head.transform.rotation = Quaternion.Euler(0, 270, 0);
            head.transform.SetAsFirstSibling();
        }
    }
    
    public bool IsHighlighted { get; set; }

    public Transform StartTransform { get; set; }
    public Transform FinishTransform { get; set; }

    public float StartX { get; set; }
    public float FinishX { get; set; }

    private float trackLength;

    void Start()
    {
        if (IsHighlighted)
        {
            Arrow.SetActive(true);
        }

        // Computed once, so StartX and FinishX must be set before Start runs.
        trackLength = FinishX - StartX;
    }


    void Update()
    {
        // A destroyed player stops updates by removing only this component, which leaves the icon
        // in place.
        if (!Player)
        {
            Destroy(this);
            return;
        }
        
        
        if (Player.CurrentState.StateType == StateType.FinishState)
        {
            Destroy(gameObject);
            return;
        }
        
        // Example: StartX 0, FinishX 200 and player x 50 give t 0.25; Vector3.Lerp clamps t to
        // 0..1, and a zero or negative length pins the icon to the start.
        var t = trackLength > 0 ? (Player.transform.position.x - StartX) / trackLength : 0;

        transform.localPosition = Vector3.Lerp(StartTransform.localPosition, FinishTransform.localPosition, t);
    }
}
