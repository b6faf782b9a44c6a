using System;
using Base.Configs;
using DeadlyRun.Configs;
using DeadlyRun.Game.Players.Store;
using Random = UnityEngine.Random;

namespace DeadlyRun
{
    /// <summary>
    /// The game's configs, each read once from Resources/Config on first use, and the internet
    /// status changes that InternetChecker reports.
    /// </summary>
    public static class AppConfig
    {
        private const string DefaultClothesFile = "defaultclothes.json";
        private const string NamesFile = "names.json";
        private const string ShopItemsFile = "shopitems.json";

        private static GameConfig gameConfig;
        private static BotConfig botConfig;
        private static ClothesConfig clothesConfig;
        private static int[] defaultClothes;
        private static string[] names;
        private static ShopItem[] shopItems;

        public static GameConfig GameConfig => gameConfig ?? (gameConfig = FileUtils.LoadFromResources<GameConfig>(GameConfig.FileName));

        public static BotConfig BotConfig => botConfig ?? (botConfig = FileUtils.LoadFromResources<BotConfig>(BotConfig.FileName));

        public static ClothesConfig ClothesConfig => clothesConfig ?? (clothesConfig = FileUtils.LoadFromResources<ClothesConfig>(ClothesConfig.FileName));

        /// <summary>
        /// Ids of clothes that a new player finds opened, though not yet bought.
        /// </summary>
        public static int[] DefaultClothes => defaultClothes ?? (defaultClothes = FileUtils.LoadFromResources<int[]>(DefaultClothesFile));

        /// <summary>
        /// The banks' packs, in the order the banks show them.
        /// </summary>
        public static ShopItem[] ShopItems => shopItems ?? (shopItems = FileUtils.LoadFromResources<ShopItem[]>(ShopItemsFile));

        /// <summary>
        /// Raised with true when the network comes back and with false when it is lost.
        /// </summary>
        public static event Action<bool> InternetStatusChanged = a => { };

        public static void OnInternetStatusChanged(bool available)
        {
            InternetStatusChanged(available);
        }

        /// <summary>
        /// A bot's name, drawn from the names config.
        /// </summary>
        public static string RandomName()
        {
            if (names == null)
            {
                names = FileUtils.LoadFromResources<string[]>(NamesFile);
            }
            return names[Random.Range(0, names.Length)];
        }
    }
}
