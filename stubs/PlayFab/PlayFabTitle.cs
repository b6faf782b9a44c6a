// Stand-in for the game's PlayFab title (the server side, not SDK API): accounts, user data, statistics and leaderboard,
// virtual currencies, catalog and inventory, shared groups, friends, receipts and the CloudScript functions the game calls.
// Everything lives in one JSON file in EngineLoop.DataFolder (or DEADLYRUN_PLAYFAB_TITLE), read again when it changed on disk
// and saved after each change, under a lock shared with other processes on the same file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using static PlayFab.PlayFabErrorCode;

namespace PlayFab
{
    /// <summary>
    /// Keeps a whole title's server state as one Store object. Every call reaches that object
    /// through S, which reloads it whenever the file's write time or length differs from the stamp
    /// of the last read or write, and every change ends in Save, which restamps the file. The
    /// logged-in player is only the PlayFabId held in session: LogIn sets it, and EngineLoop's
    /// reset clears it. Me and RequireSession depend on it. Rejections are thrown as Failure with a
    /// PlayFab error code. Internal methods answer the client API's calls, and public ones let a
    /// test act as any player without logging in.
    /// </summary>
    public static class PlayFabTitle
    {
        public const string FileName = "playfab-title.json";
        // Title settings: not dropped by EngineLoop.Reset (the server's clock and setting outlive a game restart).
        public static string MinimumVersion = Environment.GetEnvironmentVariable("DEADLYRUN_PLAYFAB_MIN_VERSION") ?? "0";
        public static TimeSpan ServerTimeOffset = TimeSpan.Zero;
        public static DateTime Now => DateTime.UtcNow + ServerTimeOffset;
        static readonly TimeSpan OnlineWindow = TimeSpan.FromSeconds(20);
        const string Password = "Password";

        internal sealed class Failure : Exception
        {
            public readonly PlayFabErrorCode Code;
            public Failure(PlayFabErrorCode code, string message) : base(message) { Code = code; }
        }

        class Account
        {
            public string PlayFabId, CustomId, Username, Password, Email, FacebookId, FacebookToken, DisplayName, PushToken, Device;
            public bool Banned;
            public DateTime? LastPing;
            public Dictionary<string, UserDataRecord> Data = new();
            public Dictionary<string, int> Statistics = new();
            public Dictionary<string, int> Currency = new();
            public List<ItemInstance> Inventory = new();
            public List<string> Friends = new();
        }

        class Group { public List<string> Members = new(); public Dictionary<string, SharedGroupDataRecord> Data = new(); }

        class Store
        {
            public uint NextUid = 1;
            public ulong NextId = 1;
            public Dictionary<string, Account> Accounts = new();
            public Dictionary<string, Group> Groups = new();
            public List<string> AcceptedReceipts = new(), UsedReceipts = new();
        }

        class CatalogItem { public string DisplayName, Currency; public int Price; public int? Uses; public List<string> Bundle; public Dictionary<string, int> BundleCurrency; }

        static readonly string[] Currencies = { "CZ", "GT" };
        // The title's catalog: the free start pack, a one-use bundle that brings the starting balances.
        static readonly Dictionary<string, CatalogItem> Catalog = new()
        {
            ["StartPack"] = new CatalogItem { DisplayName = "Start Pack", Currency = "CZ", Price = 0, Uses = 1, Bundle = new(), BundleCurrency = new() { ["CZ"] = 500, ["GT"] = 20 } },
            // Teeth packs sold for real money: granted when their receipt is validated.
            ["com.quaravoinc.deadlyrun.coins1.google"] = new CatalogItem { DisplayName = "Teeth Pack 1", Uses = 1, Bundle = new(), BundleCurrency = new() { ["GT"] = 10 } },
            ["com.quaravoinc.deadlyrun.coins2.google"] = new CatalogItem { DisplayName = "Teeth Pack 2", Uses = 1, Bundle = new(), BundleCurrency = new() { ["GT"] = 60 } },
            ["com.quaravoinc.deadlyrun.coins3.google"] = new CatalogItem { DisplayName = "Teeth Pack 3", Uses = 1, Bundle = new(), BundleCurrency = new() { ["GT"] = 130 } },
        };

