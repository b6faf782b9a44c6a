/*
 * Global store of zombie head and jaw sprites and skin colors. It offers helpers that draw random
 * indices and apply chosen indices to a Skeleton.
 */
using System.Collections.Generic;
using DeadlyRun.Game.Players;
using JetBrains.Annotations;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using DeadlyRun.Utils;

namespace DeadlyRun.UI
{
    public class ZombieSkin : GameGlobalMonoBehaviour<ZombieSkin>
    {
        [SerializeField, EditorAssigned]
        public List<Sprite> Heads;
        [SerializeField, EditorAssigned]
        public List<Sprite> Jaws;
        [SerializeField, EditorAssigned]
        public List<Color> Colors;

        /// <summary>
        /// Each read draws a new random index, so two reads can return different sprites.
        /// </summary>
        public Sprite RadnomHead => Heads[RandomHeadIndex];
        public Sprite RadnomJaw => Jaws[RandomJawIndex];
        /// <summary>
        /// The integer Random.Range excludes its upper bound; with 3 heads the result is 0, 1 or 2.
        /// </summary>
        public int RandomHeadIndex => Random.Range(0, Heads.Count);
        public int RandomJawIndex => Random.Range(0, Jaws.Count);

        public int RandomColorIndex(int exclude = -1)
        {
            var res = exclude;
            // Draws again until the index differs from exclude. The default -1 can never be drawn,
            // so it returns after one draw. Example: with 4 colors and exclude 2, the result is 0,
            // 1 or 3.
            while(res == exclude)
                res = Random.Range(0, Colors.Count);

            return res;
        }

        public void UpdateHead(Skeleton skeleton, int head, int jaw)
        {
            skeleton.UpdateHead(Heads[head], Jaws[jaw]);
        }

        public void UpdateSkin(Skeleton skeleton, int color)
        {
            skeleton.UpdateSkinColor(Colors[color]);
        }
    }
}
