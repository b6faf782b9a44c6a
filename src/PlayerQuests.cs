/*
 * Keeps the player's daily quest set: restores it from PlayFab user data, tops it up from a stack
 * that refills once per calendar day, and forwards gameplay events to each active quest. Completed
 * quests move to a waiting list until their reward is claimed. Any change only raises a flag. A
 * global coroutine writes the whole state back to PlayFab at most once per frame, so many changes
 * in one frame cost a single upload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Core.Players.Saves;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.UI.Game;
using DeadlyRun.Utils;

using Newtonsoft.Json;
using PlayFab.ClientModels;
using Analytics;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Quests;

using Newtonsoft.Json.Linq;
using UnityEngine;
using Utils;

public class PlayerQuests
{
    public const string QUESTS = "Quests";

    public PlayerQuests()
    {
    }

    public PlayerQuests(Dictionary<string, UserDataRecord> data)
    {
        var deserializeSettings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.All};
        // A missing Quests key yields the default save. Its empty stack and DateTime.MinValue
        // renewal time make Refresh grant a full stack at once.
        var questsJson = PlayFabDataTools.GetValue(data, QUESTS, null);
        PlayerQuestsSave save;
        if (questsJson == null)
        {
            save = PlayerQuestsSave.GetDefaultQuestsSave();
        }
        else
        {
            save = JsonConvert.DeserializeObject<PlayerQuestsSave>(questsJson, deserializeSettings);
        }
            

        ActiveQuests = save.ActiveItems;
        questsLeftInStack = save.ItemsLeftInStack;
        timeOfLastStackRenewal = save.TimeOfLastStackRenewal;
        CompletedNotShownQuests = save.CompletedNotShownQuests;

        // Only the first SpendNEnergy quest in each list is dropped, and only the removal from the
        // completed list requests a save.
        var spendEnergy = (SpendNEnergy) CompletedNotShownQuests.Find(x => x is SpendNEnergy);
        if (spendEnergy != null)
        {
            CompletedNotShownQuests.Remove(spendEnergy);
            Save();
        }
        spendEnergy = (SpendNEnergy) ActiveQuests.Find(x => x is SpendNEnergy);
        if (spendEnergy != null)
        {
            ActiveQuests.Remove(spendEnergy);
        }

        // Each restored quest has to be hooked up again, because completion and update events are
        // what drive QuestOnCompleted and saving.
        foreach (var quest in ActiveQuests)
        {
            quest.Completed += QuestOnCompleted;
            quest.OnUpdated += Save;
        }

        Refresh();

        // The saver starts only after the state has been loaded and refreshed.
        Coroutiner.StartGlobalCoroutine(Saver());
    }

    

    private void Save()
    {
        needSave = true;
    }

    IEnumerator Saver()
    {
        // Skips the first frame, so any flags raised during construction are written together.
        yield return null;
        
        while (true)
        {
            if (needSave)
            {
                PlayerQuestsSave playerQuestsSave = new PlayerQuestsSave(
                    ActiveQuests,
                    CompletedNotShownQuests,
                    questsLeftInStack,
                    timeOfLastStackRenewal);
                string questsJson = JsonConvert.SerializeObject(playerQuestsSave);
                GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(QUESTS, questsJson);
            }
            // The flag is cleared every frame, so a burst of Save calls produces a single write.
            needSave = false;
            yield return null;
        }
    }

    /// <summary>
    /// Replaces the current quest state with the locally saved one. It rewires completion handlers,
    /// refreshes, and schedules the result for upload to PlayFab.
    /// </summary>
    public async Task LoadOldData()
    {
        PlayerQuestsSave oldSave = await SaveController.Load<PlayerQuestsSave>(SaveType.Quests);
        Debug.Log("Old quests loaded");
        foreach (var quest in ActiveQuests)
        {
            quest.Completed -= QuestOnCompleted;
        }
        ActiveQuests = oldSave.ActiveItems;
        questsLeftInStack = oldSave.ItemsLeftInStack;
        timeOfLastStackRenewal = oldSave.TimeOfLastStackRenewal;
        CompletedNotShownQuests = oldSave.CompletedNotShownQuests;

        foreach (var quest in ActiveQuests)
        {
            quest.Completed += QuestOnCompleted;
            quest.OnUpdated += Save;
        }

        Refresh();

        Save();
    }

    
    /// <summary>
    /// Defaults to true when there is no scene controller or game mode, but the quest tutorial must
    /// always be finished.
    /// </summary>
    public static bool IsQuestsAvailable =>
        (GameSceneController.Instance?.GameMode?.ShouldTrackQuests ?? true)
        && Tutorial.IsQuestTutorialComplete;

    public bool HasNotRewardedQuests
    {
        get { return CompletedNotShownQuests.Any(); }
    }

    private bool needSave = false;

    private int questsLeftInStack;
    private DateTime timeOfLastStackRenewal;

    private List<Quest> ActiveQuests = new List<Quest>();
    private List<Quest> CompletedNotShownQuests = new List<Quest>();
    /// <summary>
    /// Caps both the refilled stack and the number of quests on show at 3.
    /// </summary>
    private int maxStackCount = 3;


    public event Action<Quest> NewQuestArrived = (a) => { };
    public event Action NoMoreQuests = () => { };

    public event Action<Quest> QuestRemoved = (a) => { };

    public event Action<Quest> QuestCompleted = (a) => { };

    public event Action<Quest, Reward> QuestGotReward = (a, b) => { };

    void Refresh()
    {
        var now = DateTime.Now;
        // Days are rounded. A renewal at 20:00 yesterday and now 10:00 is 14 h, or 0.58 days,
        // which rounds to 1 and adds 3. From 23:00 to 01:00 the gap is 2 h, which rounds to 0, so
        // that refill waits even though the date changed.
        var days = Mathf.RoundToInt((float) (now - timeOfLastStackRenewal).TotalDays);
        if (now.Date != timeOfLastStackRenewal.Date && days > 0)
        {
            questsLeftInStack = Mathf.Min(questsLeftInStack + days * 3, maxStackCount);
            timeOfLastStackRenewal = now;
        }

        int questsPresent = ActiveQuests.Count + CompletedNotShownQuests.Count;
        // Fills only the free slots. With 1 quest present and 3 in the stack, Min(3, 3-1) = 2
        // quests are created and 1 stays in the stack.
        if (questsPresent < 3 && questsLeftInStack > 0)
            CreateNewQuests(Mathf.Min(questsLeftInStack, maxStackCount - questsPresent));

        if (questsLeftInStack == 0 && questsPresent == 0)
        {
            NoMoreQuests();
        }
    }

    void CreateNewQuests(int count)
    {
        for (int i = 0; i < count; i++)
        {
            CreateNewQuest();
        }
        Save();
    }

    void CreateNewQuest()
    {
        Quest quest = GetRandomQuest();
        ActiveQuests.Add(quest);
        quest.Completed += QuestOnCompleted;
        quest.OnUpdated += Save;
        NewQuestArrived(quest);
        questsLeftInStack--;
    }

    Quest GetRandomQuest()
    {
        // Picks a tier not used by any active quest and retries until the quest's type differs
        // from every active one.
        Quest newQuest = null;
        while (newQuest == null)
        {
            int tier = GetRandomNotPresentTier();
            newQuest = Quest.CreateRandomQuest(tier);

            if (ActiveQuests.Any(quest1 => quest1.HasSameTypeAs(newQuest)))
                newQuest = null;
        }

        return newQuest;
    }

    void QuestOnCompleted(Quest quest)
    {
        // The quest counts toward the slot limit until its reward is taken through GetRewardFor.
        ActiveQuests.Remove(quest);
        CompletedNotShownQuests.Add(quest);
        QuestCompleted(quest);
        GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnQuestComplete();
        Save();
    }

    public Reward GetRewardFor(Quest quest)
    {
        CompletedNotShownQuests.Remove(quest);
        // The reward is always CoinZ, in the amount stored on the quest.
        var reward = new CurrencyReward(CurrencyType.CoinZ, quest.Reward, CurrencyItemType.Quest);
        QuestRemoved(quest);
        // Freeing a slot can immediately pull a new quest from the stack.
        Refresh();
        Save();
        return reward;
    }



    public virtual void AddWeaponUsage(PlayerItemType item)
    {
        // Iterates a copy, so removing entries from ActiveQuests during the loop, as
        // QuestOnCompleted does, cannot break the enumeration.
        ActiveQuests.ToList().ForEach(quest => quest.AddWeaponUsage(item));
    }

    public virtual void Jump()
    {
        ActiveQuests.ToList().ForEach(quest => quest.Jump());
    }

    public virtual void StartRace()
    {
        ActiveQuests.ForEach(quest => quest.StartRace());
    }

    public virtual void FinishRace(int place)
    {
        ActiveQuests.ToList().ForEach(quest => quest.FinishRace(place));
    }

    public virtual void FailRace()
    {
        ActiveQuests.ForEach(quest => quest.FailRace());
    }

    public virtual void Fall(bool isObstacle)
    {
        ActiveQuests.ForEach(quest => quest.Fall(isObstacle));
    }

    public virtual void UseJerk()
    {
        ActiveQuests.ToList().ForEach(quest => quest.UseJerk());
    }

    public void Move(Vector3 vector3)
    {
        ActiveQuests.ToList().ForEach(quest => quest.Move(vector3));
    }

    public List<Quest> GetAllQuests()
    {
        // Completed quests come first, and Union drops duplicates.
        List<Quest> result = CompletedNotShownQuests.Union(ActiveQuests).ToList();

        return result;
    }

    public void Skip(Quest quest)
    {
        // Removes an active quest without granting a reward. The stack may refill the slot.
        ActiveQuests.Remove(quest);
        Save();
        QuestRemoved(quest);
        Refresh();
    }

    public int GetRandomNotPresentTier()
    {
        var presentTiers = ActiveQuests.Select(quest => quest.Tier);

        // With tiers 0 and 2 present, only 1 remains and is returned. When all three are taken,
        // tier 0 is used.
        var randomTiers = new[] {0, 1, 2}.Except(presentTiers).ToList();

        return randomTiers.Count > 0 ? randomTiers[UnityEngine.Random.Range(0, randomTiers.Count)] : 0;
    }
}

/// <summary>
/// The serializable snapshot of quest state written to and read from PlayFab and the local save.
/// </summary>
[Serializable]
public class PlayerQuestsSave : ISaveable<PlayerQuestsSave>
{
    public DateTime TimeOfLastStackRenewal;
    public int ItemsLeftInStack;
    public List<Quest> ActiveItems;
    public List<Quest> CompletedNotShownQuests;

    public ISaveable ForCloud()
    {
        return this;
    }

    public SaveType Type => SaveType.Quests;

    public PlayerQuestsSave()
    {
        
    }

    /// <summary>
    /// An empty state with no quests left in the stack. The MinValue renewal time guarantees the
    /// first Refresh counts days since then.
    /// </summary>
    public static PlayerQuestsSave GetDefaultQuestsSave()
    {
        var save = new PlayerQuestsSave();
        save.TimeOfLastStackRenewal = DateTime.MinValue;
        save.ActiveItems = new List<Quest>();
        save.ItemsLeftInStack = 0;
        save.CompletedNotShownQuests = new List<Quest>();
        return save;
    }

    public PlayerQuestsSave(List<Quest> activeQuests, List<Quest> completedNotShownQuests, int questsLeftInStack, DateTime dateTime)
    {
        ActiveItems = activeQuests;
        CompletedNotShownQuests = completedNotShownQuests;
        ItemsLeftInStack = questsLeftInStack;
        TimeOfLastStackRenewal = dateTime;
    }
}
