/*
 * Reports player economy, races, tutorial steps, social actions and purchases to GameAnalytics,
 * with some milestones also sent to the Facebook SDK. Get and Spend methods send resource events:
 * the flow direction, a currency name, the amount, the source enum name and an item id cut to 16
 * characters. Per-race counters live in static fields. PlayRace zeroes them, GetBrains, UseBoost,
 * Fall, Respawn and UseWeapon add to them, and FinishRace reports them and zeroes them again.
 * Lifetime race and purchase counts, and once-only booster flags, are kept in PlayerPrefs under
 * keys that start with "An:".
 */
#define ANALYTICS

using System;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using GameAnalyticsSDK;
using Newtonsoft.Json;
using UnityEngine;

namespace Analytics
{
    /// <summary>
    /// All state is static, so every caller shares one set of race counters, and a second race
    /// started before the first finishes resets the first one's stats.
    /// </summary>
    public static class An
    {
        /// <summary>
        /// Number of UseWeapon calls since the last reset, reported by FinishRace as race:wpns.
        /// </summary>
        private static int totalWeaponsUsed;
        /// <summary>
        /// Currency names used as the GameAnalytics currency argument; each Get/Spend pair uses the
        /// same name, so sources and sinks of one currency are grouped together.
        /// </summary>
        private const string Boosters = "Boosters";
        private const string Keys = "Keys";
        private const string Tickets = "Tickets";
        private const string CoinZ = "CoinZ";
        private const string Teeth = "Teeth";
        private const string Exp = "Exp";

