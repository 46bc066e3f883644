/*
 * Keeps three active missions for the player, each copied from one entry of the quest table, and
 * stores their ids, completion flags and a refresh timestamp in PlayerPrefs. Awake loads or
 * generates the missions. Reload then checks whether the refresh period has run out, refills empty
 * slots, rewinds unfinished counters and rebuilds the display queue of incomplete missions. During
 * a run, gameplay reports events through DecreaseCounter and LoseCounter. Completing a mission
 * pays its prize, raises a weighted completion score and may pay a bonus once all three are done.
 * That score decides how many easy, medium and difficult missions the next refresh draws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

[Serializable]
public class MissionManager : Singleton<MissionManager>
{
    /// <summary>
    /// Table of every mission that can be drawn. Active missions refer to it by index, so stored
    /// ids depend on its order.
    /// </summary>
    public Quest[] quest;
    /// <summary>
    /// Icons read by GetMissionIcon: 0 distance, 1 destroy, 2 collect, 3 time. At least four
    /// entries are read.
    /// </summary>
    public Sprite[] questCategorySprite;
    /// <summary>
    /// Scratch indices used while drawing a quest in GetRandomQuest and RQuest.
    /// </summary>
    int randomQuestId;
    int rQuestId;
    //Date.
    DateTime currentDate;
    DateTime oldDate;

    //Difficulty percentages.
    int totalMissionsCompleted;

    [SerializeField]
    List<QuestDifficulty> questDifficultyPool;

    //Active quests.
    public ActQuest[] actQuest = new ActQuest[3];

    /// <summary>
    /// Seconds left until the next mission refresh, set by CheckForMissionsReset. It is negative
    /// when Reload found the period already over.
    /// </summary>
    public float timeForMissionsRegen;

    /// <summary>
    /// Incomplete active missions prepared for display, rebuilt by RefreshQuestQueue.
    /// </summary>
    public List<QuestQueue> questQueue = new List<QuestQueue>();

    private float debugTotalMissions;

    /// <summary>
    /// Weights for the difficulty draw, set by GetQuestDifficulty from the completion score.
    /// </summary>
    private int easyMissions;
    private int mediumMissions;
    private int hardMissions;

    private GUIStyle myStyle = new GUIStyle();

    //Quest type.
    public enum QuestType
    {
        /// <summary>
        /// Marks a slot without a mission. CheckAndResetQuests replaces it with a random easy
        /// quest, and it maps to no category, icon or text.
        /// </summary>
        None,
        CollectOil,
        GetBarrelExplosion,
        DestroyEnemy,
        DestroyObject,
        Distance,
        DistanceWithoutHit,
        Time,
        TimeWithoutHit,
        DestroyDeathbuggy,
        DestroyDeath2buggy,
        DestroyBossfoot,
        DestroyFirewall,
        DestroySoundbarrier,
        DestroyGargantua,
        DestroyPeacebringer,
        DestroyLeviathan
    }

    public enum QuestCategory
    {
        Distance,
        Destroy,
        Collect,
        Time,
        None
    }

    public enum QuestDifficulty
    {
        Easy,
        Medium,
        Difficult
    }

    [Serializable]
    public class Quest
    {
        public QuestType type;
        public int counter;
        public int prize;
        public QuestDifficulty difficulty;

    }

    [Serializable]
    public class ActQuest
    {
        public int id;
        public QuestType type;
        /// <summary>
        /// Counts down from goal as matching events arrive. The mission completes when it drops
        /// below 1.
        /// </summary>
        public int counter;
        public int prize;
        public int goal;
        public bool completed;
        /// <summary>
        /// Set when a without-hit mission fails. Reload clears it again.
        /// </summary>
        public bool lost;
        public QuestDifficulty difficulty;
    }

    [Serializable]
    public class QuestQueue
    {
        /// <summary>
        /// Slot in actQuest this entry came from, needed because completed slots are left out and
        /// positions shift.
        /// </summary>
        public int missionIndex;
        public string missionText;
        public int missionPrize;
        public Sprite missionIcon;
    }

    public void Awake()
    {
        Init();
    }

    public void Init()
    {
        // Loading must come first because Reload reads the loaded missions and may replace them.
        LoadQuests();
        Reload();
    }

    public void Reload()
    {
        // A first run has no stored refresh time. Writing the current time here gives
        // GetTimeDifference a value to parse and starts the period now.
        if (!PlayerPrefs.HasKey("sysStringMissions"))
        {
            SetDate();
        }

        SetCurrentDate();
        // May replace all three missions and restart the period when it has run out.
        CheckForMissionsReset();

        CheckForLostQuests();
        CheckAndResetQuests();

        RefreshQuestQueue();
        // Only ids and completion flags are written; counters are not persisted.
        SaveQuests();
    }

    #region checkFunctions
    /// <summary>
    /// Empty slots get a random easy quest. Every unfinished mission has its counter rewound to its
    /// goal, so partial progress does not carry over between calls. Lost flags are cleared, so a
    /// failed without-hit mission can be tried again.
    /// </summary>
    private void CheckAndResetQuests()
    {
        for (int i = 0; i < 3; i++)
        {
            if (actQuest[i].type == QuestType.None) GetRandomQuest(i, QuestDifficulty.Easy);
            if (!actQuest[i].completed)
            {
                actQuest[i].counter = actQuest[i].goal;
            }
            if(actQuest[i].lost)
            {
                actQuest[i].lost = false;
            }
        }
    }

    /// <summary>
    /// Clears every lost flag. CheckAndResetQuests, which Reload calls right after, clears them
    /// too.
    /// </summary>
    private void CheckForLostQuests()
    {
        for(int i = 0; i<3; i++)
        {
            if (actQuest[i].lost)
                actQuest[i].lost = false;
        }
    }

    /// <summary>
    /// Once all three missions are completed, pays 1.2 times the sum of their prizes, rounded. For
    /// example, prizes 100, 150 and 200 sum to 450, giving 540. The QuestCompletionBonus flag
    /// blocks a second payment until CheckForMissionsReset clears it at the next refresh. The cash
    /// is added at once, while the modal and sound wait for delay seconds.
    /// </summary>
    public void CheckForCompletionBonus(float delay)
    {
        if (PlayerPrefs.GetInt("QuestCompletionBonus") == 1) return;

        if (actQuest[0].completed && actQuest[1].completed && actQuest[2].completed)
        {
            int bonusPrize = Mathf.RoundToInt((actQuest[0].prize + actQuest[1].prize + actQuest[2].prize) * 1.2f);
            GameManager.Instance.playerCash += bonusPrize;

            PlayerPrefs.SetInt("QuestCompletionBonus", 1);

            // MissionCompleted passes 3 seconds, which is when the mission modal's own animation
            // ends.
            Utils.CallDelayCoroutine(() =>
            {
                if (MissionsModal.Instance) MissionsModal.Instance.MissionModal(I2.Loc.ScriptLocalization.Get("Missions/New Missions"), bonusPrize, false);
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.SlotPresentExplosion, 1, Vector3.zero, true, false);
            }, delay);

            Analytics.CustomEvent("Missions", new Dictionary<string, object>
              {
                  { "Completion Bonus", true }
              });
        }

    }
    #endregion

    #region type and categories
    /// <summary>
    /// Groups quest types into the four categories that keep the three active missions distinct.
    /// None and any unlisted type give QuestCategory.None.
    /// </summary>
    public QuestCategory GetQuestCategory(QuestType type)
    {
        switch (type)
        {
            case QuestType.Distance:
            case QuestType.DistanceWithoutHit:
                return QuestCategory.Distance;

            case QuestType.GetBarrelExplosion:
            case QuestType.DestroyEnemy:
            case QuestType.DestroyObject:
            case QuestType.DestroyDeathbuggy:
            case QuestType.DestroyDeath2buggy:
            case QuestType.DestroyBossfoot:
            case QuestType.DestroyFirewall:
            case QuestType.DestroySoundbarrier:
            case QuestType.DestroyGargantua:
            case QuestType.DestroyPeacebringer:
            case QuestType.DestroyLeviathan:
                return QuestCategory.Destroy;

            case QuestType.CollectOil:
                return QuestCategory.Collect;

            case QuestType.Time:
            case QuestType.TimeWithoutHit:
                return QuestCategory.Time;

            default:
                return QuestCategory.None;
        }
    }
    #endregion

    #region Generate&Load Quests
    /// <summary>
    /// Draws a quest of the given difficulty and redraws until its category differs from both other
    /// slots. It then copies the quest into the slot with counter and goal at the quest's target
    /// and both flags cleared. Example: with slot 1 on Distance and slot 2 on CollectOil, slot 0
    /// can only take a Destroy or Time quest. A slot holding None has category None, so it only
    /// blocks quests whose type is None. When GetNewMissions fills slots in order, slot 0 is
    /// compared against the previous missions still in slots 1 and 2.
    /// </summary>
    private void GetRandomQuest(int index, QuestDifficulty difficulty)
    {
        randomQuestId = RQuest(difficulty);
        switch (index)
        {
            case 0:

                while (GetQuestCategory(actQuest[1].type) == GetQuestCategory(quest[randomQuestId].type) || GetQuestCategory(actQuest[2].type) == GetQuestCategory(quest[randomQuestId].type))
                {
                    randomQuestId = RQuest(difficulty);
                }
                break;
            case 1:
                while (GetQuestCategory(actQuest[0].type) == GetQuestCategory(quest[randomQuestId].type) || GetQuestCategory(actQuest[2].type) == GetQuestCategory(quest[randomQuestId].type))
                {
                    randomQuestId = RQuest(difficulty);
                }
                break;
            case 2:
                while (GetQuestCategory(actQuest[0].type) == GetQuestCategory(quest[randomQuestId].type) || GetQuestCategory(actQuest[1].type) == GetQuestCategory(quest[randomQuestId].type))
                {
                    randomQuestId = RQuest(difficulty);
                }
                break;
        }

        actQuest[index].id = randomQuestId;
        actQuest[index].type = quest[randomQuestId].type;
        actQuest[index].counter = quest[randomQuestId].counter;
        actQuest[index].prize = quest[randomQuestId].prize;
        actQuest[index].goal = quest[randomQuestId].counter;
        actQuest[index].difficulty = quest[randomQuestId].difficulty;
        actQuest[index].completed = false;
        actQuest[index].lost = false;
    }

    /// <summary>
    /// Picks a uniform index over the whole table and repeats until the entry has the requested
    /// difficulty, so each quest of that difficulty is equally likely.
    /// </summary>
    private int RQuest(QuestDifficulty diff)
    {
        rQuestId = UnityEngine.Random.Range(0, quest.Length);

        //Controlla che la difficoltà prescelta combaci, nel caso prosegue fino a trovare la difficoltà corretta.
        while (quest[rQuestId].difficulty != diff)
        {
            rQuestId = UnityEngine.Random.Range(0, quest.Length);
        }

        return rQuestId;
    }

    /// <summary>
    /// Rebuilds the slots from the stored quest ids and completion flags. Counters restart at the
    /// full goal because only those two values are saved. If any slot's id key is missing, all
    /// three slots are drawn fresh and the loop stops, replacing any slots already loaded.
    /// </summary>
    private void LoadQuests()
    {
        for (int i = 0; i < 3; i++)
        {

            if (!PlayerPrefs.HasKey("MissionId" + i))
            {
                GetNewMissions();
                break;
            }
            else
            {
                int tId = PlayerPrefs.GetInt("MissionId" + i);
                bool tCompleted = Convert.ToBoolean(PlayerPrefs.GetInt("MissionCompleted" + i));

                actQuest[i].id = tId;
                actQuest[i].type = quest[tId].type;
                actQuest[i].counter = quest[tId].counter;
                actQuest[i].prize = quest[tId].prize;
                actQuest[i].goal = quest[tId].counter;
                actQuest[i].difficulty = quest[tId].difficulty;
                actQuest[i].completed = tCompleted;
                actQuest[i].lost = false;
            }
        }
    }

    /// <summary>
    /// Booleans are stored as 0 or 1 ints, the form LoadQuests reads back.
    /// </summary>
    private void SaveQuests()
    {
        for (int i = 0; i < 3; i++)
        {
            PlayerPrefs.SetInt("MissionId" + i, actQuest[i].id);
            PlayerPrefs.SetInt("MissionCompleted" + i, Convert.ToInt32(actQuest[i].completed));
        }
    }

    /// <summary>
    /// Takes the localized template for the slot's type and puts the goal in place of "{0}", so the
    /// text shows the full target rather than what is left. A None slot gives an empty string.
    /// </summary>
    public string GetMissionText(int index)
    {
        switch (actQuest[index].type)
        {
            case QuestType.CollectOil:
                return I2.Loc.ScriptLocalization.Get("Missions/Collect Oil").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.GetBarrelExplosion:
                return I2.Loc.ScriptLocalization.Get("Missions/Get Barrel Explosion").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyEnemy:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Enemy").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyObject:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Object").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.Distance:
                return I2.Loc.ScriptLocalization.Get("Missions/Distance").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DistanceWithoutHit:
                return I2.Loc.ScriptLocalization.Get("Missions/Distance Without Hit").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.Time:
                return I2.Loc.ScriptLocalization.Get("Missions/Time").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.TimeWithoutHit:
                return I2.Loc.ScriptLocalization.Get("Missions/Time Without Hit").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyDeathbuggy:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Deathbuggy").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyDeath2buggy:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Death2buggy").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyBossfoot:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Bossfoot").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyFirewall:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Firewall").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroySoundbarrier:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Soundbarrier").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyGargantua:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Gargantua").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyPeacebringer:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Peacebringer").Replace("{0}", actQuest[index].goal.ToString());

            case QuestType.DestroyLeviathan:
                return I2.Loc.ScriptLocalization.Get("Missions/Destroy Leviathan").Replace("{0}", actQuest[index].goal.ToString());
        }
        return String.Empty;
    }

    /// <summary>
    /// Maps the slot's type to its category icon. GetBarrelExplosion takes the collect icon here,
    /// although GetQuestCategory counts it as Destroy. None gives null.
    /// </summary>
    public Sprite GetMissionIcon(int index)
    {
        switch (actQuest[index].type)
        {
            case QuestType.Distance:
            case QuestType.DistanceWithoutHit:
                return questCategorySprite[0];

            case QuestType.DestroyEnemy:
            case QuestType.DestroyObject:
            case QuestType.DestroyDeathbuggy:
            case QuestType.DestroyDeath2buggy:
            case QuestType.DestroyBossfoot:
            case QuestType.DestroyFirewall:
            case QuestType.DestroySoundbarrier:
            case QuestType.DestroyGargantua:
            case QuestType.DestroyPeacebringer:
            case QuestType.DestroyLeviathan:
                return questCategorySprite[1];

            case QuestType.CollectOil:
            case QuestType.GetBarrelExplosion:
                return questCategorySprite[2];

            case QuestType.Time:
            case QuestType.TimeWithoutHit:
                return questCategorySprite[3];
        }
        return null;
    }

    #endregion

    /// <summary>
    /// Shows the completion or failure banner when a MissionsModal exists.
    /// </summary>
    private void MsgMission(int index, bool lost)
    {

        if (MissionsModal.Instance) MissionsModal.Instance.MissionModal(GetMissionText(index), actQuest[index].prize, lost);
    }
    #region give/regenerate missions

    /// <summary>
    /// Advances by one every active, uncompleted mission of the given type. Completed missions are
    /// skipped, so each mission pays its prize once.
    /// </summary>
    public void DecreaseCounter(QuestType questType)
    {
        for (int i = 0; i < 3; i++)
        {
            if (!actQuest[i].completed)
            {
                if (actQuest[i].type == questType)
                {
                    DecreaseMissionCounter(i);
                }
            }
        }
    }

    /// <summary>
    /// Marks every uncompleted, not yet lost DistanceWithoutHit or TimeWithoutHit mission as lost.
    /// </summary>
    public void LoseCounter(QuestType questType)
    {
        for (int i = 0; i < 3; i++)
        {
            if (!actQuest[i].lost && !actQuest[i].completed)
            {
                if (actQuest[i].type == QuestType.DistanceWithoutHit || actQuest[i].type == QuestType.TimeWithoutHit)
                {
                    LoseMission(i);
                }
            }
        }
    }

    /// <summary>
    /// Example: goal 3 needs three calls; the third takes counter from 1 to 0 and completes the
    /// mission.
    /// </summary>
    private void DecreaseMissionCounter(int index)
    {
        actQuest[index].counter--;
        if (actQuest[index].counter < 1)
        {
            MissionCompleted(index);
        }
    }

    /// <summary>
    /// The flag keeps LoseCounter from failing the same mission twice. The banner only shows during
    /// a run.
    /// </summary>
    private void LoseMission(int index)
    {
        actQuest[index].lost = true;
        if (GameManager.gameStatus == GameManager.GameStatus.During) MsgMission(index, true);
    }

    /// <summary>
    /// Pays the prize and raises the TotalMissionsCompleted score by 1, 2 or 3 for easy, medium or
    /// difficult. The banner and oil animation only play during a run. The completion bonus is
    /// checked afterwards, so finishing the third mission also pays it.
    /// </summary>
    private void MissionCompleted(int index)
    {
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            MsgMission(index, false);
            if (OilDrop.Instance) OilDrop.Instance.OilDropAnimation(1f);
        }

        actQuest[index].completed = true;
        GameManager.Instance.playerCash += actQuest[index].prize;

        switch (actQuest[index].difficulty)
        {
            case QuestDifficulty.Easy:
                PlayerPrefs.SetInt("TotalMissionsCompleted", PlayerPrefs.GetInt("TotalMissionsCompleted") + 1);
                break;
            case QuestDifficulty.Medium:
                PlayerPrefs.SetInt("TotalMissionsCompleted", PlayerPrefs.GetInt("TotalMissionsCompleted") + 2);
                break;
            case QuestDifficulty.Difficult:
                PlayerPrefs.SetInt("TotalMissionsCompleted", PlayerPrefs.GetInt("TotalMissionsCompleted") + 3);
                break;
        }

        CheckForCompletionBonus(3);

        // userLevel reports the score after this mission's points were added.
        Analytics.CustomEvent("MissionCompleted", new Dictionary<string, object>
      {
        {"missionType", actQuest[index].difficulty.ToString() },
        {"missionGoal", actQuest[index].goal},
        {"missionId", actQuest[index].id},
        {"userLevel", PlayerPrefs.GetInt("TotalMissionsCompleted")}
      });
    }

    /// <summary>
    /// Marks the mission completed unless it was lost. Unlike MissionCompleted, it pays no prize
    /// and leaves the score unchanged.
    /// </summary>
    public void WinMission(int index)
    {
        if (!actQuest[index].lost)
        {
            actQuest[index].completed = true;
        }
    }

    /// <summary>
    /// Replaces all three slots, each with a quest of the difficulty drawn for its position.
    /// </summary>
    private void GetNewMissions()
    {
        QuestDifficulty[] diffs = GetQuestDifficulty();
        for (int i = 0; i < 3; i++)
        {
            GetRandomQuest(i, diffs[i]);
        }
    }

    //Percentages algorithm
    private QuestDifficulty[] GetQuestDifficulty()
    {
        // Fills a pool with easyMissions Easy, mediumMissions Medium and hardMissions Difficult
        // entries for the score's band, shuffles it and takes the first three. Example: a score of
        // 5 gives 20 easy and 5 medium, so each slot is medium with chance 5 in 25 and never
        // difficult. Difficult first appears at a score of 7.
        totalMissionsCompleted = PlayerPrefs.GetInt("TotalMissionsCompleted");

        if (totalMissionsCompleted >= 0 && totalMissionsCompleted < 3)
        {
            easyMissions = 20;
            mediumMissions = 1;
            hardMissions = 0;
        }
        else if (totalMissionsCompleted >= 3 && totalMissionsCompleted < 7)
        {
            easyMissions = 20;
            mediumMissions = 5;
            hardMissions = 0;
        }
        else if (totalMissionsCompleted >= 7 && totalMissionsCompleted < 10)
        {
            easyMissions = 18;
            mediumMissions = 6;
            hardMissions = 1;
        }
        else if (totalMissionsCompleted >= 10 && totalMissionsCompleted < 15)
        {
            easyMissions = 15;
            mediumMissions = 8;
            hardMissions = 1;
        }
        else if (totalMissionsCompleted >= 15 && totalMissionsCompleted < 19)
        {
            easyMissions = 8;
            mediumMissions = 15;
            hardMissions = 1;
        }
        else if (totalMissionsCompleted >= 19 && totalMissionsCompleted < 29)
        {
            easyMissions = 6;
            mediumMissions = 20;
            hardMissions = 2;
        }
        else if (totalMissionsCompleted >= 29 && totalMissionsCompleted < 40)
        {
            easyMissions = 4;
            mediumMissions = 30;
            hardMissions = 2;
        }
        else if (totalMissionsCompleted >= 40 && totalMissionsCompleted < 50)
        {
            easyMissions = 2;
            mediumMissions = 40;
            hardMissions = 2;
        }
        else if (totalMissionsCompleted >= 50 && totalMissionsCompleted < 60)
        {
            easyMissions = 1;
            mediumMissions = 50;
            hardMissions = 3;
        }
        else if (totalMissionsCompleted >= 60 && totalMissionsCompleted < 70)
        {
            easyMissions = 1;
            mediumMissions = 45;
            hardMissions = 4;
        }
        else if (totalMissionsCompleted >= 70 && totalMissionsCompleted < 80)
        {
            easyMissions = 1;
            mediumMissions = 40;
            hardMissions = 5;
        }
        else if (totalMissionsCompleted >= 80)
        {
            // From a score of 80 upward the pool has 41 entries, 10 of them difficult, so about a
            // quarter of slots are difficult.
            easyMissions = 1;
            mediumMissions = 30;
            hardMissions = 10;
        }

        // A new list on each call, so entries from an earlier draw do not pile up.
        questDifficultyPool = new List<QuestDifficulty>();

        if (easyMissions > 0)
        {
            for (int i = 0; i < easyMissions; i++)
            {
                questDifficultyPool.Add(QuestDifficulty.Easy);
            }
        }

        if (mediumMissions > 0)
        {
            for (int i = 0; i < mediumMissions; i++)
            {
                questDifficultyPool.Add(QuestDifficulty.Medium);
            }
        }

        if (hardMissions > 0)
        {
            for (int i = 0; i < hardMissions; i++)
            {
                questDifficultyPool.Add(QuestDifficulty.Difficult);
            }
        }

        Utils.ListShuffle(questDifficultyPool);

        // Each band gives at least 21 entries, so three can be taken.
        QuestDifficulty[] returnArray = new QuestDifficulty[3] { questDifficultyPool[0], questDifficultyPool[1], questDifficultyPool[2] };

        return returnArray;
    }

    /// <summary>
    /// Marks the slot completed without a prize and saves it, so the next RefreshQuestQueue leaves
    /// it out. A new quest only comes with the next refresh period.
    /// </summary>
    public void RegenerateMission(int index)
    {
        actQuest[index].completed = true;

        SaveQuests();
    }

    #endregion
    #region methods

    public List<QuestQueue> GetQuestQueue()
    {
        return questQueue;
    }

    /// <summary>
    /// Built fresh from the three slots, keeping only uncompleted ones.
    /// </summary>
    public void RefreshQuestQueue()
    {
        questQueue = new List<QuestQueue>();
        for (int i = 0; i < 3; i++)
        {
            QuestQueue tempQueue = new QuestQueue();
            tempQueue.missionIndex = i;
            tempQueue.missionText = GetMissionText(i);
            tempQueue.missionPrize = actQuest[i].prize;
            tempQueue.missionIcon = GetMissionIcon(i);
            if (!actQuest[i].completed) questQueue.Add(tempQueue);
        }
    }

    /// <summary>
    /// Example: with a period of 600 seconds and 650 elapsed, timeForMissionsRegen is -50 and the
    /// missions are replaced. A refresh also clears the video-watched and bonus flags and restarts
    /// the period from now.
    /// </summary>
    void CheckForMissionsReset()
    {
        timeForMissionsRegen = (float)(GameParams.secondsForMissionsRefresh - GetTimeDifference().TotalSeconds);
        if (GetTimeDifference().TotalSeconds > GameParams.secondsForMissionsRefresh)
        {
            UnityEngine.Debug.Log("Nuove missioni");

            PlayerPrefs.SetInt("WatchedVideoForMissions", 0);
            PlayerPrefs.SetInt("QuestCompletionBonus", 0);

            GetNewMissions();
            SetDate();
        }
    }

    /// <summary>
    /// Sets currentDate from UnbiasedTime and parses the stored timestamp the same way
    /// GetTimeDifference does.
    /// </summary>
    void SetCurrentDate()
    {
        currentDate = UnbiasedTime.Instance.Now();

        Int64 tempTime = Convert.ToInt64(PlayerPrefs.GetString("sysStringMissions"));
        //Convert the old time from binary to a DataTime variable
        DateTime tempOldDate = DateTime.FromBinary(tempTime);
        //Use the Subtract method and store the result as a timespan variable
        TimeSpan difference = currentDate.Subtract(tempOldDate);
    }

    /// <summary>
    /// Time elapsed since the stored refresh timestamp, read through UnbiasedTime. The stored value
    /// is DateTime.ToBinary output kept as a decimal string.
    /// </summary>
    TimeSpan GetTimeDifference()
    {
        currentDate = UnbiasedTime.Instance.Now();

        Int64 tempTime = Convert.ToInt64(PlayerPrefs.GetString("sysStringMissions"));
        //Convert the old time from binary to a DataTime variable
        DateTime tempOldDate = DateTime.FromBinary(tempTime);
        //Use the Subtract method and store the result as a timespan variable
        TimeSpan difference = currentDate.Subtract(tempOldDate);

        return difference;
    }

    void SetDate()
    {
        // PlayerPrefs holds no 64-bit integers, so the binary DateTime is saved as text.
        PlayerPrefs.SetString("sysStringMissions", UnbiasedTime.Instance.Now().ToBinary().ToString());
    }

    #endregion
}
