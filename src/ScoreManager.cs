using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vellerel;

public class ScoreManager : Singleton<ScoreManager>
{
    public static long Coins;
    public static long Ingots;
    public static int Experience;
    private static bool CoinBooster;

    private Text CoinText;
    private Text IngotText;
    private Button CoinBoosterButton;

    void Awake()
    {
        Coins = long.Parse(PlayerPrefs.GetString("COINS", "0"));
        Ingots = long.Parse(PlayerPrefs.GetString("INGOTS", "0"));
        Experience = PlayerPrefs.GetInt("EXPERIENCE", 0);
        CoinBooster = PlayerPrefs.GetInt("COIN_BOOSTER", 0) == 1;
    }

    public void SetScoreText(Text coinText, Text ingotText)
    {
        CoinText = coinText;
        IngotText = ingotText;
        UpdateTexts();
    }

    // Coins won count double while the booster is on.
    public void AddScore(long amount = 0)
    {
        if (amount > 0 && CoinBooster)
        {
            amount *= 2;
        }
        Coins += amount;
        PlayerPrefs.SetString("COINS", Coins.ToString());
        if (ApiHandler.user.IsLoggedIn())
        {
            ApiHandler.user.score[1] = Coins;
        }
        UpdateTexts();
    }

    public void AddIngot(long amount = 0)
    {
        Ingots += amount;
        PlayerPrefs.SetString("INGOTS", Ingots.ToString());
        if (ApiHandler.user.IsLoggedIn())
        {
            ApiHandler.user.score[2] = Ingots;
        }
        UpdateTexts();
    }

    public void AddExperience(int amount = 0)
    {
        Experience += amount;
        PlayerPrefs.SetInt("EXPERIENCE", Experience);
        if (ApiHandler.user.IsLoggedIn())
        {
            Dictionary<string, string> extras = ApiHandler.user.Extras ?? new Dictionary<string, string>();
            extras["exp"] = Experience.ToString();
            ApiHandler.user.Extras = extras;
        }
    }

    public void TurnOnCoinBooster()
    {
        CoinBooster = true;
        PlayerPrefs.SetInt("COIN_BOOSTER", 1);
        SetCoinBooster(CoinBoosterButton);
    }

    public void SetCoinBooster(Button button)
    {
        CoinBoosterButton = button;
        if (CoinBoosterButton != null)
        {
            CoinBoosterButton.interactable = !CoinBooster;
        }
    }

    private void UpdateTexts()
    {
        if (CoinText != null)
        {
            CoinText.text = Coins.ToString();
        }
        if (IngotText != null)
        {
            IngotText.text = Ingots.ToString();
        }
    }
}
