/*
 * Shows four cached leaderboards (solo, daily, weekly and monthly) on a canvas and decides per tab
 * whether to start a `Leaderboard.getLeaderboard` request or redraw from cache. Each cached board
 * is a list of entries plus the local player's own entry. `SetTopLeaderboard` and `SetPlayerScore`
 * both draw these onto the canvas and store them into the cache. A tab serves from cache until its
 * data is ten minutes old. The static `forceRequest` flag, set by `ForceRequest`, makes every tab
 * request again until ten seconds after the next board is drawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LeaderboardManager : Singleton<LeaderboardManager>
{
    /// <summary>
    /// Height of one row. The list container's height is the row count times this value.
    /// </summary>
    public float separation = 30f;

    public GameObject scoreCanvas;
    public GameObject scorePrefab;
    public RectTransform placementParent;
    public Text localPlayerName;
    public Text localPlayerScore;
    public Button[] buttons;
    /// <summary>
    /// These cache fields stay null until `SetTopLeaderboard` or `SetPlayerScore` first stores data
    /// for that mode. A null list makes the matching tab request data instead of reading the cache.
    /// </summary>
    private LeaderboardEntry[] soloEntries;
    private LeaderboardEntry ownSolo;
    private LeaderboardEntry[] dailyEntries;
    private LeaderboardEntry ownDaily;
    private LeaderboardEntry[] weeklyEntries;
    private LeaderboardEntry ownWeekly;
    private LeaderboardEntry[] monthlyEntries;
    private LeaderboardEntry ownMonthly;

    /// <summary>
    /// The flag is static, so `ForceRequest` can set it without an instance. It overrides the age
    /// and null checks on all four tabs.
    /// </summary>
    private static bool forceRequest = false;
    /// <summary>
    /// Starting at -999 means the first press at `Time.time` 0 gives 0 - (-999) = 999, which is at
    /// least 600. That counts as stale.
    /// </summary>
    private float lastSoloRequest = -999f;
    private float lastDailyRequest = -999f;
    private float lastWeeklyRequest = -999f;
    private float lastMonthlyRequest = -999f;
    /// <summary>
    /// Cache lifetime in seconds (ten minutes). Each tab compares its own last request time with
    /// `Time.time` against this value.
    /// </summary>
    private const float requestDelay = 600f;

    /// <summary>
    /// Set while the undo coroutine is waiting, so boards drawn during those ten seconds do not
    /// start a second one.
    /// </summary>
    private static bool pendingUndo = false;

    private void Start()
    {
        StartCoroutine(DelayedStart());
    }

    /// <summary>
    /// Hides the canvas one second after start, rather than in `Start` itself.
    /// </summary>
    IEnumerator DelayedStart()
    {
        yield return new WaitForSeconds(1f);
        scoreCanvas.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Opens the canvas on the solo tab. That tab then either requests data or redraws from its
    /// cache.
    /// </summary>
    public static void Show()
    {
        LeaderboardManager.Instance.scoreCanvas.SetActive(true);
        LeaderboardManager.Instance.SinglePressed();
    }
    public void Close()
    {
        // Only in the "Menu" scene, the `SetEnableButton` under the canvas gets the main menu's
        // leaderboard button as its `inactiveButton`. If either component is missing, this step is
        // skipped.
        if (SceneManager.GetActiveScene().name == "Menu")
        {
            SetEnableButton b = scoreCanvas.GetComponentInChildren<SetEnableButton>();
            if (b != null)
            {
                MainMenu m = FindObjectOfType<MainMenu>();
                if (m != null)
                {
                    b.inactiveButton = m.leaderboardButton;
                }
            }
        }

        scoreCanvas.SetActive(false);
        AudioManager.PlayBack();
        // Unity's `Destroy` takes effect at the end of the frame, so `childCount` and the indices
        // stay fixed while this loop runs. Every row gets removed.
        for (int i = 0; i < LeaderboardManager.Instance.placementParent.childCount; i++)
        {
            Destroy(LeaderboardManager.Instance.placementParent.GetChild(i).gameObject);
        }
    }
    #region Buttons
    public void SinglePressed()
    {
        SetButtons(0);
        // Requests when the cache is at least 600 seconds old, when there is nothing cached, or
        // when a request is forced. Otherwise the cached list and own entry are redrawn. The
        // request time is recorded when the request starts, not when data arrives.
        if (Time.time - lastSoloRequest >= requestDelay || soloEntries == null || forceRequest)
        {
            LeaderboardManager.Instance.StartCoroutine(Leaderboard.getLeaderboard(GameMode.Single));
            lastSoloRequest = Time.time;
        }
        else
        {
            SetTopLeaderboard(soloEntries, GameMode.Single);
            SetPlayerScore(ownSolo, GameMode.Single);
        }
    }
    public void DailyPressed()
    {
        SetButtons(1);
        if (Time.time - lastDailyRequest >= requestDelay || dailyEntries == null || forceRequest)
        {
            LeaderboardManager.Instance.StartCoroutine(Leaderboard.getLeaderboard(GameMode.DailyMP));
            lastDailyRequest = Time.time;
        }
        else
        {
            SetTopLeaderboard(dailyEntries, GameMode.DailyMP);
            SetPlayerScore(ownDaily, GameMode.DailyMP);
        }
    }
    public void WeeklyPressed()
    {
        SetButtons(2);
        if (Time.time - lastWeeklyRequest >= requestDelay || weeklyEntries == null || forceRequest)
        {
            LeaderboardManager.Instance.StartCoroutine(Leaderboard.getLeaderboard(GameMode.WeeklyMP));
            lastWeeklyRequest = Time.time;
        }
        else
        {
            SetTopLeaderboard(weeklyEntries, GameMode.WeeklyMP);
            SetPlayerScore(ownWeekly, GameMode.WeeklyMP);
        }
    }
    public void MonthlyPressed()
    {
        SetButtons(3);
        if (Time.time - lastMonthlyRequest >= requestDelay || monthlyEntries == null || forceRequest)
        {
            LeaderboardManager.Instance.StartCoroutine(Leaderboard.getLeaderboard(GameMode.MonthlyMP));
            lastMonthlyRequest = Time.time;
        }
        else
        {
            SetTopLeaderboard(monthlyEntries, GameMode.MonthlyMP);
            SetPlayerScore(ownMonthly, GameMode.MonthlyMP);
        }
    }
    /// <summary>
    /// Makes the button at `ndx` non-interactable and all others interactable. Indices 0 to 3 match
    /// the solo, daily, weekly and monthly handlers, so `buttons` must be in that order.
    /// </summary>
    void SetButtons(int ndx)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = i != ndx;
        }
    }
    #endregion
    /// <summary>
    /// Clears the current rows, caches `entries` under `gameMode`, then creates one prefab row per
    /// entry. Each row shows rank i + 1, the name and the level. Modes outside the four known ones
    /// are drawn but not cached.
    /// </summary>
    public static void SetTopLeaderboard(LeaderboardEntry[] entries, GameMode gameMode)
    {
        foreach (Transform child in LeaderboardManager.Instance.placementParent)
        {
            Destroy(child.gameObject);
        }
        switch (gameMode)
        {
            case GameMode.Single:
                LeaderboardManager.Instance.soloEntries = entries;
                break;
            case GameMode.DailyMP:
                LeaderboardManager.Instance.dailyEntries = entries;
                break;
            case GameMode.WeeklyMP:
                LeaderboardManager.Instance.weeklyEntries = entries;
                break;
            case GameMode.MonthlyMP:
                LeaderboardManager.Instance.monthlyEntries = entries;
                break;
            default:
                break;
        }
        int spawns = 0;
        for (int i = 0; i < entries.Length; i++)
        {
            GameObject obj = Instantiate(LeaderboardManager.Instance.scorePrefab);
            obj.transform.SetParent(LeaderboardManager.Instance.placementParent, false);
            obj.GetComponent<RectTransform>().localScale = Vector3.one;
            LeaderboardPanel panel = obj.GetComponent<LeaderboardPanel>();
            if (panel != null)
            {
                panel.Set((i + 1).ToString(), entries[i].name, entries[i].level.ToString());
            }
            spawns++;
        }
        // Ten entries with a separation of 30 give a height of 300. An empty list still gets 30,
        // so the container never collapses to zero.
        LeaderboardManager.Instance.placementParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, spawns > 0 ? spawns * LeaderboardManager.Instance.separation : 30f);
        // The first board drawn after `ForceRequest` starts the ten-second countdown that clears
        // the flag. Until then, every tab press requests again.
        if (forceRequest && !pendingUndo)
        {
            UndoForceRequest();
        }
    }
    /// <summary>
    /// Writes "rank) name" and the level for the local player, for example rank 4 and name "Ace"
    /// show as "4) Ace". The entry is then cached as the own entry for that mode.
    /// </summary>
    public static void SetPlayerScore(LeaderboardEntry entry, GameMode gameMode)
    {
        Instance.localPlayerName.text = entry.rank.ToString() + ") " + entry.name;
        Instance.localPlayerScore.text = entry.level.ToString();
        switch (gameMode)
        {
            case GameMode.Single:
                Instance.ownSolo = entry;
                break;
            case GameMode.DailyMP:
                Instance.ownDaily = entry;
                break;
            case GameMode.WeeklyMP:
                Instance.ownWeekly = entry;
                break;
            case GameMode.MonthlyMP:
                Instance.ownMonthly = entry;
                break;
            default:
                break;
        }
    }

    public static void ForceRequest()
    {
        forceRequest = true;
    }

    private static void UndoForceRequest()
    {
        pendingUndo = true;
        Instance.StartCoroutine(UndoForceRoutine());
    }

    /// <summary>
    /// Waits ten seconds of scaled time, then clears both flags, so a later `ForceRequest` can
    /// start a new countdown.
    /// </summary>
    private static IEnumerator UndoForceRoutine()
    {
        yield return new WaitForSeconds(10f);
        forceRequest = false;
        pendingUndo = false;
        yield return null;
    }
}
