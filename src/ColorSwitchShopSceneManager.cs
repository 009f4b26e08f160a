/*
 * Builds the ball shop screen. Start shows the coin score and restores the per-item unlocked flags
 * from JSON in PlayerPrefs, or starts with every item locked. It then calls Init, which lays the
 * sprites out three per row and wires each item's buy and select buttons. Buying spends coins,
 * saves the flags and selects the item. Selecting does nothing for a locked item; otherwise it
 * saves the choice to PlayerPrefs and SettingsManager. ItemStatus must exist before Init runs,
 * because Init both reads and writes it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ColorSwitchShopSceneManager : Singleton<ColorSwitchShopSceneManager>
{
    public Transform ScrollViewContent;
    /// <summary>
    /// Items and ItemStatus are parallel arrays indexed by sprite index.
    /// </summary>
    GameObject[] Items;
    bool[] ItemStatus;
    /// <summary>
    /// Starts at 0; Select always recolors the item at this index as not selected before moving the
    /// highlight.
    /// </summary>
    int SelectedItem;
    public Text ScoreText;

    void Start()
    {
        ScoreManager.Instance.SetScoreText(ScoreText, null);
        Items = new GameObject[ReferenceManager.Instance.sprites.Length];
        if (PlayerPrefs.HasKey("COLOR_SWITCH_STORE_STATUS"))
        {
            // The saved array replaces the default one, so its length comes from what was stored.
            ItemStatus = JsonConvert.DeserializeObject<bool[]>(PlayerPrefs.GetString("COLOR_SWITCH_STORE_STATUS"));
        }
        else
            ItemStatus = new bool[ReferenceManager.Instance.sprites.Length];
        Init();
    }

    private void Init()
    {
        int price = 0;
        // i advances only inside the inner loop, so each outer pass creates one row holding up to
        // three items; 7 sprites give rows of 3, 3 and 1.
        for (int i = 0; i < ReferenceManager.Instance.sprites.Length;)
        {
            Transform Row = Instantiate(ReferenceManager.Instance.PrefabColorSwitchRow, ScrollViewContent, false).transform;
            for (int j = 0; j < 3 && i < ReferenceManager.Instance.sprites.Length; j++)
            {
                GameObject Item = Instantiate(ReferenceManager.Instance.PrefabColorSwitchItem, Row, false);
                Items[i] = Item;

                //Color
                Utils.GetChild(Item.transform, 1).GetComponent<Image>().color = Constants.COLOR_LOCKED;
                //Text
                Utils.GetChild(Item.transform, 2, 0).gameObject.SetActive(true);
                //Lock
                Utils.GetChild(Item.transform, 2, 1).gameObject.SetActive(false);
                Utils.GetChild(Item.transform, 2, 1).GetComponent<Image>().sprite = ReferenceManager.Instance.sprites[i];

                // Copies of the loop values, so each lambda keeps its own index and price instead
                // of sharing variables that keep changing.
                int _i = i;
                int _price = price;
                Utils.HookButton(Utils.GetChild(Item.transform, 2).GetComponent<Button>(), () => { Buy(_i, _price); });
                Items[i] = Item;
                Utils.HookButton(Item.GetComponent<Button>(), () => { Select(_i); });
                Utils.GetChild(Item.transform, 2, 0).GetComponent<Text>().text = price + "";
                // Price grows by 5 per item, so item i costs 5 × i and item 0 costs 0.
                if (ItemStatus[i])
                {
                    Unlock(i);
                }
                i++;
                price += 5;
            }
        }
        // Item 0 is unlocked every time, whatever was saved.
        Unlock(0);
        // Restores the previous choice; Select ignores it if that item is locked.
        Select(PlayerPrefs.GetInt("COLOR_SWITCH_BALL_SELECTED", 0));
    }

    void Unlock(int i)
    {
        ItemStatus[i] = true;
        Utils.GetChild(Items[i].transform, 1).GetComponent<Image>().color = Constants.COLOR_NOT_SELECTED;
        Utils.GetChild(Items[i].transform, 2).GetComponent<Image>().enabled = false;
        Utils.GetChild(Items[i].transform, 2).GetComponent<Button>().interactable = false;
        Utils.GetChild(Items[i].transform, 2, 0).gameObject.SetActive(false);
        Utils.GetChild(Items[i].transform, 2, 1).gameObject.SetActive(true);
    }

    public void Buy(int i, int price)
    {
        // With too few coins nothing changes and nothing is saved.
        if (ScoreManager.Coins < price)
            return;

        ScoreManager.Instance.AddScore(-price);
        ItemStatus[i] = true;
        // Buy does not call Unlock. It enables the Animator on the item's child 2 instead, and
        // Select then highlights the item.
        PlayerPrefs.SetString("COLOR_SWITCH_STORE_STATUS", JsonConvert.SerializeObject(ItemStatus));
        Utils.GetChild(Items[i].transform, 2).GetComponent<Animator>().enabled = true;
        Select(i);
    }

    public void Select(int i)
    {
        // Locked items are ignored, so the highlight and the saved choice stay as they were.
        if (ItemStatus[i])
        {
            Utils.GetChild(Items[SelectedItem].transform, 1).GetComponent<Image>().color = Constants.COLOR_NOT_SELECTED;
            SelectedItem = i;
            Utils.GetChild(Items[SelectedItem].transform, 1).GetComponent<Image>().color = Constants.COLOR_SELECTED;
            PlayerPrefs.SetInt("COLOR_SWITCH_BALL_SELECTED", i);
            SettingsManager.ColorSwitchSelectedBall = i;
        }
    }

    public void GoBack()
    {
        SceneManager.LoadScene(TemporaryGameVars.LAST_SCENE);
    }
}
