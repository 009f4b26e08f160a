/*
 * Checks the coin balance kept by ScoreManager and the screens that add or spend coins: the score
 * label and booster, the daily bonus wheel, the ball shop, the briefcases and ad rewards. Each
 * test starts from GameTest's fresh engine and empty prefs, then loads a scene, drives it with
 * Host.Run commands such as "press X" or "wait N", and checks labels, PlayerPrefs keys, server
 * hits and ScoreManager.Coins. ScoreManager is one shared instance, so within a test each assert
 * depends on the AddScore calls and purchases made before it.
 */
using System;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vellerel;
using Xunit;

public class CoinTests : GameTest
{
    [Fact]
    public void ScoresAreSavedAndShownAndTheBoosterDoublesWins()
    {
        Text coins = Host.Find<Text>("Status");
        // The label is bound before any score is added, so the next AddScore updates both this
        // text and the COINS pref.
        ScoreManager.Instance.SetScoreText(coins, null);
        ScoreManager.Instance.AddScore(40);
        Assert.Equal("40", coins.text);
        Assert.Equal("40", PlayerPrefs.GetString("COINS"));

        Button booster = Host.Find<Button>("Register");
        ScoreManager.Instance.SetCoinBooster(booster);
        ScoreManager.Instance.TurnOnCoinBooster();
        Assert.False(booster.interactable);
        ScoreManager.Instance.AddScore(10);
        ScoreManager.Instance.AddScore(-5);
        // With the booster on, 40 + (10 doubled to 20) + (-5) gives 55; if the negative amount
        // were doubled too, the total would be 50.
        Assert.Equal(55, ScoreManager.Coins);
    }

    [Fact]
    public void TheDailyBonusWheelWinsAPrizeAndStopsOnIt()
    {
        string name = LogIn();
        Load("daily bonus");
        Frames(2);
        long before = ScoreManager.Coins;
        // The hit count is taken before the spin, so Skip(hits).Single() proves that the spin sent
        // exactly one hit.
        int hits = Host.Server.Hits.Count;
        Host.Run("press Spin");
        long prize = ScoreManager.Coins - before;
        // The first spin awards between 1 and 1000 coins, even though the wheel table below also
        // holds larger amounts.
        Assert.True(prize > 0 && prize <= 1000);
        Assert.Contains("e_n=Daily%20bonus&", Host.Server.Hits.Skip(hits).Single());
        Assert.True(PlayerPrefs.HasKey("DAILY_BONUS_PLAYED_LAST"));

        Host.Run("wait 2");
        Host.Run("press Spin");
        Host.Run("wait 15");
        int[] prizes = { 500000, 15000, 5000, 100000, 10000, 2500, 500, 850, 1000, 2000, 3000, 450, 30000, 4000, 750, 1500 };
        // Sixteen slots of 22.5 degrees fill 360 degrees, and the wheel must stop within one
        // degree of the won prize's slot. For example, a prize of 500 is at index 6, so z must lie
        // between 134 and 136.
        Assert.InRange(Host.Find<Image>("Wheel").transform.localEulerAngles.z, 22.5f * Array.IndexOf(prizes, (int)prize) - 1, 22.5f * Array.IndexOf(prizes, (int)prize) + 1);
        Assert.Equal(prize.ToString(), Host.Find<Text>("ScoreText").text);
        Assert.Equal(1, SoundManager.Instance.Reward.Plays);
        Assert.False(Host.Find<Button>("Spin").interactable);

        Host.Run("press Back");
        Assert.Equal("main menu", SceneManager.GetActiveScene().name);
        Assert.True(GameObject.Find("Fade") != null);
        // The video ad only has to be one of the last two ads shown after leaving the wheel.
        Assert.Contains("video", HeyzapAds.Shown.TakeLast(2));

        // With local prefs wiped, a fresh login can only report the daily bonus through the user's
        // Extras sent by the server.
        PlayerPrefs.DeleteAll();
        Go(ApiHandler.Login(name, "secret1", () => { }, e => { }));
        Assert.True(ApiHandler.user.Extras.ContainsKey("daily bonus"));
    }

