/*
 * Shows Unity Ads video placements and reports how each one ended. Each play method shows its
 * placement when it is ready. Otherwise it calls its own result handler at once with Failed, so
 * callers get an outcome even when no ad plays. Each handler logs an analytics custom event with
 * the level, player name, game time and result, then tells GameManager whether the ad was watched
 * to the end.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class AdManager : Singleton<AdManager> {
    public static void PlayAd() {
        if (Advertisement.IsReady("video")) {
            Advertisement.Show("video", new ShowOptions {
                resultCallback = HandleShowResult
            });
        } else {
            // With no ad ready, the handler runs synchronously inside PlayAd, so
            // GameManager.AdEnded(false) is called before PlayAd returns.
            HandleShowResult(ShowResult.Failed);
        }
    }

    static void HandleShowResult(ShowResult result) {
        Dictionary<string, object> eventData = new Dictionary<string, object> {
            { "level", GameManager.Level },
            { "player", SocialManager.getUsername () },
            { "gametime", Time.time },
            { "result", result.ToString () }
        };

        UnityEngine.Analytics.Analytics.CustomEvent ("Ad Finished", eventData);

        // Skipped and Failed both report false, so only a fully watched ad counts as success.
        switch (result) {
            case ShowResult.Finished:
            GameManager.AdEnded (true);
                break;
            case ShowResult.Skipped:
            GameManager.AdEnded (false);
                break;
            case ShowResult.Failed:
            GameManager.AdEnded(false);
                break;
        }
    }

    public static void PlayReward() {
        if (Advertisement.IsReady("rewardedVideo")) {
            var options = new ShowOptions { resultCallback = HandleRewardResult };
            Advertisement.Show("rewardedVideo", options);
        } else {
            HandleRewardResult(ShowResult.Failed);
        }
    }

    static void HandleRewardResult(ShowResult result) {
        Dictionary<string, object> eventData = new Dictionary<string, object> {
            { "level", GameManager.Level },
            { "player", SocialManager.getUsername () },
            { "gametime", Time.time },
            { "result", result.ToString () }
        };

        UnityEngine.Analytics.Analytics.CustomEvent ("Reward Ad Finished", eventData);

        switch (result) {
            case ShowResult.Finished:
            GameManager.RewardEnded (true);
                // Besides GameManager, the outcome is sent as a RewardVideoFinished message
                // through the singleton instance. DontRequireReceiver means no error is raised
                // when no script defines that method.
                Instance.SendMessage ("RewardVideoFinished", true, SendMessageOptions.DontRequireReceiver);
                break;
            case ShowResult.Skipped:
            GameManager.RewardEnded(false);
                Instance.SendMessage ("RewardVideoFinished", false, SendMessageOptions.DontRequireReceiver);
                break;
            case ShowResult.Failed:
            GameManager.RewardEnded(false);
                Instance.SendMessage ("RewardVideoFinished", false, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }
}
