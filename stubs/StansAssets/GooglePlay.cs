// Stand-in for Stan's Assets' Android game services (GooglePlayManager, GPAchievement, GPAchievementState, GooglePlayResult): sign-in, scores, ranks and achievements held in memory; no UI is shown, its calls are recorded in Shown.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;

    public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
    public readonly List<string> Shown = new List<string>();

    public bool IsConnected { get; private set; }
    public List<GPAchievement> Achievements { get; } = new List<GPAchievement>();

    /// <summary>
    /// Sign-in succeeds while the network is reachable.
    /// </summary>
    public void Connect()
    {
        IsConnected = Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void SubmitScore(string boardId, long score)
    {
        if (IsConnected)
        {
            Scores[boardId] = score;
        }
    }

    /// <summary>
    /// The player is the only one on the boards held here: rank 1 once a score is posted, 0 when unknown.
    /// </summary>
    public int LoadRank(string boardId)
    {
        return IsConnected && Scores.ContainsKey(boardId) ? 1 : 0;
    }

    public void UnlockAchievement(string id)
    {
        if (!IsConnected)
        {
            return;
        }
        GPAchievement achievement = Achievements.Find(x => x.Id == id);
        if (achievement == null)
        {
            achievement = new GPAchievement { Id = id };
            Achievements.Add(achievement);
        }
        achievement.State = GPAchievementState.STATE_UNLOCKED;
    }

    public void LoadAchievements()
    {
        ActionAchievementsLoaded?.Invoke(new GooglePlayResult(IsConnected));
    }

    public void ShowUI(string name)
    {
        Shown.Add(name);
    }
}

public class GPAchievement
{
    public string Id { get; set; }
    public GPAchievementState State { get; set; }
}

public enum GPAchievementState
{
    STATE_UNLOCKED,
}

public class GooglePlayResult : Result
{
    public GooglePlayResult(bool succeeded) : base(succeeded)
    {
    }
}
