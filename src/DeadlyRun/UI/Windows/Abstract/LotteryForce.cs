using UnityEngine;

namespace DeadlyRun.UI.Windows.Abstract
{
    /// <summary>
    /// Shakes the weapon lottery's balls.
    /// </summary>
    public class LotteryForce : MonoBehaviour
    {
        /// <summary>
        /// Throws the ball in a random direction with a random strength from min to max.
        /// </summary>
        public static void PushBall(Rigidbody2D ball, int minForce, int maxForce)
        {
            float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float force = Random.Range(minForce, maxForce);
            ball.AddForceAtPosition(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * force, ball.transform.position, ForceMode2D.Impulse);
        }
    }
}