        static Store store;
        static string storePath;
        static (DateTime, long) storeStamp;
        static FileStream titleLock;
        static int lockDepth;
        static string session;

        static PlayFabTitle()
        {
            EngineLoop.Resetting += () =>
            {
                store = null;
                session = null;
                PlayFabGoogleCloudMessaging._RegistrationReadyCallback = null;
                PlayFabGoogleCloudMessaging._RegistrationCallback = null;
                PlayFabGoogleCloudMessaging._MessageCallback = null;
            };
        }

        // DEADLYRUN_PLAYFAB_TITLE names the title's file, so that hosts with their own data folders share one title.
        static string TitlePath
        {
            get
            {
                var f = Environment.GetEnvironmentVariable("DEADLYRUN_PLAYFAB_TITLE");
                return string.IsNullOrEmpty(f) ? Path.Combine(EngineLoop.DataFolder, FileName) : Path.GetFullPath(f);
            }
        }

        static (DateTime, long) Stamp(string path) { var f = new FileInfo(path); return f.Exists ? (f.LastWriteTimeUtc, f.Length) : default; }

        // Read again when another process changed the file.
        static Store S
        {
            get
            {
                var path = TitlePath;
                if (store == null || storePath != path || storeStamp != Stamp(path))
                    Locked(() =>
                    {
                        store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : new Store();
                        storePath = path;
                        return storeStamp = Stamp(path);
                    });
                return store;
            }
        }

        static void Save() => Locked(() =>
        {
            var last = Stamp(storePath).Item1;
            File.WriteAllText(storePath, JsonConvert.SerializeObject(store, Formatting.Indented));
            // The file system's clock is coarser than two changes: each write gets a time of its own, so readers see it.
            File.SetLastWriteTimeUtc(storePath, DateTime.UtcNow > last ? DateTime.UtcNow : last.AddTicks(1));
            return storeStamp = Stamp(storePath);
        });

        // One change at a time across processes: an exclusive open of a lock file beside the title's, held for the whole call.
        internal static T Locked<T>(Func<T> work)
        {
            if (lockDepth == 0)
            {
                var path = TitlePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                for (int i = 0; titleLock == null; i++)
                    try { titleLock = new FileStream(path + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                    catch (IOException) when (i < 1000) { System.Threading.Thread.Sleep(5); }
            }
            lockDepth++;
            try { return work(); }
            finally { if (--lockDepth == 0) { titleLock.Dispose(); titleLock = null; } }
        }

        static Failure Fail(PlayFabErrorCode code, string message) => new Failure(code, message);
        static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        static string Date(DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        static string UidName(uint uid) => "deadlyrun" + uid.ToString().PadLeft(6, '0');

        internal static void RequireSession()
        {
            if (session == null || !S.Accounts.ContainsKey(session)) throw Fail(NotAuthenticated, "Must be logged in to call this method");
        }

        static Account Me => S.Accounts[session];
        static Account Find(string playFabId) =>
            playFabId != null && S.Accounts.TryGetValue(playFabId, out var a) ? a : throw Fail(AccountNotFound, "User not found: " + playFabId);
        static Account ByName(string username) =>
            S.Accounts.Values.FirstOrDefault(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));

        static Account NewAccount()
        {
            var a = new Account { PlayFabId = (0xD000000000000000UL | S.NextId++).ToString("X") };
            foreach (var c in Currencies) a.Currency[c] = 0;
            S.Accounts[a.PlayFabId] = a;
            return a;
        }

        static LoginResult LogIn(Account a, bool created)
        {
            if (a.Banned) throw Fail(AccountBanned, "The account making this request is currently banned");
            session = a.PlayFabId;
            Save();
            // The LoginResult here carries only PlayFabId and NewlyCreated. PlayFab's result also
            // returns a SessionTicket and other fields, which stay null in this stub.
            return new LoginResult { PlayFabId = a.PlayFabId, NewlyCreated = created };
        }

        static void Write(Account a, string key, string value, UserDataPermission permission = UserDataPermission.Public)
        {
            if (value == null) a.Data.Remove(key);
            else a.Data[key] = new UserDataRecord { Value = value, LastUpdated = Now, Permission = permission };
        }

        static UserAccountInfo Info(Account a) => new UserAccountInfo { PlayFabId = a.PlayFabId, Username = a.Username };

        static Dictionary<string, UserDataRecord> Records(Account a, List<string> keys, bool own) => a.Data
            .Where(kv => (keys == null || keys.Count == 0 || keys.Contains(kv.Key)) && (own || kv.Value.Permission == UserDataPermission.Public))
            .ToDictionary(kv => kv.Key, kv => Copy(kv.Value));

        // --- accounts ---

        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest r)
        {
            if (string.IsNullOrEmpty(r.CustomId)) throw Fail(InvalidParams, "CustomId is required");
            var a = S.Accounts.Values.FirstOrDefault(x => x.CustomId == r.CustomId);
            if (a != null) return LogIn(a, false);
            if (r.CreateAccount != true) throw Fail(AccountNotFound, "User not found");
            a = NewAccount();
            a.CustomId = r.CustomId;
            return LogIn(a, true);
        }

        internal static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest r)
        {
            var a = ByName(r.Username) ?? throw Fail(AccountNotFound, "User not found");
            if (a.Password != r.Password) throw Fail(InvalidUsernameOrPassword, "Invalid username or password");
            return LogIn(a, false);
        }

