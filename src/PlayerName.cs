/*
 * Shows a remote player's name above their character, fades it in, and later floats it away and
 * destroys it. The name is shown only outside the tutorial race.
 */
using System.Collections;
using DeadlyRun.Game.Players.Networking;
using DG.Tweening;
using DeadlyRun.UI.Game;
using JetBrains.Annotations;

using UnityEngine;
using UnityEngine.UI;
using Utils;

public class PlayerName : MonoBehaviour
{
    [CanBeNull, UsedImplicitly, SerializeField, EditorAssigned]
    private Text text;

    [UsedImplicitly]
    IEnumerator Start()
    {
        var player = GetComponentInParent<DeadlyRun.Game.Players.PlayerController>();
        // The local player's own label, and every label in a tutorial race, is hidden and never
        // animated.
        if (player.IsControlledByLocalPlayer ||
            SingletonMonoBehaviour<GameSceneController>.Instance.Race is TutorialRace)
        {
            text.gameObject.SetActive(false);
            yield break;
        }

        // Starts fully transparent so ShowSmoothly can fade it in.
        text.color = new Color(1, 1, 1, 0);

        Object.FindObjectOfType<GameSceneController>().Race.Prepared += RaceOnPrepared;
        // The half-second wait delays the reveal after spawning.
        yield return new WaitForSeconds(0.5f);

        ShowSmoothly();
    }

    private void RaceOnPrepared()
    {
        // The name stays on screen for 3.3 s after the race is prepared, then leaves.
        DOVirtual.DelayedCall(3.3f, RemoveName);
    }

    void RemoveName()
    {
        // Rises 0.4 units from wherever it is while fading over the same 0.7 s. The whole name
        // object is destroyed once the fade ends.
        transform.DOLocalMoveY(0.4f, 0.7f).SetRelative().SetEase(Ease.InSine);

        text.DOColor(new Color(1,1,1,0), 0.7f).SetEase(Ease.InSine).OnComplete(
            () =>
            {
                Destroy(gameObject);
            });
    }

    private void ShowSmoothly()
    {
        var handler = GetComponentInParent<NetworkPlayerHandler>();
        text.text = handler.playerController.Name;

        var effectDelay = 0.7f;

        // From with SetRelative starts the label 0.4 units above its resting place and drops it
        // back over 0.7 s. The colour fade starts 0.3 s later, so both finish by 1.0 s.
        transform.DOLocalMoveY(0.4f, effectDelay).From().SetRelative().SetEase(Ease.OutSine);
        text.DOColor(Color.white, effectDelay).SetEase(Ease.OutSine).SetDelay(0.3f);
    }
}
