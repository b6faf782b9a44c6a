/*
 * A shop item backed by a store Product whose purchase is handed to the global Store instance.
 */
using DeadlyRun.Utils;
using UnityEngine.Purchasing;

namespace DeadlyRun.Game.Players.Store
{
    public abstract class AppStoreProduct : ShopItem
    {
        public string StoreName { get; set; }
        public Product Product { get; set; }

        public override void Buy()
        {
           GameGlobalMonoBehaviour<Base.Store.Store>.Instance.BuyItem(this);
        }
    }
}