    [Fact]
    public void TheShopSellsAndSelectsBalls()
    {
        Load("color switch shop");
        Assert.Equal(3, Host.Find<Transform>("Content").childCount);
        // The six price labels are read by index 1 to 6 and must rise in steps of 5.
        Assert.Equal(new[] { "5", "10", "15", "20", "25", "30" }, Enumerable.Range(1, 6).Select(i => Host.Find<Text>("Price", i).text));

        // With no coins the purchase fails: the ball stays locked and no store status is saved.
        Host.Run("press Buy 3");
        Assert.Equal(Constants.COLOR_LOCKED, Host.Find<Image>("Color", 3).color);
        Assert.False(PlayerPrefs.HasKey("COLOR_SWITCH_STORE_STATUS"));

        ScoreManager.Instance.AddScore(12);
        Host.Run("press Buy 3");
        // After the purchase, 12 coins leave 2, so this ball costs 10, and buying it also selects
        // it.
        Assert.Equal("2", Host.Find<Text>("Coins").text);
        Assert.Equal(Constants.COLOR_SELECTED, Host.Find<Image>("Color", 3).color);
        Assert.Equal(Constants.COLOR_NOT_SELECTED, Host.Find<Image>("Color", 1).color);
        Host.Run("press Item 2");
        // Pressing an item that has not been bought leaves the current selection unchanged.
        Assert.Equal(Constants.COLOR_SELECTED, Host.Find<Image>("Color", 3).color);
        Host.Run("press Item 1");
        Host.Run("press Item 3");
        // Selecting Item 3 stores 2 as the selected ball.
        Assert.Equal(2, SettingsManager.ColorSwitchSelectedBall);

        // Reloading the shop shows that the purchase and the selection persisted: Buy 3 is
        // disabled and ball 3 is still selected.
        Load("color switch shop");
        Assert.False(Host.Find<Button>("Buy", 3).interactable);
        Assert.Equal(Constants.COLOR_SELECTED, Host.Find<Image>("Color", 3).color);
        Host.Run("press Back");
        Assert.Equal(TemporaryGameVars.LAST_SCENE, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BriefcasesGiveCoinsOpenAndResetOnEnable()
    {
        Load("briefcases");
        Host.Run("press Briefcase 2");
        // A single briefcase press adds 170000 coins to the empty balance.
        Assert.Equal(170000, ScoreManager.Coins);
        Assert.NotNull(GameObject.Find("Ribbon"));
        Host.Run("wait 2");
        Animator box = Host.Find<Animator>("Case", 2);
        Assert.True(box.enabled);
        // The case animator must have received exactly one trigger, "start".
        Assert.Equal("start", box.Triggers.Single());
        Assert.True(Host.Find<Animator>("Light", 2).enabled);
        Assert.Null(GameObject.Find("Ribbon"));
        Assert.Null(GameObject.Find("Overlay"));

        Host.Run("press CoinBooster");
        Assert.False(Host.Find<Button>("CoinBooster").interactable);
        Host.Run("press Briefcase 1");
        // With the booster pressed, opening briefcase 1 raises the balance from 170000 to 270000.
        Assert.Equal(270000, ScoreManager.Coins);

        GameObject panel = GameObject.Find("Briefcases");
        // Turning the panel off and on runs its enable handling again, which switches the opened
        // case's animator back off.
        panel.SetActive(false);
        panel.SetActive(true);
        Assert.False(box.enabled);
    }

    [Fact]
    public void AdsShowTheBannerVideoAndRewardOrTheirFallbacks()
    {
        Load("color switch tutorial");
        Assert.Equal("bottom", HZBannerAd.Options.Position);

        AdManager.ShowRewardAd();
        // While a reward ad is available, requesting one grants 50 coins.
        Assert.Equal(50, ScoreManager.Coins);
        HZIncentivizedAd.Show();
        // Once the incentivized ad has been shown, a second reward request shows the "Ad not
        // available" notification instead.
        AdManager.ShowRewardAd();
        Assert.Contains("\"Ad not available\"", Host.Show());

        AdManager.ShowVideoAd();
        Assert.Equal("video", HeyzapAds.Shown.Last());
        HZVideoAd.Show();
        // Once the video ad has been shown, a second video request falls back to an interstitial.
        AdManager.ShowVideoAd();
        Assert.Equal("interstitial", HeyzapAds.Shown.Last());
    }

    [Fact]
    public void TheTutorialGoesHome()
    {
        Load("color switch tutorial");
        Host.Run("press Home");
        Assert.Equal("_1_StartMenuSceneOne", SceneManager.GetActiveScene().name);
    }
}
