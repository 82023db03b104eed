/*
 * Runs the skin shop screen. Selecting a ball refreshes its sprite, name and description and
 * decides what the single action button does; OnClickUse then carries out that action. Coins and
 * unlocks live in Stats and the active skin in the saved "skin_id". Prices come from
 * SkinParameters on MainMenu's skin spheres, which use the same ids as skinSprites. Rewarded ads
 * call ShowCoins through Ads.onRewardAdded, which also re-evaluates the selected skin.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SkinPanel : MonoBehaviour
{
    public Text _textDescription;
    public Text _textName;
    public Text _textCoins;
    public Image _imageBall;
    public Text _textButtonUse;

    [SerializeField]
    private Sprite[] skinSprites;

    private enum ACTIONS { NONE, SET, BUY, WATCH_ADS, GO }
    private ACTIONS action;

    private SkinParameters skinParams;
    private int selectedSkinId;
    private Color colorOff = new Color(0f, 0f, 0f, 0.5f);

    [SerializeField]
    private RectTransform cursor;

    [SerializeField]
    GameObject _panelAdsNotify;
    /// <summary>
    /// Limits the ads notice panel to once per enable; OnEnable clears it.
    /// </summary>
    private bool isNotifiedAds;

    public PlayAudio aud;

    public ScrollRect scroll;
    public GameObject panelDifficulty;

    public GameObject buttonWatchAds;

    public event Action<int> OnUnlocked;
    public event Action<int> OnBallChanged;

    void OnEnable()
    {
        ShowCoins();
        isNotifiedAds = false;
        if (scroll)
        {
            // A vertical normalized position of 1 is the top, so the list reopens scrolled to its
            // start.
            scroll.verticalNormalizedPosition = 1f;
        }
    }

    // Use this for initialization
    void Start()
    {
        selectedSkinId = 0;
        Ads.InitializeAds();
        Ads.onRewardAdded += ShowCoins;
        OnSelectBall(PlayerPrefsPlus.GetInt("skin_id"));

        buttonWatchAds.SetActive(Ads.isAdsReady());
        // The button shows at once if ads are ready; otherwise the coroutine shows it when they
        // become ready.
        StartCoroutine(CheckAdsAvailable());
    }

    void OnDestroy()
    {
        Ads.onRewardAdded -= ShowCoins;
    }

    public void OnClickUse()
    {
        switch (action)
        {
            case ACTIONS.NONE:
                break;
            // OnSelectBall sets BUY only when the coins covered the cost at that moment.
            case ACTIONS.BUY:
                Stats.SpendCoins(skinParams.cost);
                Stats.UnlockSkin(selectedSkinId);
                MainMenu.instance.SetSkin(selectedSkinId);
                // Re-selecting recomputes the button label and action for the skin that is now
                // owned.
                OnSelectBall(selectedSkinId);
                if(OnUnlocked!=null) { OnUnlocked(selectedSkinId); }
                ShowCoins();
                aud.Play(2);
                break;
            case ACTIONS.SET:
                MainMenu.instance.SetSkin(selectedSkinId);
                OnSelectBall(selectedSkinId);
                aud.Play(0);
                break;
            case ACTIONS.GO:
                panelDifficulty.SetActive(true);
                gameObject.SetActive(false);
                aud.Play(0);
                break;
            // WATCH_ADS has no case of its own, so the button does nothing then; ads start through
            // OnClickShowAds.
            default:
                break;
        }
    }

    private void ShowCoins()
    {
        if (_textCoins)
        {
            _textCoins.text = Stats.GetCoins().ToString();
            Debug.Log("ShowCoins: " + Stats.GetCoins().ToString());
        }
        // Re-selecting lets the button switch between Buy now and Need more coins as the balance
        // changes.
        OnSelectBall(selectedSkinId);
    }

    public void OnClickShowAds()
    {
        Ads.ShowRewardedAd();
    }

    public void SetCursorTo(Transform t)
    {
        cursor.SetParent(t);
        // Insets the cursor 5 units inside each edge of its new parent.
        cursor.offsetMin = Vector2.one * 5f;
        cursor.offsetMax = Vector2.one * -5f;
    }

    public void AddCoinTest()
    {
        Stats.AddCoins(10);
        if (OnUnlocked != null) { OnUnlocked(selectedSkinId); }
        OnSelectBall(selectedSkinId);
        ShowCoins();
    }

    public void RemoveCoins()
    {
        // Spending the whole balance leaves exactly zero coins.
        Stats.SpendCoins(Stats.GetCoins());
        if (OnUnlocked != null) { OnUnlocked(selectedSkinId); }
        OnSelectBall(selectedSkinId);
        ShowCoins();
    }

    public void OnSelectBall(int id)
    {
        selectedSkinId = id;
        _imageBall.sprite = skinSprites[id];
        skinParams = MainMenu.instance.playerSkin.skinSpheres[id].GetComponent<SkinParameters>();
        _textDescription.text = skinParams.description;
        _textName.text = skinParams.skinname;

        string strAction = string.Empty;

        // The saved skin takes precedence over every other state, so the current ball always shows
        // GO!.
        if (PlayerPrefsPlus.GetInt("skin_id") == id)
        {
            strAction = "GO!";
            action = ACTIONS.GO;
        }
        else if (MainMenu.instance)
        {
            if (Stats.isSkinUnlocked(id))
            {
                strAction = "Use";
                action = ACTIONS.SET;
            }
            else if (Stats.GetCoins() >= skinParams.cost)
            {
                strAction = "Buy now";
                action = ACTIONS.BUY;
            }
            else
            {
                Debug.Log("isntf " + isNotifiedAds);
                if (!isNotifiedAds && Ads.isAdsReady())
                {
                    isNotifiedAds = true;
                    _panelAdsNotify.SetActive(true);
                }
                strAction = "Need more coins";
                action = ACTIONS.WATCH_ADS;
            }
        }

        // BUY and WATCH_ADS skins are tinted half-transparent black, so balls the player doesn't
        // own look darkened.
        _imageBall.color = action == ACTIONS.SET || action == ACTIONS.NONE || action==ACTIONS.GO ? Color.white : colorOff;
        _textButtonUse.text = strAction;
        if(OnBallChanged!=null) { OnBallChanged(id); }
    }

    public int GetCost(int id)
    {
        return MainMenu.instance.playerSkin.skinSpheres[id].GetComponent<SkinParameters>().cost;
    }

    private IEnumerator CheckAdsAvailable()
    {
        WaitForSeconds wfs = new WaitForSeconds(0.5f);
        while (!Ads.isAdsReady())
        {
            yield return wfs;
        }
        // Runs once ads are ready; the coroutine then ends and never hides the button again.
        buttonWatchAds.SetActive(Ads.isAdsReady());
    }
}
