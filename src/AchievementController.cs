/*
 * Tracks a fixed table of ten local achievements, unlocks them from game statistics polled every
 * physics step or from explicit grants by description, stores each unlocked flag under a prefixed
 * key, and reports unlocks to GameCenter. Awake must run first: it publishes the singleton, builds
 * the table, restores saved flags and registers the score analyzer, and every other method relies
 * on that list. An unlock marks the entry, submits it at 100 percent and then rewrites all saved
 * flags. Results passed to AchievementsRetrieved only resubmit entries that the platform already
 * reports as unlocked.
 */
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class AchievementController : MonoBehaviour
{
    /// <summary>
    /// Prepended to each achievement Id to form its storage key, for example
    /// "Ach_1ACHIEVEMENT_ID_01"; changing it means previously saved flags are no longer read.
    /// </summary>
    public const string ACHIEVEMENT_PREFIX = "Ach_1";
    public List<LocalAchievement> Achievements;
    public class LocalAchievement
    {
        public string Id { get; set; }
        public bool Achieved { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Value lives in memory only; saving and loading handle just Achieved.
        /// </summary>
        public float Value { get; set; }
        public float CompletionValue { get; set; }
        public bool IsHidden { get; set; }
        public int Group { get; set; }
    }
    public static AchievementController Instance { get; private set; }
    /// <summary>
    /// Drained one action per FixedUpdate, in enqueue order.
    /// </summary>
    Queue<Action> _postActions;
    /// <summary>
    /// Every registered analyzer runs on every FixedUpdate.
    /// </summary>
    List<Action> _analyzers;
    public void Awake()
    {
        Instance = this;
        _analyzers = new List<Action>();
        _postActions = new Queue<Action>();
        CreateLocalAchievements();
        // Must follow CreateLocalAchievements, since loading walks the list it builds and keys off
        // each Id.
        LoadLocalAchievements();
        CreateAnalyzers();
    }
    void CreateAnalyzers()
    {
        _analyzers.Add(AnalyzeScore);
    }

    private void FixedUpdate()
    {
        if (_postActions.Count > 0)
        {
            Action action = _postActions.Dequeue();
            action();
        }
        for (int i = 0; i < _analyzers.Count; i++)
        {
            _analyzers[i]();
        }
    }

    public void AchievementsRetrieved(GooglePlayResult achievements)
    {
        // Unsubscribes before handling, so each subscription handles a single load result.
        GooglePlayManager.ActionAchievementsLoaded -= Instance.AchievementsRetrieved;
        if (achievements.IsSucceeded)
        {
            foreach (var native in Singleton<GooglePlayManager>.Instance.Achievements)
            {
                // A local entry matches when its Id equals the native id or equals "grp." followed
                // by it; native entries with no match are skipped.
                LocalAchievement local = GetAchievementByNativeId(native.Id);
                // Only unlocked states are resubmitted; the local Achieved flag and saved data are
                // left unchanged here.
                if (local != null)
                    if (native.State == GPAchievementState.STATE_UNLOCKED)
                        PostAchievement(local);
            }
        }
    }

    void AnalyzeScore()
    {
        // The running index ties each statistic to a table position, so these calls must keep the
        // order of CreateLocalAchievements: indices 0-2 read TotalStars, 3-4 NoHits and 5-6
        // TestDrive, while entries 7-9 are not analyzed here.
        var i = 0;
        Analyze(i++, SaveGame.Instance.TotalStars);
        Analyze(i++, SaveGame.Instance.TotalStars);
        Analyze(i++, SaveGame.Instance.TotalStars);
        Analyze(i++, SaveGame.Instance.NoHits);
        Analyze(i++, SaveGame.Instance.NoHits);
        Analyze(i++, SaveGame.Instance.TestDrive);
        Analyze(i++, SaveGame.Instance.TestDrive);

    }

    void Analyze(int id, float value)
    {
        // GetAchievement indexes the list directly, so an id outside 0..9 throws instead of
        // reaching the null check.
        LocalAchievement la = GetAchievement(id);
        if (la == null)
            return;
        // Value is refreshed on every call, even after the entry is achieved.
        la.Value = value;
        if (!la.Achieved)
        {
            // Example: TotalStars of 16 unlocks index 0 (needs 5) and index 1 (needs 15) but not
            // index 2 (needs 30); each unlock posts once, since Achieved then stays true.
            if (value >= la.CompletionValue)
            {
                la.Achieved = true;
                PostAchievement(la);
                SaveLocalAchievements();
            }
        }
    }

   

    private LocalAchievement GetAchievementByNativeId(string id)
    {
        return Achievements.Find(x => x.Id == id || x.Id == string.Format("grp.{0}", id));
    }

    private LocalAchievement GetAchievementByDescription(string id)
    {
        // Returns the first entry with this Description, so for a shared description such as
        // "Achievement.TotalStars" it is the lowest tier.
        return Achievements.Find(x => x.Description == id);
    }

    public LocalAchievement GetAchievement(int id)
    {
        return Achievements[id];
    }

    private void CreateLocalAchievements()
    {
        Achievements = new List<LocalAchievement>
        {
            new LocalAchievement { Id = "ACHIEVEMENT_ID_01", CompletionValue = 5, Description = "Achievement.TotalStars", Achieved = false, IsHidden = false, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_02", CompletionValue = 15, Description = "Achievement.TotalStars", Achieved = false, IsHidden = false, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_03", CompletionValue = 30, Description = "Achievement.TotalStars", Achieved = false, IsHidden = false, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_04", CompletionValue = 5, Description = "Achievement.NoHits", Achieved = false, IsHidden = false, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_05", CompletionValue = 15, Description = "Achievement.NoHits", Achieved = false, IsHidden = false, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_06", CompletionValue = 2, Description = "Achievement.TestDrive", Achieved = false, IsHidden = false, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_07", CompletionValue = 4, Description = "Achievement.TestDrive", Achieved = false, IsHidden = false, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_08", CompletionValue = 1, Description = "Achievement.HeliHopper", Achieved = false, IsHidden = true, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_09", CompletionValue = 1, Description = "Achievement.PowerHover", Achieved = false, IsHidden = true, Group = 0 },
            new LocalAchievement { Id = "ACHIEVEMENT_ID_10", CompletionValue = 1, Description = "Achievement.DropNot", Achieved = false, IsHidden = true, Group = 0 },
        };
    }

    public void ClearLocalAchievements()
    {
        foreach (LocalAchievement achievement in Achievements)
        {
            // Deletes the stored key and resets the entry in memory, but makes no GameCenter call.
            var achievementString = string.Format("{0}{1}", ACHIEVEMENT_PREFIX, achievement.Id);
            if (GameDataController.Exists(achievementString))
            {
                GameDataController.Delete(achievementString);
            }
            achievement.Value = 0;
            achievement.Achieved = false;
        }
    }

    public void GiveAchievement(string id) {
        var achievement = GetAchievementByDescription(id);
        // Unknown descriptions and entries that are already achieved are ignored, so repeated
        // grants post only once.
        if (achievement == null || achievement.Achieved)
            return;
        // Setting Value to the target keeps the entry's progress consistent with its unlocked
        // state.
        achievement.Value = achievement.CompletionValue;
        achievement.Achieved = true;
        PostAchievement(achievement);
        SaveLocalAchievements();
    }

    private void LoadLocalAchievements()
    {
        foreach (LocalAchievement achievement in Achievements)
        {
            // Entries already achieved in memory are kept; a missing key leaves the entry
            // unachieved.
            if (achievement.Achieved)
                continue;
            var achievementString = string.Format("{0}{1}", ACHIEVEMENT_PREFIX, achievement.Id);
            achievement.Achieved = GameDataController.Exists(achievementString) && GameDataController.Load<bool>(achievementString);
        }
    }

    private void SaveLocalAchievements()
    {
        foreach (LocalAchievement achievement in Achievements)
        {
            var achievementString = string.Format("{0}{1}", ACHIEVEMENT_PREFIX, achievement.Id);
            // Rewrites every entry's flag, not just the one that changed.
            GameDataController.Save<bool>(achievement.Achieved, achievementString);
        }
    }

    private void PostAchievement(LocalAchievement localAchievement)
    {
        // Without a GameCenter instance the unlock is kept locally but not submitted, and Analyze
        // will not post it again because Achieved is already true.
        if (GameCenter.Instance != null)
            GameCenter.Instance.SubmitAchievement(100f, localAchievement.Id, true);
    }
}
