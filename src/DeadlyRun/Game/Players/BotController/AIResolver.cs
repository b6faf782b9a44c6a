/*
 * Bot input handler that each frame either returns a JumpBeginCommand or null. PlayerAIController
 * sets the jump reach and bot number in Start and writes bounds, the current platform and
 * needCheckJump every Update. Awake must run first so the layer masks exist. HandleInput combines
 * random rolls from several checks into needJump, which persists between calls. A 50% baseline
 * jump is cancelled when ground lies just ahead. Reachable higher platforms, a platform face ahead
 * and an obstacle ahead can then each set it to true again.
 */
using System.Collections.Generic;
using DeadlyRun.Configs;
using DeadlyRun.Game.Players.Commands;
using DeadlyRun.UI.Controls;
using DeadlyRun.UI.Game.Items;
using UnityEngine;

namespace DeadlyRun.Game.Players.BotController
{
    [HideInInspector]
    public class AIResolver : CommandHandler
    {
        /// <summary>
        /// Written by the controller every frame; SortPlatforms takes its own copy as a parameter
        /// instead.
        /// </summary>
        public Bounds playerBounds;

        public float jumpMaxHeight;
        public float jumpDistance;
        public int BotNumber { get; set; }
        public PlatformLevelItem currentPlatform;

        private readonly List<PlatformLevelItem> allPlatforms = new List<PlatformLevelItem>();
        /// <summary>
        /// Platforms already picked as jump targets; when the bot stands on one, the ground-ahead
        /// check is skipped. OnRespawn clears the list.
        /// </summary>
        private readonly List<LevelItem> skipItems = new List<LevelItem>();
        private BotConfig config;
        private int platformLayer;
        private int obstacleLayer;
        public bool needCheckJump;
        private bool needJump;


        public void Awake()
        {
            // The layer indices are shifted into bit masks because Physics2D.Raycast takes a layer
            // mask.
            platformLayer = 1 << LayerMask.NameToLayer(GlobalConst.PLATFORM_LAYER);
            obstacleLayer = 1 << LayerMask.NameToLayer(GlobalConst.OBSTACLE_LAYER);
            config = AppConfig.BotConfig;
        }


        /// <summary>
        /// Sorts by the distance between each platform's left edge and the player's right edge,
        /// nearest first. With the player's right edge at 10, a platform starting at 12 (distance
        /// 2) comes before one starting at 7 (distance 3).
        /// </summary>
        public void SortPlatforms(Bounds playerBounds)
        {
            allPlatforms.AddRange(FindObjectsOfType<PlatformLevelItem>());
            allPlatforms.Sort((item, item2) =>
            {
                var positionX = item.Bounds.min.x;
                var platform1Deviation = Mathf.Abs(positionX - playerBounds.max.x);
                return platform1Deviation.CompareTo(Mathf.Abs(item2.Bounds.min.x - playerBounds.max.x));
            });
        }


