// Stand-ins for the ad, sign-in, store and share services the game calls. No real service is
// contacted: each answers at once, as the design says.
using System;
using System.IO;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    // Stand-in for the Unity Ads SDK: a rewarded video is always ready and is watched to the end.
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady() { return true; }

        public static void Show(string placementId, ShowOptions options)
        {
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace admob
{
    // Stand-in for the AdMob plugin: a loaded interstitial is ready until it is shown.
    public class Admob
    {
        static Admob instance;
        bool ready;

        public static Admob Instance() { return instance ??= new Admob(); }

        public void initAdmob(string bannerId, string fullId) { }

        public void loadInterstitial() { ready = true; }

        public bool isInterstitialReady() { return ready; }

        public void showInterstitial()
        {
            Debug.Log("Admob: interstitial shown");
            ready = false;
        }
    }
}

// Stand-in for the OneWay ads SDK: ready once set up; a shown video completes.
public static class OneWaySDK
{
    public static event Action<string> onOneWaySDKReadyEvent;
    public static event Action<string, string> onOneWaySDKDidFinishEvent;

    public static void init(string publishId, string appId, bool testMode)
    {
        onOneWaySDKReadyEvent?.Invoke("rewardedVideo");
    }

    public static void show()
    {
        onOneWaySDKDidFinishEvent?.Invoke("rewardedVideo", "completed");
    }
}

// Stand-in for Game Center sign-in and leaderboards.
public class GameCenter
{
    public static GameCenter instance = new GameCenter();

    public void ReportScore(string board, int score)
    {
        Debug.Log("GameCenter: " + board + " score " + score);
    }
}

// Stand-in for the store's native side: it answers through PlayerPrefs "buy", always unpaid ("0").
public static class Store
{
    public static void Buy()
    {
        PlayerPrefs.SetString("buy", "0");
    }
}

// Stand-in for the native share sheet: it answers through PlayerPrefs "shared" ("1" once shared).
public static class Share
{
    public static void ShareImage(string path)
    {
        if (File.Exists(path))
        {
            Debug.Log("Share: " + path);
            PlayerPrefs.SetString("shared", "1");
        }
    }
}
