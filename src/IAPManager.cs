/*
 * Runs the briefcase purchase screen. Buying adds a fixed coin amount for the chosen index to the
 * score, then plays a ribbon and an opening animation on that briefcase while an overlay is shown.
 * OnEnable collects the animators and default sprites the first time only. Every time the screen
 * is shown, it also resets each case to its default look.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IAPManager : MonoBehaviour
{
    public Transform BriefcaseParent;
    public GameObject Ribbon;
    private Animator[] CaseAnimators;
    private Animator[] CaseLightAnimators;
    private Sprite[] DefaultSprites;
    public GameObject Overlay;
    public Button CoinBooster;
    public Button ExpBooster;
    /// <summary>
    /// Coins added for each briefcase index; BuyBriefcase indexes this array directly, so i must be
    /// 0 to 3.
    /// </summary>
    private int[] Coins = new int[] { 50000, 170000, 350000, 750000 };

    public void BuyBriefcase(int i)
    {
        ScoreManager.Instance.AddScore(Coins[i]);
        StartCoroutine(_BuyBriefcase(i));
    }

    private void Initialize()
    {
        // The last child of BriefcaseParent is left out. Each other child i has its case at path
        // (i, 0, 3), with the sprite at child 1 and the light at child 2.
        CaseAnimators = new Animator[BriefcaseParent.childCount - 1];
        CaseLightAnimators = new Animator[BriefcaseParent.childCount - 1];
        DefaultSprites = new Sprite[BriefcaseParent.childCount - 1];
        for (int i = 0; i < CaseAnimators.Length; i++)
        {
            CaseAnimators[i] = Utils.GetChild(BriefcaseParent, i, 0, 3).GetComponent<Animator>();
            DefaultSprites[i] = Utils.GetChild(BriefcaseParent, i, 0, 3, 1).GetComponent<Image>().sprite;
            CaseLightAnimators[i] = Utils.GetChild(BriefcaseParent, i, 0, 3, 2).GetComponent<Animator>();
        }
    }

    void OnEnable()
    {
        ScoreManager.Instance.SetCoinBooster(CoinBooster);
        // CaseAnimators is null only before the first OnEnable.
        if (CaseAnimators == null)
        {
            Initialize();
        }
        for (int i = 0; i < CaseAnimators.Length; i++)
        {
            CaseAnimators[i].enabled = false;
            CaseLightAnimators[i].enabled = false;
            Utils.GetChild(BriefcaseParent, i, 0, 3, 1).GetComponent<Image>().sprite = DefaultSprites[i];
            Utils.GetChild(BriefcaseParent, i, 0, 3, 2).GetComponent<Image>().enabled = false;
            Utils.GetChild(BriefcaseParent, i, 0, 3, 2, 0).gameObject.SetActive(false);
        }
        Overlay.SetActive(false);
    }

    public void BuyCoinBooster()
    {
        ScoreManager.Instance.TurnOnCoinBooster();
    }

    private IEnumerator _BuyBriefcase(int i)
    {
        Overlay.SetActive(true);
        // A disabled animator means the case has not opened since the last OnEnable. That plays
        // the full sequence, waiting 1 s, 0.35 s and 0.55 s (1.9 s in all); a repeat purchase
        // shows only the ribbon, for 2 s.
        if (!CaseAnimators[i].enabled)
        {
            GameObject go = Instantiate(Ribbon, Utils.GetChild(BriefcaseParent, i), false);
            yield return new WaitForSeconds(1);
            CaseAnimators[i].enabled = true;
            CaseAnimators[i].SetTrigger("start");
            SoundManager.PlayReward();
            yield return new WaitForSeconds(0.35f);
            CaseLightAnimators[i].enabled = true;
            CaseLightAnimators[i].SetTrigger("start");
            yield return new WaitForSeconds(0.55f);
            Destroy(go);
        }
        else
        {
            GameObject go = Instantiate(Ribbon, Utils.GetChild(BriefcaseParent, i), false);
            yield return new WaitForSeconds(2);
            Destroy(go);
        }
        // Reached after either branch, so the overlay is hidden once the ribbon is destroyed.
        Overlay.SetActive(false);
    }
}
