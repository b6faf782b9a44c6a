/*
 * Holds sprites and prefabs set in the inspector on one scene instance, and exposes them through
 * static accessors that read Instance. Reward and status icons are returned as shared sprites,
 * while GetIconView and GetBoosterView clone prefabs. The list lookups cast an enum to int, so
 * each list's order must match its enum.
 */
using System.Collections.Generic;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.UI.Components.Views;
using DeadlyRun.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.Game.Players.Rewards
{
    public class Icons : GameGlobalMonoBehaviour<Icons>
    {
        #region Icons

        [EditorAssigned, SerializeField] private Sprite coins;
        [EditorAssigned, SerializeField] private Sprite coinsSmall;
        [EditorAssigned, SerializeField] private Sprite exp;
        [EditorAssigned, SerializeField] private Sprite teeth;
        [EditorAssigned, SerializeField] private Sprite key;
        [EditorAssigned, SerializeField] private Sprite ticket;
        [EditorAssigned, SerializeField] private Sprite ticketBig;

        /// <summary>
        /// These lists are indexed by an enum's integer value, so inspector order must match the
        /// enum's declared values; a value past the list's end throws ArgumentOutOfRangeException.
        /// </summary>
        [EditorAssigned, SerializeField] private List<Sprite> parameters;
        [EditorAssigned, SerializeField] private List<Sprite> weaponHits;
        [EditorAssigned, SerializeField] private List<PotionView> boosters;

        #endregion

        #region PlayerInfo

        [SerializeField, EditorAssigned] private Image iconPrefab;
        [SerializeField, EditorAssigned] private Sprite disconnectIcon;
        [SerializeField, EditorAssigned] private Sprite shieldIcon;
        [SerializeField, EditorAssigned] private Sprite finishIcon;

        public static Sprite DisconnectIcon { get { return Instance.disconnectIcon; } }
        public static Sprite ShieldIcon { get { return Instance.shieldIcon; } }
        public static Sprite FinishIcon { get { return Instance.finishIcon; } }
        #endregion

        #region Sprite finders

        /// <summary>
        /// Only Coins has a small variant, so other types ignore small; a RewardType with no case
        /// returns null.
        /// </summary>
        public static Sprite GetRewardIcon(RewardType type, bool small = false)
        {
            switch (type)
            {
                case RewardType.Coins: return small ? Instance.coinsSmall : Instance.coins;
                case RewardType.Teeth: return Instance.teeth;
                case RewardType.Exp: return Instance.exp;
                case RewardType.Key: return Instance.key;
                case RewardType.Ticket: return Instance.ticket;
            }

            return null;
        }

        public static Image GetIconView()
        {
            // Each call creates a new Image object from the prefab, which the caller must parent
            // and destroy.
            return Instantiate(Instance.iconPrefab);
        }

        public static PotionView GetBoosterView(BoosterType type)
        {
            // Clones the booster view stored at index (int)type, so every call yields a separate
            // object.
            return Instantiate(Instance.boosters[(int) type]);
        }

        public static Sprite GetParameterIcon(Configs.PlayerParam param)
        {
            return Instance.parameters[(int) param];
        }

        public static Sprite GetWeaponHitIcon(PlayerItemType type)
        {
            return Instance.weaponHits[(int)type];
        }
        #endregion
    }
}
