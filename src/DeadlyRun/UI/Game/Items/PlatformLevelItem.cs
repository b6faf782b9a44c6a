/*
 * Marks platforms as walls in the editor and draws gizmos for them. In edit mode, Update probes a
 * point just below and to the left of the platform to set isWallAuto. IsWall lets a manual setting
 * override that result, and OnDrawGizmos shows non-respawn platforms and walls.
 */
using System.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DeadlyRun.UI.Game.Items
{
    [ExecuteInEditMode]
    public class PlatformLevelItem : LevelItem
    {
        [SerializeField, EditorAssigned]
        public bool RespawnPlatform;

        /// <summary>
        /// Serialized, so the value from the last edit-mode check is saved with the scene and read
        /// at play time.
        /// </summary>
        [SerializeField]
        private bool isWallAuto = false;

        [SerializeField, EditorAssigned]
        public WallStatus IsWallManual;

        /// <summary>
        /// Yes and No force the result. Any other WallStatus value falls back to the value detected
        /// in the editor.
        /// </summary>
        public bool IsWall => this.IsWallManual == WallStatus.Yes ? true : this.IsWallManual == WallStatus.No ? false : this.isWallAuto;

        [Conditional("UNITY_EDITOR")]
        private void Update()
        {
            // The check only runs while editing, so play mode keeps the saved value.
            if (Application.isPlaying)
            {
                return;
            }

            var scale = this.gameObject.transform.lossyScale;

            // Finds the point half the scale plus 0.5 beyond the lower-left corner. For position
            // (10, 5) and scale (4, 2), the probe is at (7.5, 3.5).
            var point = this.transform.position - (scale / 2 + new Vector3(0.5f, 0.5f));

            // Only colliders on the "platform" layer count. When one is found, a small black cross
            // marks the probe point.
            if (Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("platform")))
            {
                Debug.DrawLine(point + new Vector3(-0.25f, -0.25f), point + new Vector3(0.25f, 0.25f), Color.black);
                Debug.DrawLine(point + new Vector3(0.25f, -0.25f), point + new Vector3(-0.25f, 0.25f), Color.black);
                this.isWallAuto = true;
            }
            else
            {
                this.isWallAuto = false;
            }
        }

        public void OnDrawGizmos()
        {
            // Non-respawn platforms get a red wire box the size of their scale.
            if (!this.RespawnPlatform)
            {
                Gizmos.color = Color.red;
                var scale = this.gameObject.transform.lossyScale;
                Gizmos.DrawWireCube(this.transform.position, scale);
            }

            if (this.IsWall)
            {
                Gizmos.color = Color.blue;
                var scale = this.gameObject.transform.lossyScale;
                // Walls get a thin blue bar, 1.2 times the platform's height, centred on its left
                // edge.
                var size = new Vector3(0.2f, this.gameObject.transform.lossyScale.y * 1.2f);
                Gizmos.DrawWireCube(new Vector3(this.transform.position.x - scale.x / 2, this.transform.position.y), size);
            }
        }
    }
}
