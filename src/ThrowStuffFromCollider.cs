/*
 * On each collision, either ignores the other collider for good, with a 50% chance, or knocks it
 * up and forward. The impulse scales with the linked player's current speed.
 */
using DeadlyRun.Game.Players;
using DeadlyRun.Game.Players.Networking;
using JetBrains.Annotations;
using UnityEngine;

public class ThrowStuffFromCollider : MonoBehaviour
{
    [CanBeNull, UsedImplicitly, SerializeField]
    private NetworkPlayerHandler player;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (Random.Range(0f, 1f) > 0.5)
        {
            // From then on, this pair of colliders never collides again, so each body is decided
            // only once.
            Physics2D.IgnoreCollision(GetComponent<Collider2D>(), coll.collider);
            return;
        }
        var speed = player.GetComponent<PlayerController>().CurrentSpeed;
        var angelDeg = 70;

        // Integer Range excludes its upper bound, so the angle falls between 50° and 89°.
        var randomAngleAddition = Random.Range(-20, 20);
        angelDeg = angelDeg + randomAngleAddition;
        var forceVector = new Vector2(Mathf.Cos(angelDeg * Mathf.Deg2Rad), Mathf.Sin(angelDeg * Mathf.Deg2Rad));

        // A speed of magnitude 5 gives an impulse of 15, applied at the first contact point.
        var force = speed.magnitude * 3;

        coll.rigidbody.AddForceAtPosition(forceVector * force, coll.contacts[0].point, ForceMode2D.Impulse);
    }
}