        public override Command HandleInput()
        {
            if (needCheckJump)
            {
                // The bottom-front corner of the player, used as the base point for the rays.
                var origin = new Vector3(playerBounds.max.x, playerBounds.min.y);

                if (IsSuccess(0.5f))
                    NeedJump = true;

                //// Define if should jump from current platform
                if (currentPlatform != null && !skipItems.Contains(currentPlatform))
                {
                    // Casts down 3 units from 0.2 ahead and 0.3 above the feet. If a platform is
                    // found, the jump is cancelled. If not, the earlier value stands: either the
                    // 50% roll or the value from the previous call.
                    var hit = Physics2D.Raycast(origin + new Vector3(0.2f, .3f), Vector3.down,
                        3, platformLayer);
                    Debug.DrawLine(origin + new Vector3(0.3f, 0),
                        origin + new Vector3(0.3f, 0) + Vector3.down * 3, Color.cyan, 1);

                    if (hit.collider && hit.collider.GetComponent<PlatformLevelItem>())
                        if (IsSuccess(1f))
                            NeedJump = false;
                }
                else
                {
                    // IsSuccess(1f) always passes, because Random.value never exceeds 1.
                    if (IsSuccess(1f))
                        NeedJump = false;
                }

                // Define if should jump to next platform.
                for (var i = 0; i < allPlatforms.Count; i++)
                {
                    if (allPlatforms[i] == currentPlatform) continue;

                    var platform = allPlatforms[i];
                    // A platform counts when its left edge is ahead of the bot's center and within
                    // jumpDistance. Its top must also be more than 0.01 above the feet and no
                    // higher than jumpMaxHeight. With a reach of 2 and feet at 1, a top at 2.5
                    // qualifies and a top at 3.5 does not.
                    var distance = platform.Bounds.min.x - playerBounds.center.x;
                    if (distance < 0) continue;
                    if (distance > jumpDistance) continue;

                    var heightDelta = platform.Bounds.max.y - playerBounds.min.y;
                    if (heightDelta <= 0.01f) continue;

                    if (heightDelta <= jumpMaxHeight)
                    {
                        skipItems.Add(platform);
                        if (IsSuccess(Hardness()))
                            NeedJump = true;
                    }
                }

                {
                    // Casts forward from 1.3 ahead, just above the feet (a tenth of the
                    // half-height), over 0.3 of the base run speed, to catch a platform face in
                    // the way.
                    var eyeOrigin = origin;
                    eyeOrigin.y = playerBounds.min.y + playerBounds.extents.y / 10;
                    var eyeOffset = new Vector3(1.3f, 0);
                    var hit = Physics2D.Raycast(eyeOrigin + eyeOffset, Vector3.right,
                        AppConfig.GameConfig.BasicPlayerRunSpeed * 0.3f, platformLayer);

                    if (hit.collider && hit.collider.GetComponent<PlatformLevelItem>())
                        if (IsSuccess(Hardness()))
                            NeedJump = true;
                }

                //// Define if should jump to obstacle like fence.
                {
                    origin = new Vector3(playerBounds.max.x, playerBounds.min.y);

                    // Looks one unit ahead for anything on the obstacle layer, such as a fence.
                    var hit = Physics2D.Raycast(origin + new Vector3(0.1f, 0.1f), Vector3.right, 1, obstacleLayer);

                    if (hit.collider)
                    {
                        Debug.DrawLine(origin + new Vector3(0.1f, 0.1f),
                            origin + new Vector3(0.1f, 0.1f) + Vector3.right, Color.magenta, 1);
                        if (IsSuccess(Hardness()))
                            NeedJump = true;
                    }
                }

                // needJump is not reset after the command is returned, so it carries into the next
                // call unless a check clears it.
                if (NeedJump)
                {
                    Debug.DrawRay(transform.position, Vector3.up * 10, Color.green, 1);
                    return new JumpBeginCommand();
                }
            }

            return null;
        }

        /// <summary>
        /// Easy bots and unfinished race tutorials get a 0.005 chance. Otherwise the bot reads its
        /// own enum-offset parameter: BotNumber 1 reads BotJumpProbability_01, and BotNumber 3
        /// reads the value two entries later. Numbering is therefore expected to start at 1.
        /// </summary>
        private float Hardness()
        {
            if (IsEasy)
                return 0.005f;

            if (!Core.Players.Profile.Tutorial.IsRaceTutorialComplete)
                return 0.005f;

            return Core.Players.Profile.LocalPlayerValues.Get(PlayerParam.BotJumpProbability_01 +
                                                              (BotNumber - 1));
        }

        private bool NeedJump
        {
            get => needJump;
            set => needJump = value;
        }

        public bool IsEasy { get; set; }

        public void OnRespawn()
        {
            skipItems.Clear();
        }

        /// <summary>
        /// Random.value lies in the inclusive range 0 to 1, so a probability of 1 always succeeds
        /// and 0 succeeds only on an exact zero.
        /// </summary>
        private bool IsSuccess(float probability)
        {
            return Random.value <= probability;
        }
    }
}
