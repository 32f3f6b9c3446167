using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// Game services: sign-in, leaderboards and achievements. Board "RallyN" is "BRallyN" on the
/// platform (the id MenuTrackScrollList.UpdateRanks matches).
/// </summary>
public class GameCenter : MonoBehaviour
{
    /// <summary>
    /// Stored when sign-in fails with the network up (the player declined), so later launches do not
    /// sign in again; an offline launch just goes without.
    /// </summary>
    public const string STORAGE_CONNECT = "GCConnect";
    private const string BoardPrefix = "B";

    public static GameCenter Instance { get; private set; }

    private readonly Dictionary<string, int> _ranks = new Dictionary<string, int>();

    private void Awake()
    {
        Instance = this;
    }

    public void Authenticate(bool loadCloud)
    {
        GooglePlayManager services = Singleton<GooglePlayManager>.Instance;
        services.Connect();
        if (!services.IsConnected)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                GameDataController.Save(true, STORAGE_CONNECT);
            }
            return;
        }
        GooglePlayManager.ActionAchievementsLoaded += AchievementController.Instance.AchievementsRetrieved;
        services.LoadAchievements();
        for (int i = 1; i < SceneLoader.Instance.Scenes.Count; i++)
        {
            LoadRank($"Rally{i}");
        }
        if (loadCloud)
        {
            GPSSaveGame.Instance.Load();
        }
    }

    public void PostScore(float time, string board)
    {
        Singleton<GooglePlayManager>.Instance.SubmitScore(BoardPrefix + board, (long)(time * 1000));
        LoadRank(board);
    }

    /// <summary>
    /// 0 while the rank is unknown.
    /// </summary>
    public int GetLeaderboardRanking(string board)
    {
        if (!_ranks.ContainsKey(board))
        {
            LoadRank(board);
        }
        int rank;
        return _ranks.TryGetValue(board, out rank) ? rank : 0;
    }

    private void LoadRank(string board)
    {
        string boardId = BoardPrefix + board;
        int rank = Singleton<GooglePlayManager>.Instance.LoadRank(boardId);
        if (rank <= 0)
        {
            return;
        }
        _ranks[board] = rank;
        // The track lists are hidden while ranks load (sign-in, race over): each gets the rank all the same.
        foreach (MenuTrackScrollList list in Resources.FindObjectsOfTypeAll<MenuTrackScrollList>())
        {
            list.UpdateRanks(rank, boardId);
        }
        ChallengeOverUi raceOver = FindObjectOfType<ChallengeOverUi>();
        if (raceOver != null)
        {
            raceOver.SetScore(Singleton<GooglePlayManager>.Instance.Scores[boardId], rank);
        }
    }

    public void ShowLeaderboardsUI(int id)
    {
        Singleton<GooglePlayManager>.Instance.ShowUI(id > 0 ? $"{BoardPrefix}Rally{id}" : "Leaderboards");
    }

    public void ShowAchievementsUI()
    {
        Singleton<GooglePlayManager>.Instance.ShowUI("Achievements");
    }

    public void SubmitAchievement(float percent, string id, bool showBanner)
    {
        if (percent >= 100f)
        {
            Singleton<GooglePlayManager>.Instance.UnlockAchievement(id);
        }
    }
}
