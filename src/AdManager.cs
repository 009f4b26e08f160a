/*
 * Wraps the Heyzap SDK so the game can show banner, interstitial, video and rewarded ads. Start
 * must run first: it sets the banner position, registers a listener that adds 50 to the score when
 * a rewarded ad completes, starts the SDK and prefetches one ad of each full-screen kind. Every
 * later change of active scene shows the banner again. The static Show methods play a ready ad and
 * then fetch the next one, so an ad is usually cached. A missing video falls back to an
 * interstitial, and a missing reward ad raises an error notification. Only the complete result
 * pays out; the listener ignores every other state.
 */
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdManager : Singleton<AdManager>
{
    static HZBannerShowOptions showOptions;
    static HZIncentivizedAd.AdDisplayListener displayListener;
    void Start()
    {
        showOptions = new HZBannerShowOptions();
        showOptions.Position = "bottom";


        displayListener = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                ScoreManager.Instance.AddScore(50);
            }
        };
        HZIncentivizedAd.SetDisplayListener(displayListener);
        HeyzapAds.ShowDebugLogs();
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZInterstitialAd.Fetch();
        HZVideoAd.Fetch();
        HZIncentivizedAd.Fetch();

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        ShowBanner();
    }

    public static void ShowVideoAd()
    {
        Debug.Log("Requested Video Ad");
        if (HZVideoAd.IsAvailable())
        {
            HZVideoAd.Show();
            HZVideoAd.Fetch();
        }
        else
        {
            Debug.Log("Video ad not available");
            ShowInterstitial();
        }
    }
    public static void ShowInterstitial()
    {
        Debug.Log("Requested Static Ad");
        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
            HZInterstitialAd.Fetch();
        }
        else
        {
            Debug.Log("Static ad not available");
        }
    }
    static void ShowBanner()
    {
        Debug.Log("Requested Banner Ad");
        HZBannerAd.ShowWithOptions(showOptions);
    }
    public static void ShowRewardAd()
    {
        Debug.Log("Requested Reward Ad");
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
            HZIncentivizedAd.Fetch();
        }
        else
        {
            Debug.Log("Reward ad not available");
            NotificationManager.Instance.ShowNotification("Ad not available", NotificationType.ERROR);
        }
    }
}