        /// <summary>
        /// A call to a method marked with this attribute is dropped wherever it is compiled without
        /// ANALYTICS defined; the define at the top only covers calls made from inside this file.
        /// </summary>
        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void GetXp(int amount, CurrencyItemType source)
        {
            // Experience has no item id parameter, so XP sources are told apart only by the source
            // enum name.
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, Exp, amount, source.ToString(), "");
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void GetCoinZ(int amount, CurrencyItemType source, string itemId = "_")
        {
            // The item id defaults to "_" and passes through NormalizeString, so an id longer than
            // 16 characters is sent as its first 16; a null id throws when its Length is read.
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, CoinZ, amount, source.ToString(), NormalizeString(itemId));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SpendCoinZ(int amount, CurrencyItemType source, string itemId = "_")
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, CoinZ, amount, source.ToString(), NormalizeString(itemId));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void GetGoldenTeeth(int amount, CurrencyItemType source, string itemId = "_")
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, Teeth, amount, source.ToString(), NormalizeString(itemId));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SpendGoldenTeeth(int amount, CurrencyItemType source, string itemId = "_")
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, Teeth, amount, source.ToString(), NormalizeString(itemId));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void GetBoosters(int amount, CurrencyItemType source, BoosterType type)
        {
            // The booster type name is the item id, for example "Speed" for BoosterType.Speed.
            var itemId = type.ToString();
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, Boosters, amount, source.ToString(), NormalizeString(itemId));

            // Only boosters gained through BuyBoosters go on to the once-only purchase flag; every
            // other source stops after the resource event.
            if (source != CurrencyItemType.BuyBoosters)
                return;

            // The key records that this booster type's first purchase was already reported, for
            // example "An:BoughtBooster:Speed". The design event fires only while the key is
            // absent, and NewDay deletes the key so the next purchase is reported again.
            var key = "An:BoughtBooster:" + type;
            if (!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetInt(key, 1);
                GameAnalytics.NewDesignEvent(string.Format("Boosters:UsersBought:{0}", type));
            }
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SpendBoosters(int amount, CurrencyItemType source, BoosterType type)
        {
            var itemId = type.ToString();
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, Boosters, amount, source.ToString(), NormalizeString(itemId));

            // Only spending in Arena, Race or FriendsRace counts as use for the once-only flag;
            // other sinks send just the resource event.
            bool inRace = source == CurrencyItemType.Arena || source == CurrencyItemType.Race || source == CurrencyItemType.FriendsRace;
            if (!inRace)
            {
                return;
            }

            // Works like the purchase flag above: the first race use of a type sends
            // Boosters:UsersUsed once, until NewDay deletes the key.
            var key = "An:UsedBooster:" + type;
            if (!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetInt(key, 1);
                GameAnalytics.NewDesignEvent(string.Format("Boosters:UsersUsed:{0}", type));
            }
        }

        /// <summary>
        /// Not conditional, so it runs in every build. It clears the used and bought flags of the
        /// four booster types named here, so their next use or purchase sends the design event
        /// again; only these four types are cleared.
        /// </summary>
        public static void NewDay()
        {
            PlayerPrefs.DeleteKey("An:UsedBooster:" + BoosterType.Acceleration);
            PlayerPrefs.DeleteKey("An:UsedBooster:" + BoosterType.Cooldown);
            PlayerPrefs.DeleteKey("An:UsedBooster:" + BoosterType.Jump);
            PlayerPrefs.DeleteKey("An:UsedBooster:" + BoosterType.Speed);
            PlayerPrefs.DeleteKey("An:BoughtBooster:" + BoosterType.Acceleration);
            PlayerPrefs.DeleteKey("An:BoughtBooster:" + BoosterType.Cooldown);
            PlayerPrefs.DeleteKey("An:BoughtBooster:" + BoosterType.Jump);
            PlayerPrefs.DeleteKey("An:BoughtBooster:" + BoosterType.Speed);
        }

        /// <summary>
        /// Returns the first 16 characters; shorter strings come back unchanged, so a 20-character
        /// id becomes its first 16 characters and "_" stays "_".
        /// </summary>
        private static string NormalizeString(string strType)
        {
           return strType.Substring(0, Mathf.Min(16, strType.Length));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void GetKeys(int amount, CurrencyItemType source)
        {
            // Keys have no item id parameter and always send "_".
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, Keys, amount, source.ToString(), "_");
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SpendKeys(int amount, CurrencyItemType source)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, Keys, amount, source.ToString(), "_");
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void GetTickets(int amount, CurrencyItemType source, string itemId = "_")
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, Tickets, amount, source.ToString(), NormalizeString(itemId));
        }
        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SpendTickets(int amount, CurrencyItemType source, string itemId = "_")
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, Tickets, amount, source.ToString(), NormalizeString(itemId));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void LevelUpProfile(int goldenTeethBefore, int coinZBefore, int level)
        {
            // Only the level reaches the event, as "Lvl" plus the number, so level 7 sends "Lvl7".
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, string.Format("Lvl{0}", level));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void PlayRace(RaceType raceType, string mapLevel)
        {
            // Zeroing at the start keeps counters from a race that never reached FinishRace out of
            // this race's report.
            ResetRaceStats();
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, raceType.ToString(), mapLevel);

            // Only Multi, Arena and Friends races add to the lifetime race count; other types,
            // such as Tutorial, send the progression event only.
            switch (raceType)
            {
                case RaceType.Multi:
                case RaceType.Arena:
                case RaceType.Friends:
                    IncreaseRacesStarts();
                    break;
            }
        }

        private static void IncreaseRacesStarts()
        {
            // -1 means the stored count has not been read yet this session; the first call loads
            // it from PlayerPrefs, or starts from 0 if none is stored.
            if (racesDone == -1)
            {
                if (PlayerPrefs.HasKey("An:RacesDone"))
                {
                    racesDone = PlayerPrefs.GetInt("An:RacesDone");
                }
                else
                {
                    racesDone = 0;
                }
            }
            racesDone++;
            // The count is saved after every increment, so it keeps growing across sessions.
            PlayerPrefs.SetInt("An:RacesDone", racesDone);
            // Only these milestone counts send an event: the 6th start sends nothing, and the 10th
            // sends progress:raceStart:race10.
            if (racesDone == 1 || racesDone == 2 || racesDone == 3 || racesDone == 4 || racesDone == 5 || racesDone == 10 || racesDone == 15 || racesDone == 20 || racesDone == 25 || racesDone == 35 || racesDone == 50 || racesDone == 100)
            {
                GameAnalytics.NewDesignEvent(string.Format("progress:raceStart:race{0}", racesDone));
            }
        }

        private static void IncreaseRacesFinishes(int finishPlace)
        {
            // The count is not increased here, so a finish carries the same number as the start of
            // the same race. If nothing was loaded this session, the stored value is used, or 1 if
            // none is stored.
            if(racesDone == -1)
            {
                if (PlayerPrefs.HasKey("An:RacesDone"))
                {
                    racesDone = PlayerPrefs.GetInt("An:RacesDone");
                }
                else
                {
                    racesDone = 1;
                }
            }

            //message like” race #1 – finished on fourth place”
            if (racesDone < 10)
            {
                // Races 1 to 9 each get their own event, with the finish place as the value; from
                // race 10 on, all share race10Plus.
                GameAnalytics.NewDesignEvent(string.Format("progress:racePlace:race{0}", racesDone), finishPlace);
            }
            else
            {
                GameAnalytics.NewDesignEvent(string.Format("progress:racePlace:race10Plus"), finishPlace);
            }
            // The milestones match those in IncreaseRacesStarts, so start and finish events for
            // race N can be compared.
            if (racesDone == 1 || racesDone == 2 || racesDone == 3 || racesDone == 4 || racesDone == 5 || racesDone == 10 || racesDone == 15 || racesDone == 20 || racesDone == 25 || racesDone == 35 || racesDone == 50 || racesDone == 100)
            {
                GameAnalytics.NewDesignEvent(string.Format("progress:raceFinish:race{0}", racesDone));
            }
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void BotsFinishRace(string mapLevel, int startPlace, int finishPlace, float time)
        {
            // Time goes in hundredths of a second, so 12.34 seconds sends 1234.
            GameAnalytics.NewDesignEvent(string.Format("bot:time:{0}", mapLevel), Mathf.RoundToInt(time * 100));
            // Finish place is grouped by map and by starting place, so results from each grid slot
            // can be compared.
            GameAnalytics.NewDesignEvent(string.Format("bot:fplace:{0}:{1}", mapLevel, startPlace), finishPlace);
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void BotsInRace(RaceType type, int count)
        {
            string typeStr = string.Empty; 
            // Maps each supported race type to a lowercase label; any other type throws
            // ArgumentOutOfRangeException before anything is sent.
            switch (type)
            {
                case RaceType.Multi: typeStr = "multi"; break;
                case RaceType.Arena: typeStr = "arena"; break;
                case RaceType.Friends: typeStr = "friends"; break;
                case RaceType.Tutorial: typeStr = "tutorial"; break;
                default: throw new ArgumentOutOfRangeException("type", type, null);
            }

            GameAnalytics.NewDesignEvent(string.Format("bot:count:{0}", typeStr), count);
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void FinishRace(RaceType raceType, string mapLevel, int startPlace, int finishPlace, float time)
        {
            // The race time, in hundredths, is the progression score.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, raceType.ToString(), mapLevel, Mathf.RoundToInt(time * 100));
            GameAnalytics.NewDesignEvent(string.Format("race:wpns:{0}", mapLevel), totalWeaponsUsed);
            GameAnalytics.NewDesignEvent(string.Format("race:boosts:{0}", mapLevel), boostsUsedPerRace);
            GameAnalytics.NewDesignEvent(string.Format("race:brains:{0}", mapLevel), brainsTakenPerRace);
            // Dividing by at least 1 keeps a race with no boosts at 0 instead of dividing by zero;
            // 3 boosts with power adding up to 7 send about 2.33.
            GameAnalytics.NewDesignEvent(string.Format("race:avgBoost:{0}", mapLevel), (float)totalBoostPower / Math.Max(boostsUsedPerRace, 1));
            // Average brains per boost, where each boost counts at most 3 brains, as capped by
            // GetBrains.
            GameAnalytics.NewDesignEvent(string.Format("race:avgBrains:{0}", mapLevel), (float)totalBrainsUsedForBoost / Math.Max(boostsUsedPerRace, 1));
            GameAnalytics.NewDesignEvent(string.Format("race:fplace:{0}:{1}", mapLevel, startPlace), finishPlace);
            GameAnalytics.NewDesignEvent(string.Format("race:falls:{0}", mapLevel), totalFallCount);
            GameAnalytics.NewDesignEvent(string.Format("race:resps:{0}", mapLevel), totalRespawnCount);

            // The reset has to come after the events above because they read these counters; it
            // keeps this race's stats out of the next race.
            ResetRaceStats();
            switch (raceType)
            {
                case RaceType.Multi:
                case RaceType.Arena:
                case RaceType.Friends:
                    // Finishes count for the same three race types as starts.
                    IncreaseRacesFinishes(finishPlace);
                    break;
            }
        }

        /// <summary>
        /// Private and conditional; calls to it from this file are kept because the file defines
        /// ANALYTICS.
        /// </summary>
        [System.Diagnostics.Conditional("ANALYTICS")]
        private static void ResetRaceStats()
        {
            totalWeaponsUsed = 0;
            boostsUsedPerRace = 0;
            brainsTakenBeforeBoost = 0;
            brainsTakenPerRace = 0;
            totalBoostPower = 0;
            totalBrainsUsedForBoost = 0;
            totalFallCount = 0;
            totalRespawnCount = 0;
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void GetBrains(int numberOfTotalPickedBrains, int numberOfPickedBrainsAfterBoost)
        {
            // Every pickup adds to the race total, but the count since the last boost stops at 3,
            // so 5 pickups before a boost count as 3.
            brainsTakenPerRace++;
            if (brainsTakenBeforeBoost < 3)
                brainsTakenBeforeBoost++;
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void FbFriendInvited()
        {
            GameAnalytics.NewDesignEvent("friends:FbInviteSended");
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void FriendAdded()
        {
            GameAnalytics.NewDesignEvent("friends:FriendAdded");
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void FriendRemoved()
        {
            GameAnalytics.NewDesignEvent("friends:friendRemoved");
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void UseBoost(BoostMultiplier usage, int countPerRace)
        {
            // Moves the capped brain count into the race total, adds the multiplier's enum value
            // as boost power, and starts a fresh brain count for the next boost. For example, 4
            // pickups followed by a boost add 3 brains.
            totalBrainsUsedForBoost += brainsTakenBeforeBoost;
            totalBoostPower += (int)usage;
            brainsTakenBeforeBoost = 0;
            boostsUsedPerRace++;
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void Fall()
        {
            totalFallCount++;
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void Respawn()
        {
            totalRespawnCount++;
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void UseWeapon(float timeAfterAvailable, int slotQueue, DeadlyRun.Game.Items.PlayerItems.PlayerItemType weaponType)
        {
            // How long the weapon waited after becoming available, and its slot position, are sent
            // as separate events per weapon type.
            GameAnalytics.NewDesignEvent(string.Format("wpn:time:{0}", weaponType), timeAfterAvailable);
            GameAnalytics.NewDesignEvent(string.Format("wpn:slot:{0}", weaponType), slotQueue);
            totalWeaponsUsed++;
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SetAbCustomDimension(int abCustomDimension)
        {
            // The A/B group number is sent as a string in custom dimension 01.
            GameAnalytics.SetCustomDimension01(abCustomDimension.ToString());
        }

        /// <summary>
        /// Maps a spent total to a band using thresholds 1, 2, 11, 26, 51 and 100: 0 gives 0, 1
        /// gives 1, 10 gives 2, 30 gives 4, and 100 or more gives 6.
        /// </summary>
        private static int GetSpentCategory(int sum)
        {
            var categoryId = 0;
            if (sum >= 1)
            {
                categoryId++;
                if (sum >= 2)
                {
                    categoryId++;
                    if (sum >= 11)
                    {
                        categoryId++;
                        if (sum >= 26)
                        {
                            categoryId++;
                            if (sum >= 51)
                            {
                                categoryId++;
                                if (sum >= 100)
                                {
                                    categoryId++;
                                }
                            }
                        }
                    }
                }
            }
            return categoryId;
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void PurchaseInApp(UnityEngine.Purchasing.Product product, DeadlyRun.Game.Players.Store.ShopItem item)
        {
            // The lifetime purchase count is updated first, so it counts even when the receipt
            // cannot be parsed below.
            IncreaseInAppsDone(item.DollarPrice);

            var price = (float)product.metadata.localizedPrice;
            var currency = product.metadata.isoCurrencyCode;
            // The Facebook purchase uses the store's localized price and ISO currency code, with
            // the item type as a parameter.
            Facebook.Unity.FB.LogPurchase(price, currency, new System.Collections.Generic.Dictionary<string, object> { { "type", item.Type.ToString() } });

            // Bands before and after adding the price show which spending thresholds this purchase
            // crossed.
            int minReachedCategory = GetSpentCategory(Profile.Data.SpentMoney);
            Profile.Data.SpentMoney += item.DollarPrice;
            int maxReachedCategory = GetSpentCategory(Profile.Data.SpentMoney);

            // The loop runs once for each band crossed, and the pre-increment names each newly
            // reached band in order. With 8 spent (band 2) and a 20 price, the total becomes 28
            // (band 4), and Spent11PlusDollar then Spent26PlusDollar are logged.
            for (int i = minReachedCategory; i < maxReachedCategory; ++i)
            {
                switch (++minReachedCategory)
                {
                    case 1:
                        Facebook.Unity.FB.LogAppEvent("Spent1PlusDollar");
                        Debug.Log("FB: Spent1PlusDollar");
                        break;

                    case 2:
                        Facebook.Unity.FB.LogAppEvent("Spent2PlusDollar");
                        Debug.Log("FB: Spent2PlusDollar");
                        break;

                    case 3:
                        Facebook.Unity.FB.LogAppEvent("Spent11PlusDollar");
                        Debug.Log("FB: Spent11PlusDollar");
                        break;

                    case 4:
                        Facebook.Unity.FB.LogAppEvent("Spent26PlusDollar");
                        Debug.Log("FB: Spent26PlusDollar");
                        break;

                    case 5:
                        Facebook.Unity.FB.LogAppEvent("Spent51PlusDollar");
                        Debug.Log("FB: Spent51PlusDollar");
                        break;

                    case 6:
                        Facebook.Unity.FB.LogAppEvent("Spent100PlusDollar");
                        Debug.Log("FB: Spent100PlusDollar");
                        break;
                }               
            }

            try
            {
                // These anonymous objects are templates for DeserializeAnonymousType. The receipt
                // is JSON whose Payload field is itself a JSON string holding json and signature.
                var googlePlayReceipt = new { Store = "", TransactionID = "", Payload = "" };
                var payload = new { json = "", signature = "" };

                var deserializedReceipt = JsonConvert.DeserializeAnonymousType(product.receipt, googlePlayReceipt);
                var deserializedPayload = JsonConvert.DeserializeAnonymousType(deserializedReceipt.Payload, payload);
                // The price is sent in hundredths with a truncating cast, so 0.99 sends 99.
                GameAnalytics.NewBusinessEventGooglePlay(product.metadata.isoCurrencyCode, (int)(product.metadata.localizedPrice * 100), item.Type.ToString(), item.Size.ToString(), "_", deserializedPayload.json, deserializedPayload.signature);
            }
            catch (Exception e)
            {
                // A receipt that cannot be parsed logs a warning and sends no business event; the
                // purchase count, Facebook purchase and spending-band events have already been
                // sent.
                Debug.LogWarning(string.Format("Error while deserializing store purchase receipt: {0}", e.Message));
                return;
            }
        }

        public static void OnPurchaseSumChanged()
        {
        }

        /// <summary>
        /// -1 means the stored count has not been loaded from PlayerPrefs yet this session.
        /// </summary>
        private static int racesDone = -1;
        private static int inAppsDone = -1;
        /// <summary>
        /// Per-race counters, zeroed together by ResetRaceStats.
        /// </summary>
        private static int brainsTakenPerRace = 0;
        private static int brainsTakenBeforeBoost = 0;
        private static int totalBrainsUsedForBoost = 0;
        private static int boostsUsedPerRace = 0;
        private static int totalBoostPower = 0;
        private static int totalFallCount = 0;
        private static int totalRespawnCount = 0;
        
        /// <summary>
        /// Keeps a lifetime purchase count in PlayerPrefs, loaded on first use like the race count.
        /// Purchases 1 to 5 each send their own event with the price as the value, and from the 6th
        /// on (for example the 7th) all send inapp6Plus.
        /// </summary>
        private static void IncreaseInAppsDone(int itemPrice)
        {
            if (inAppsDone == -1)
            {
                if (PlayerPrefs.HasKey("An:InAppsDone"))
                {
                    inAppsDone = PlayerPrefs.GetInt("An:InAppsDone");
                }
                else
                {
                    inAppsDone = 0;
                }
            }
            inAppsDone++;
            PlayerPrefs.SetInt("An:InAppsDone", inAppsDone);
            if (inAppsDone == 1 || inAppsDone == 2 || inAppsDone == 3 || inAppsDone == 4 || inAppsDone == 5)
            {
                GameAnalytics.NewDesignEvent(string.Format("inapps:inapp{0}", inAppsDone), itemPrice);
            }
            else if (inAppsDone > 5)
            {
                GameAnalytics.NewDesignEvent("inapps:inapp6Plus", itemPrice);
            }
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void TutorialFlow(TutorialPart part)
        {
            // Step names longer than 16 characters are sent as their first 16.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "TutorialSteps", NormalizeString(part.ToString()));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void TutorialRaceStart(TutorialPart part)
        {
            // "Start" is appended before truncation, so the whole suffix survives only when the
            // part name has 11 characters or fewer.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "TutorialSteps", NormalizeString(part + "Start"));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void TutorialRaceSkip(TutorialPart part)
        {
            // A skip is reported only while the race tutorial is not marked complete.
            if (Profile.Tutorial.IsRaceTutorialComplete) return;
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "TutorialSteps", "Skip", NormalizeString(part.ToString()));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void TutorialWeaponStart(string item)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "TutorialSteps", "Weapons", NormalizeString(item));
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SetLaunchTypeCustomDimension(string type)
        {
            GameAnalytics.SetCustomDimension02(type);
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void TotalPlayedMulti(int multiPlayed)
        {
            // The caller passes a running total; only totals of exactly 1, 3 and 6 log a Facebook
            // event.
            switch (multiPlayed)
            {
                case 1:
                    Facebook.Unity.FB.LogAppEvent("Played1Race");
                    break;
                case 3:
                    Facebook.Unity.FB.LogAppEvent("Played3Race");
                    break;
                case 6:
                    Facebook.Unity.FB.LogAppEvent("Played6Race");
                    break;
            }
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void TotalPlayedArena(int arenaPlayed)
        {
            // Arena totals 1 and 2 also send GameAnalytics design events, while 10 is logged to
            // Facebook only.
            switch (arenaPlayed)
            {
                case 1:
                    Facebook.Unity.FB.LogAppEvent("Played1Arena");
                    GameAnalytics.NewDesignEvent("progression:arena:arena1");
                    break;
                case 2:
                    Facebook.Unity.FB.LogAppEvent("Played2Arena");
                    GameAnalytics.NewDesignEvent("progression:arena:arena2");
                    break;
                case 10:
                    Facebook.Unity.FB.LogAppEvent("Played10Arena");
                    break;
            }
        }

        public static void ShowVideoAd(string place)
        {
            // Not conditional, and the place is appended as given, without truncation.
            GameAnalytics.NewDesignEvent("adClicks:" + place);
        }

        public static void ShowInterstitialAd(string place)
        {
            GameAnalytics.NewDesignEvent("InterstitialAd:" + place);
        }

        [System.Diagnostics.Conditional("ANALYTICS")]
        public static void SpendIapMoney(CurrencyItemType spendingOn, string itemId, float recentIapValue)
        {
            // Reports what the player spent on after an in-app purchase, keyed by category and
            // truncated item id, with the recent purchase value as the event value.
            GameAnalytics.NewDesignEvent(string.Format("PostIAP:{0}:{1}", spendingOn, NormalizeString(itemId)), recentIapValue);
        }
    }
}