        internal static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest r)
        {
            // Only a non-empty username and a password of at least six characters are checked
            // here. PlayFab also bounds the username's length (3 to 20 characters) and the
            // password's upper length.
            if (string.IsNullOrEmpty(r.Username) || string.IsNullOrEmpty(r.Password) || r.Password.Length < 6) throw Fail(InvalidParams, "Invalid username or password");
            if (ByName(r.Username) != null) throw Fail(UsernameNotAvailable, "Username not available");
            if (r.Email != null && S.Accounts.Values.Any(x => x.Email == r.Email)) throw Fail(EmailAddressNotAvailable, "Email address not available");
            var a = NewAccount();
            a.Username = r.Username;
            a.Password = r.Password;
            a.Email = r.Email;
            LogIn(a, true);
            return new RegisterPlayFabUserResult { PlayFabId = a.PlayFabId, Username = a.Username };
        }

        // A token names the Facebook stand-in's current user when it is the current token; else it is known by the token an
        // account last used, and an unknown token stands for its own Facebook user.
        static string FacebookUser(string token)
        {
            if (string.IsNullOrEmpty(token)) throw Fail(InvalidParams, "AccessToken is required");
            var current = Facebook.Unity.AccessToken.CurrentAccessToken;
            return current != null && current.TokenString == token && current.UserId != null ? current.UserId : token;
        }

        static Account ByFacebook(string fbId, string token) => S.Accounts.Values.FirstOrDefault(x => x.FacebookId == fbId || x.FacebookToken == token);

        internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest r)
        {
            var fb = FacebookUser(r.AccessToken);
            var a = ByFacebook(fb, r.AccessToken);
            bool created = a == null;
            if (created)
            {
                if (r.CreateAccount != true) throw Fail(AccountNotFound, "User not found");
                a = NewAccount();
                a.FacebookId = fb;
            }
            a.FacebookToken = r.AccessToken;
            return LogIn(a, created);
        }

        internal static LinkFacebookAccountResult LinkFacebookAccount(LinkFacebookAccountRequest r)
        {
            var fb = FacebookUser(r.AccessToken);
            var other = ByFacebook(fb, r.AccessToken);
            if (other != null && other != Me) throw Fail(LinkedAccountAlreadyClaimed, "Another user is already linked to this Facebook account");
            Me.FacebookId = fb;
            Me.FacebookToken = r.AccessToken;
            Save();
            return new LinkFacebookAccountResult();
        }

        /// <summary>
        /// Only Username is read. A request that names the account by PlayFabId, Email or
        /// TitleDisplayName still answers for the logged-in player in this stub, where PlayFab
        /// would look that account up.
        /// </summary>
        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r) =>
            new GetAccountInfoResult { AccountInfo = Info(r.Username == null ? Me : ByName(r.Username) ?? throw Fail(AccountNotFound, "User not found")) };

        /// <summary>
        /// Only four of the request's flags are honoured: AccountInfo, UserData, UserInventory and
        /// UserVirtualCurrency. Statistics, title data, the profile and the other payload parts
        /// stay null whatever is asked. Inventory and currency are given only for the caller's own
        /// account.
        /// </summary>
        internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest r)
        {
            var a = r.PlayFabId == null ? Me : Find(r.PlayFabId);
            bool own = a == Me;
            var p = r.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams();
            return new GetPlayerCombinedInfoResult
            {
                PlayFabId = a.PlayFabId,
                InfoResultPayload = new GetPlayerCombinedInfoResultPayload
                {
                    AccountInfo = p.GetUserAccountInfo ? Info(a) : null,
                    UserData = p.GetUserData ? Records(a, null, own) : null,
                    UserInventory = p.GetUserInventory && own ? Copy(a.Inventory) : null,
                    UserVirtualCurrency = p.GetUserVirtualCurrency && own ? new Dictionary<string, int>(a.Currency) : null,
                }
            };
        }

        // --- user data, statistics, leaderboard ---

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
        {
            foreach (var kv in r.Data ?? new Dictionary<string, string>()) Write(Me, kv.Key, kv.Value, r.Permission ?? UserDataPermission.Private);
            Save();
            return new UpdateUserDataResult();
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest r) => new GetUserDataResult { Data = Records(Me, r.Keys, true) };

        /// <summary>
        /// Each update simply overwrites the stored value, and any version in the request is
        /// ignored. PlayFab instead applies the aggregation method the title sets for that
        /// statistic, such as keeping the maximum or summing.
        /// </summary>
        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest r)
        {
            foreach (var s in r.Statistics ?? new List<StatisticUpdate>()) Me.Statistics[s.StatisticName] = s.Value;
            Save();
            return new UpdatePlayerStatisticsResult();
        }

        static List<PlayerLeaderboardEntry> Board(string stat) => S.Accounts.Values
            .Where(a => a.Statistics.ContainsKey(stat))
            .OrderByDescending(a => a.Statistics[stat]).ThenBy(a => a.PlayFabId, StringComparer.Ordinal)
            .Select((a, i) => new PlayerLeaderboardEntry { PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, StatValue = a.Statistics[stat], Position = i })
            .ToList();

        static int Count(int? max) => Math.Clamp(max ?? 10, 1, 100);

        internal static GetLeaderboardResult GetLeaderboard(GetLeaderboardRequest r) =>
            new GetLeaderboardResult { Leaderboard = Board(r.StatisticName).Skip(Math.Max(0, r.StartPosition)).Take(Count(r.MaxResultsCount)).ToList() };

        internal static GetLeaderboardAroundPlayerResult GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest r)
        {
            var board = Board(r.StatisticName);
            var player = r.PlayFabId == null ? Me : Find(r.PlayFabId);
            int n = Count(r.MaxResultsCount), i = board.FindIndex(e => e.PlayFabId == player.PlayFabId);
            if (i < 0)
            {
                i = board.Count;
                board.Add(new PlayerLeaderboardEntry { PlayFabId = player.PlayFabId, DisplayName = player.DisplayName, Position = i });
            }
            int start = Math.Max(0, Math.Min(i - (n - 1) / 2, board.Count - n));
            return new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(start).Take(n).ToList() };
        }

        // --- currencies and items ---

        internal static ModifyUserVirtualCurrencyResult ModifyCurrency(string currency, int amount, int sign)
        {
            if (amount < 0) throw Fail(InvalidParams, "Amount must be positive");
            if (currency == null || !Me.Currency.ContainsKey(currency)) throw Fail(InvalidVirtualCurrency, "Unknown virtual currency " + currency);
            if (Me.Currency[currency] + sign * amount < 0) throw Fail(InsufficientFunds, "Insufficient " + currency);
            Me.Currency[currency] += sign * amount;
            Save();
            return new ModifyUserVirtualCurrencyResult();
        }

        static ItemInstance Grant(Account a, string itemId)
        {
            var c = Catalog[itemId];
            var item = new ItemInstance
            {
                ItemInstanceId = (0xA000000000000000UL | S.NextId++).ToString("X"), ItemId = itemId, DisplayName = c.DisplayName,
                RemainingUses = c.Uses, BundleContents = c.Bundle == null ? null : new List<string>(c.Bundle),
            };
            a.Inventory.Add(item);
            return item;
        }

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest r)
        {
            if (r.ItemId == null || !Catalog.TryGetValue(r.ItemId, out var c)) throw Fail(ItemNotFound, "Item not found in the catalog: " + r.ItemId);
            if (r.VirtualCurrency != c.Currency || r.Price != c.Price) throw Fail(WrongPrice, "Price does not match the catalog");
            if (Me.Currency[c.Currency] < c.Price) throw Fail(InsufficientFunds, "Insufficient " + c.Currency);
            Me.Currency[c.Currency] -= c.Price;
            var items = new List<ItemInstance> { Grant(Me, r.ItemId) };
            foreach (var id in c.Bundle ?? new List<string>()) items.Add(Grant(Me, id));
            foreach (var kv in c.BundleCurrency ?? new Dictionary<string, int>()) Me.Currency[kv.Key] += kv.Value;
            Save();
            return new PurchaseItemResult { Items = Copy(items) };
        }

        internal static ConsumeItemResult ConsumeItem(ConsumeItemRequest r)
        {
            var item = Me.Inventory.FirstOrDefault(x => x.ItemInstanceId == r.ItemInstanceId) ?? throw Fail(ItemNotFound, "Item not found: " + r.ItemInstanceId);
            if (r.ConsumeCount < 1 || item.RemainingUses == null || item.RemainingUses < r.ConsumeCount) throw Fail(NoRemainingUses, "Not enough uses left");
            item.RemainingUses -= r.ConsumeCount;
            if (item.RemainingUses == 0) Me.Inventory.Remove(item);
            Save();
            return new ConsumeItemResult();
        }

        // The billing stand-in's test-only success path registers the purchase data (the receipt's inner "json") it issued.
        internal static void AcceptReceipt(string receiptJson)
        {
            if (!S.AcceptedReceipts.Contains(receiptJson)) S.AcceptedReceipts.Add(receiptJson);
            Save();
        }

        /// <summary>
        /// A receipt passes only if AcceptReceipt registered it first, and nothing is checked with
        /// Google Play as PlayFab does. For a known productId, only the product's bundle currency
        /// is credited. No item instance is added to the inventory, where PlayFab grants the
        /// matching catalog item.
        /// </summary>
        internal static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest r)
        {
            if (S.UsedReceipts.Contains(r.ReceiptJson)) throw Fail(ReceiptAlreadyUsed, "Receipt already used");
            if (r.ReceiptJson == null || !S.AcceptedReceipts.Remove(r.ReceiptJson)) throw Fail(InvalidReceipt, "Receipt is invalid");
            S.UsedReceipts.Add(r.ReceiptJson);
            var productId = (string)Newtonsoft.Json.Linq.JObject.Parse(r.ReceiptJson)["productId"];
            if (productId != null && Catalog.TryGetValue(productId, out var c))
            {
                foreach (var kv in c.BundleCurrency) Me.Currency[kv.Key] += kv.Value;
            }
            Save();
            return new ValidateGooglePlayPurchaseResult();
        }

        internal static AndroidDevicePushNotificationRegistrationResult RegisterPushToken(AndroidDevicePushNotificationRegistrationRequest r)
        {
            if (string.IsNullOrEmpty(r.DeviceToken)) throw Fail(InvalidParams, "DeviceToken is required");
            Me.PushToken = r.DeviceToken;
            Save();
            return new AndroidDevicePushNotificationRegistrationResult();
        }

        // --- shared groups (any player may read one; only members change it) ---

        static Group GroupOf(string id) => id != null && S.Groups.TryGetValue(id, out var g) ? g : throw Fail(InvalidSharedGroupId, "No shared group " + id);

        static Group MemberGroup(string id)
        {
            var g = GroupOf(id);
            if (!g.Members.Contains(session)) throw Fail(NotAuthorized, "Not a member of shared group " + id);
            return g;
        }

        internal static GetSharedGroupDataResult GetSharedGroupData(GetSharedGroupDataRequest r)
        {
            var g = GroupOf(r.SharedGroupId);
            return new GetSharedGroupDataResult
            {
                Data = g.Data.Where(kv => r.Keys == null || r.Keys.Count == 0 || r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => Copy(kv.Value)),
                Members = r.GetMembers == true ? new List<string>(g.Members) : null,
            };
        }

        static void SetGroupData(Group g, string key, string value, string by)
        {
            if (string.IsNullOrEmpty(value)) g.Data.Remove(key);
            else g.Data[key] = new SharedGroupDataRecord { Value = value, LastUpdated = Now, LastUpdatedBy = by };
        }

        internal static UpdateSharedGroupDataResult UpdateSharedGroupData(UpdateSharedGroupDataRequest r)
        {
            var g = MemberGroup(r.SharedGroupId);
            foreach (var kv in r.Data ?? new Dictionary<string, string>()) SetGroupData(g, kv.Key, kv.Value, session);
            Save();
            return new UpdateSharedGroupDataResult();
        }

        internal static AddSharedGroupMembersResult AddSharedGroupMembers(AddSharedGroupMembersRequest r)
        {
            var g = MemberGroup(r.SharedGroupId);
            foreach (var id in r.PlayFabIds ?? new List<string>())
                if (!g.Members.Contains(Find(id).PlayFabId)) g.Members.Add(id);
            Save();
            return new AddSharedGroupMembersResult();
        }

        internal static RemoveSharedGroupMembersResult RemoveSharedGroupMembers(RemoveSharedGroupMembersRequest r)
        {
            var g = MemberGroup(r.SharedGroupId);
            g.Members.RemoveAll(id => r.PlayFabIds != null && r.PlayFabIds.Contains(id));
            Save();
            return new RemoveSharedGroupMembersResult();
        }

        // --- friends (one-way lists, as PlayFab keeps them) ---

        internal static GetFriendsListResult GetFriendsList(GetFriendsListRequest r) => new GetFriendsListResult
        {
            Friends = Me.Friends.Where(S.Accounts.ContainsKey).Select(id => new FriendInfo { FriendPlayFabId = id, Username = S.Accounts[id].Username }).ToList()
        };

        /// <summary>
        /// Only FriendPlayFabId is read. A request that names the friend by username, email or
        /// title display name, which PlayFab accepts, has a null id here, so Find throws
        /// AccountNotFound.
        /// </summary>
        internal static AddFriendResult AddFriend(AddFriendRequest r)
        {
            var f = Find(r.FriendPlayFabId);
            if (f == Me) throw Fail(InvalidParams, "A player cannot befriend themselves");
            if (Me.Friends.Contains(f.PlayFabId)) throw Fail(UsersAlreadyFriends, "Users are already friends");
            Me.Friends.Add(f.PlayFabId);
            Save();
            return new AddFriendResult();
        }

        internal static RemoveFriendResult RemoveFriend(RemoveFriendRequest r)
        {
            Me.Friends.Remove(r.FriendPlayFabId);
            Save();
            return new RemoveFriendResult();
        }

        // --- CloudScript ---

        static void Deliver(string fromPlayFabId, Account to, string message)
        {
            var old = to.Data.TryGetValue("incomingMessages", out var rec) ? rec.Value?.Trim() : null;
            var entry = fromPlayFabId + "-" + message;
            Write(to, "incomingMessages", string.IsNullOrEmpty(old) ? entry : old + " " + entry);
            Write(to, "isNewMessages", "True");
        }

        static bool VersionBelow(string version, string minimum)
        {
            var a = (version ?? "0").Split('.');
            var b = (minimum ?? "0").Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length && int.TryParse(a[i], out var p) ? p : 0, y = i < b.Length && int.TryParse(b[i], out var q) ? q : 0;
                if (x != y) return x < y;
            }
            return false;
        }

        static uint TakeUid()
        {
            uint uid = S.NextUid;
            while (ByName(UidName(uid)) != null) uid++;
            S.NextUid = uid + 1;
            return uid;
        }

        static Group EnsureGroup(string id)
        {
            if (string.IsNullOrEmpty(id)) throw Fail(InvalidSharedGroupId, "SharedGroupId is required");
            if (!S.Groups.TryGetValue(id, out var g)) S.Groups[id] = g = new Group();
            return g;
        }

        /// <summary>
        /// No script runs in this stub. FunctionName selects one of the fixed cases below, and any
        /// other name throws CloudScriptNotFound. Revision selection and PlayStream options are
        /// ignored, and the FunctionResult is always a JsonObject holding string values, with an
        /// empty log list.
        /// </summary>
        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest r)
        {
            var args = r.FunctionParameter == null ? new JObject() : r.FunctionParameter as JObject ?? JObject.FromObject(r.FunctionParameter);
            string Arg(string name) => (string)args[name];
            var result = new JsonObject();
            var me = Me;
            switch (r.FunctionName)
            {
                case "TakeUid":
                    result["Value"] = TakeUid().ToString(CultureInfo.InvariantCulture);
                    break;
                case "LogIn2":
                    me.Device = Arg("deviceId");
                    me.LastPing = Now;
                    result["NeedUpdate"] = VersionBelow(Arg("version"), MinimumVersion) ? "True" : "False";
                    result["ServerDate"] = Date(Now);
                    break;
                case "PingV2":
                    bool current = me.Device == null || me.Device == Arg("deviceId");
                    if (current) { me.Device = Arg("deviceId"); me.LastPing = Now; }
                    result["Value"] = current ? "true" : "false";
                    break;
                case "Ping":
                    me.LastPing = Now;
                    break;
                case "IsOnline":
                    var other = Find(Arg("PlayFabID"));
                    result["Value"] = other.LastPing != null && Now - other.LastPing.Value < OnlineWindow ? "true" : "false";
                    break;
                case "sendMessage":
                    Deliver(me.PlayFabId, Find(Arg("userPlayFabID")), Arg("message"));
                    break;
                case "CreateSharedGroup":
                    var created = EnsureGroup(Arg("UserName"));
                    var creator = Arg("PlayFabId") ?? me.PlayFabId;
                    if (!created.Members.Contains(creator)) created.Members.Add(creator);
                    break;
                case "InitSharedGroup":
                    var group = EnsureGroup(Arg("SharedGroupId"));
                    group.Members = new List<string> { Arg("PlayFabId") ?? me.PlayFabId };
                    group.Data.Remove("Room");
                    group.Data.Remove("LevelName");
                    break;
                case "GetDate":
                    result["Value"] = Date(Now);
                    break;
                default:
                    throw Fail(CloudScriptNotFound, "No CloudScript function named " + r.FunctionName);
            }
            Save();
            return new ExecuteCloudScriptResult { FunctionResult = result, Logs = new List<LogStatement>() };
        }

        // --- server-side calls: a test acting as another player ---

        public static (string PlayFabId, string Username, uint Uid) CreatePlayer(string displayName = null)
        {
            uint uid = TakeUid();
            var a = NewAccount();
            a.Username = UidName(uid);
            a.Password = Password;
            a.DisplayName = displayName;
            if (displayName != null) Write(a, "DisplayName", displayName);
            EnsureGroup(a.Username).Members.Add(a.PlayFabId); // its lobby, as the game's registration makes it
            Save();
            return (a.PlayFabId, a.Username, uid);
        }

        public static void SendMessage(string fromPlayFabId, string toPlayFabId, string message)
        {
            Deliver(Find(fromPlayFabId).PlayFabId, Find(toPlayFabId), message);
            Save();
        }

        // Marks the player online; with a device id, that device becomes the account's current one (PingV2 of another device then answers false).
        public static void Ping(string playFabId, string deviceId = null)
        {
            var a = Find(playFabId);
            a.LastPing = Now;
            if (deviceId != null) a.Device = deviceId;
            Save();
        }

        // Adds the player to the shared group, making the group when missing.
        public static void JoinSharedGroup(string playFabId, string sharedGroupId)
        {
            var g = EnsureGroup(sharedGroupId);
            if (!g.Members.Contains(Find(playFabId).PlayFabId)) g.Members.Add(playFabId);
            Save();
        }

        public static void SetSharedGroupData(string sharedGroupId, string key, string value)
        {
            SetGroupData(GroupOf(sharedGroupId), key, value, null);
            Save();
        }

        public static void DeleteSharedGroup(string sharedGroupId)
        {
            S.Groups.Remove(sharedGroupId);
            Save();
        }

        public static void SetUserData(string playFabId, string key, string value)
        {
            Write(Find(playFabId), key, value);
            Save();
        }

        public static string GetUserData(string playFabId, string key) => Find(playFabId).Data.TryGetValue(key, out var r) ? r.Value : null;

        public static void SetStatistic(string playFabId, string statisticName, int value)
        {
            Find(playFabId).Statistics[statisticName] = value;
            Save();
        }

        // Makes two players friends of each other (or neither), as two accepted requests would.
        public static void SetFriends(string playFabId, string otherPlayFabId, bool friends)
        {
            Account a = Find(playFabId), b = Find(otherPlayFabId);
            a.Friends.Remove(b.PlayFabId);
            b.Friends.Remove(a.PlayFabId);
            if (friends) { a.Friends.Add(b.PlayFabId); b.Friends.Add(a.PlayFabId); }
            Save();
        }

        // The player answers a message from another as the game does: the entry leaves its incomingMessages; a friend request
        // accepted befriends the sender and confirms (denied: tells the sender), a confirmation befriends the sender, a race
        // invite accepted confirms, a race invite's confirmation adds the sender to the player's lobby (the shared group named
        // by its username), a removal unfriends the sender.
        // False when no such message is waiting.
        public static bool Answer(string playFabId, string fromPlayFabId, string message, bool accept = true)
        {
            Account a = Find(playFabId), from = Find(fromPlayFabId);
            var entries = (GetUserData(playFabId, "incomingMessages") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!entries.Remove(from.PlayFabId + "-" + message)) return false;
            Write(a, "incomingMessages", entries.Count == 0 ? " " : string.Join(" ", entries));
            if (message == "AddToFriendConfirm" || message == "AddToFriend" && accept) { if (!a.Friends.Contains(from.PlayFabId)) a.Friends.Add(from.PlayFabId); }
            if (message == "RemoveFriend") a.Friends.Remove(from.PlayFabId);
            if (message == "AddToFriend") Deliver(a.PlayFabId, from, accept ? "AddToFriendConfirm" : "AddToFriendDenial");
            if (message == "RaceInvite" && accept) Deliver(a.PlayFabId, from, "RaceInviteConfirm");
            if (message == "RaceInviteConfirm") JoinSharedGroup(from.PlayFabId, a.Username);
            Save();
            return true;
        }

        public static List<string> GetFriends(string playFabId) => new List<string>(Find(playFabId).Friends);

        public static List<string> GetSharedGroupMembers(string sharedGroupId) => new List<string>(GroupOf(sharedGroupId).Members);

        public static string GetSharedGroupData(string sharedGroupId, string key) => GroupOf(sharedGroupId).Data.TryGetValue(key, out var r) ? r.Value : null;

        // Links the Facebook user to the player, as its own LinkFacebookAccount would.
        public static void LinkFacebook(string playFabId, string facebookUserId)
        {
            Find(playFabId).FacebookId = facebookUserId;
            Save();
        }
    }
}
