/*
 * Runs the walk feature: a cooldown stored through TimeManager under a save key, a button label
 * refreshed about once a second with the remaining time, and the walk itself. A click either lists
 * routes from WalkMasterManager, masking and disabling locked ones, or during cooldown offers a
 * video ad that resets it. ExecWalk chains fade coroutines and dialog callbacks: hide the UI,
 * clear stress, stamp the walk time, roll an item find, play the walk animation, pay points, then
 * either repeat after a paid continuation or call ExecWalkEnd. Awake must find the scene managers
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WalkManager : MonoBehaviour
{
    /// <summary>
    /// Save key under which TimeManager records when the latest walk round started.
    /// </summary>
    const string LAST_WALK_DATE_SAVE_KEY = "LAST_WALK_DATE_SAVE_KEY";
    /// <summary>
    /// PlayerPrefs key counting continuations bought with a video across the whole save, not per
    /// walk.
    /// </summary>
    const string WALK_CONTINUE_VIDEO_COUNT_SAVE_KEY = "WALK_CONTINUE_VIDEO_COUNT_SAVE_KEY";
    /// <summary>
    /// Cooldown length in seconds; an interval of 12 hours would give 12 * 60 * 60 = 43200.
    /// </summary>
    const double WALK_ENABLE_INTERVAL_SEC = Define.WALK_INTERVAL_HOUR * 60 * 60; // 12時間

    public GameObject walkButtonRemainTextPanel;
    public Text walkButtonRemainText;
    public SpriteRenderer walkBgSpriteRenderer;
    /// <summary>
    /// Hidden for the duration of a walk and shown again in ExecWalkEnd, like the native ad canvas.
    /// </summary>
    public GameObject uiCanvas;
    public GameObject nativeAdCanvas;
    public GameObject starParticlePrefab;

    /// <summary>
    /// Filled by FindObjectOfType in Awake; a missing scene object leaves its field null.
    /// </summary>
    AppManager appManager;
    AdManager adManager;
    StressManager stressManager;
    FoodManager foodManager;
    ItemManager itemManager;

    Player player;

    float timer = 0;
    float updateInterval = 1;

    /// <summary>
    /// Find-rate multiplier for the next walk round only; 0 means no boost, and ExecWalk clears it
    /// after use.
    /// </summary>
    float tempItemFindPerCoef = 0;
    /// <summary>
    /// Continuations granted in the current walk session; reset when a route is chosen and checked
    /// so only one is offered.
    /// </summary>
    int onedariCount = 0;

    void Awake()
    {
        appManager = FindObjectOfType<AppManager>();
        adManager = FindObjectOfType<AdManager>();
        stressManager = FindObjectOfType<StressManager>();
        foodManager = FindObjectOfType<FoodManager>();
        itemManager = FindObjectOfType<ItemManager>();

        player = FindObjectOfType<Player>();
    }

    void Start()
    {
        UpdateButtonText();
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= updateInterval)
        {
            // Resetting to 0 drops any overshoot, so refreshes come every second or slightly
            // later.
            timer = 0;
            UpdateButtonText();
        }
    }

    void UpdateButtonText()
    {
        // The remaining time is clamped at 0, so the equality check below matches once the
        // cooldown is over.
        double remainEnableSec = GetRemainWalkEnableSec();

        // テキスト表示なし
        if (remainEnableSec == 0)
        {
            walkButtonRemainTextPanel.SetActive(false);
            return;
        }

        walkButtonRemainTextPanel.SetActive(true);
        walkButtonRemainText.text = GetRemainTimeDispText(remainEnableSec);
    }

    /// <summary>
    /// Formats whole seconds as H:MM:SS with unpadded hours; 3725.9 truncates to 3725, giving
    /// 1:02:05.
    /// </summary>
    string GetRemainTimeDispText(double sec)
    {
        int intSec = (int)sec;
        return (intSec / 60 / 60).ToString() + ":" + ((intSec % (60 * 60)) / 60).ToString("D2") + ":" + (intSec % 60).ToString("D2");
    }

    /// <summary>
    /// Opens the route menu when the cooldown is over, otherwise a cooldown notice that may offer a
    /// video reset.
    /// </summary>
    public void OnWalkButtonClick()
    {
        MenuDialog dialog = MenuDialog.createInstance();
        List<string> message = new List<string>();
        if (IsCanGoWalk())
        {
            List<WalkMaster> walkMasterList = WalkMasterManager.Instance.GetAll();
            foreach (WalkMaster walkMaster in walkMasterList)
            {
                // A route counts as open if its row is default-open or its unlock flag is saved;
                // others are listed as a placeholder.
                if(walkMaster.isDefaultOpen || IsAvailableWalkId(walkMaster.walkId))
                {
                    message.Add(walkMaster.name);
                }
                else
                {
                    message.Add("？？？？？");
                }
            }
            dialog.SetData("どこに行きますか？", message, true);
            foreach (GameObject button in dialog.GetButtonObjList())
            {
                // Relies on each button's name being its 1-based position, so a button named 1
                // maps to walkMasterList[0]; a non-numeric name makes int.Parse throw.
                int buttonIndex = int.Parse(button.name) - 1;
                WalkMaster walkMaster = walkMasterList[buttonIndex];
                button.GetComponent<Button>().interactable = walkMaster.isDefaultOpen || IsAvailableWalkId(walkMaster.walkId);
            }
            dialog.Show((buttonIndex) =>
            {
                Debug.Log("button" + buttonIndex);
                // Index 0 starts nothing; index n starts the route at walkMasterList[n - 1],
                // matching the button naming above.
                if (buttonIndex != 0)
                {
                    int walkIdIndex = buttonIndex - 1;
                    WalkMaster walkMaster = walkMasterList[walkIdIndex];
                    // Clears the continuation count so this new session may offer one continuation
                    // again.
                    onedariCount = 0;
                    GoogleAnalytics.Send("/ExecWalk/" + walkMaster.walkId);
                    ExecWalk(walkMaster, () =>
                    {
                    });
                }
            });
        }
        else
        {
            // The reset option is added only when an ad is ready; otherwise the dialog carries no
            // option message.
            bool isVideoAdReady = adManager.IsVideoAdReady();
            if(isVideoAdReady)
            {
                message.Add("動画を見て\n待ち時間をリセット");
            }
            dialog.SetData("さんぽに行けるのは\n半日に一回だけです", message, true);
            dialog.SetButtonTween(0);
            dialog.Show((buttonIndex) =>
            {
                if(buttonIndex != 0)
                {
                    GoogleAnalytics.Send("/ResetWalkWaitVideoAd/Yes");
                    adManager.ShowVideoAd((bool result) =>
                    {
                        // Only a completed view resets the cooldown; any other result leaves
                        // everything unchanged.
                        if(result)
                        {
                            ResetLastWalkData();
                            Dialog.ShowNormalDialog("ご視聴\nありがとうございました！", "待ち時間が\nリセットされました。", (result2) =>
                            {
                                // Re-entering the click handler re-checks IsCanGoWalk after the
                                // reset and shows the resulting dialog.
                                OnWalkButtonClick();
                            });
                        }
                    });
                }
                else
                {
                    GoogleAnalytics.Send("/ResetWalkWaitVideoAd/No");
                }
            });
        }
    }

    /// <summary>
    /// Plays one walk round and is re-entered for each continuation, so every round again clears
    /// stress, stamps the walk date, destroys food and rolls a find.
    /// </summary>
    void ExecWalk(WalkMaster walkMaster, System.Action callback)
    {
        uiCanvas.SetActive(false);
        player.HideFukidashi();
        appManager.state = AppManager.STATE.WALK;
        AudioManager.Instance.StopBgm();

        // The scene is rebuilt only after FadeOut's 0.5 second wait, while the screen is black.
        StartCoroutine(FadeOut(0.5f, () =>
        {
            nativeAdCanvas.SetActive(false);
            stressManager.ClearStress();
            // Stamping here restarts the cooldown from this round, including rounds reached by
            // continuation.
            UpdateLastWalkDate();
            walkBgSpriteRenderer.gameObject.SetActive(true);
            walkBgSpriteRenderer.sprite = Resources.Load<Sprite>("Sprite/" + walkMaster.bg);
            foodManager.DestroyAllFood();
            player.SetWalkStartPos();
            StartCoroutine(FadeIn(0.5f, () =>
            {
                if(FindObjectOfType<BgmManager>().IsCanPlayBgm())
                {
                    AudioManager.Instance.PlayBgm("walk");
                }
                
                // アイテム発見確率
                int itemFindPer = itemManager.GetItemFindPer();
                if(itemManager.GetWalkIdItemCompNum(walkMaster.walkId) == 0)
                {
                    // この散歩ルートのアイテムを全部手に入れている場合は必ず宝物を見つける
                    itemFindPer = 100;
                }
                // With a base of 5 and a coefficient of 10 the chance becomes 50; the product is
                // truncated to int, and values above 100 still mean a sure find.
                if(tempItemFindPerCoef > 0)
                {
                    // 2回以上連続で散歩する場合、ドキドキが高まり確率up!
                    itemFindPer = (int)(itemFindPer * tempItemFindPerCoef);
                    tempItemFindPerCoef = 0;
                }
                Debug.Log("itemFindPer:" + itemFindPer);
                // Random.Range(0, 100) yields 0 to 99, so a rate of 30 succeeds for 30 of 100
                // values, a rate of 0 never succeeds, and 100 or more always does.
                bool isFindItem = Random.Range(0, 100) < itemFindPer;
                StartCoroutine(player.ExecWalkAnimation(isFindItem, () =>
                {
                    ShowWalkResultDialog(walkMaster, isFindItem, () =>
                    {
                        IsContinueWalk(isFindItem, (isContinue) =>
                        {
                            if(isContinue)
                            {
                                // Continuing re-runs the whole round with the same route,
                                // including a new fade and a fresh roll.
                                ExecWalk(walkMaster, callback);
                            }
                            else
                            {
                                ExecWalkEnd();
                            }
                        });
                    });
                }));
            }));
        }));
    }

    /// <summary>
    /// Credits points before any dialog opens: a find pays the new-find or repeat reward, and no
    /// find pays the normal walk reward.
    /// </summary>
    void ShowWalkResultDialog(WalkMaster walkMaster, bool isFindItem, System.Action callback)
    {
        int getPt = 0;
        // 宝物発見?
        if (isFindItem)
        {
            // 宝物GET
            ItemMaster itemMaster = ItemMasterManager.Instance.GetRandomItem(walkMaster.walkId);
            // The count is read after adding, so a result of 1 means this is the first copy ever
            // obtained.
            itemManager.AddItemHaveNum(itemMaster.itemId);
            int itemHaveNum = itemManager.GetItemHaveNum(itemMaster.itemId);
            getPt = itemHaveNum == 1 ? Define.ITEM_NEW_FIND_REWARD : Define.ITEM_NORMAL_FIND_REWARD;
            GameMoney.Add(getPt);
            ShowItemFindDialog(itemMaster, itemHaveNum, getPt, () =>
            {
                callback();
            });
        }
        else
        {
            getPt = Define.WALK_NORMAL_END_REWARD;
            GameMoney.Add(getPt);
            ShowNormalResultDialog(getPt, () =>
            {
                callback();
            });
        }
    }

    /// <summary>
    /// Shows the find dialog, then a bonus dialog from its callback; the star particle lives until
    /// the second one closes.
    /// </summary>
    void ShowItemFindDialog(ItemMaster itemMaster, int haveNum, int getPt, System.Action callback)
    {
        GameObject starParticle = Instantiate(starParticlePrefab);
        string dialogTitle = player.GetPlayerName() + "が\nおとし物を見つけたようです！";
        string dialogBody = string.Empty;
        dialogBody += "【" + itemMaster.name + "】\n";
        // One star per rarity point, so rarity 3 gives three stars; a negative rarity would make
        // the string constructor throw.
        dialogBody += "レア度:" + new string('★', itemMaster.rarity) + "\n";
        if (haveNum == 1)
        {
            dialogBody += "（新発見!!）";
        }
        else
        {
            dialogBody += "（所持数:" + haveNum + "）";
        }
        AudioManager.Instance.PlaySe("item");
        Dialog.ShowNormalDialog(dialogTitle, dialogBody, (result) =>
        {
            dialogTitle = haveNum == 1 ? "新発見特別ボーナス！" : "おとし物発見ボーナス！";
            dialogBody = getPt + "pt\n手に入れました！";
            AudioManager.Instance.PlaySe("point");
            Dialog.ShowNormalDialog(dialogTitle, dialogBody, (result2) =>
            {
                Destroy(starParticle);
                callback();
            });
        });
    }

    void ShowNormalResultDialog(int getPt, System.Action callback)
    {
        string dialogTitle = "さんぽ終了！";
        string dialogBody = player.GetPlayerName() + "の\nストレスがなくなりました！";
        Dialog.ShowNormalDialog(dialogTitle, dialogBody, (result) =>
        {
            dialogTitle = "さんぽボーナス！";
            dialogBody = getPt + "pt\n手に入れました！";
            AudioManager.Instance.PlaySe("point");
            Dialog.ShowNormalDialog(dialogTitle, dialogBody, (result2) =>
            {
                callback();
            });
        });
    }

    /// <summary>
    /// Decides whether the session goes on; each branch shown here ends by calling callback once,
    /// with true only after a completed video.
    /// </summary>
    void IsContinueWalk(bool isFindItem, System.Action<bool> callback)
    {
        bool isContinue = false;

        // 1回だけ
        if(onedariCount >= 1)
        {
            isContinue = false;
            callback(isContinue);
            return;
        }
        // With an ad ready, the offer appears after every find and otherwise only for draws 0 to
        // 24, about one walk in four.
        int per = isFindItem ? 100 : 25;
        if(Random.Range(0, 100) >= per || adManager.IsVideoAdReady() == false)
        {
            isContinue = false;
            callback(isContinue);
            return;
        }

        // 散歩続けたい報告ダイアログ
        StartCoroutine(player.ExecScroungeAnimation(() =>
        {
            MenuDialog dialog = MenuDialog.createInstance();
            List<string> message = new List<string>();
            string playerName = player.GetPlayerName();
            string bodyText = playerName + "はもう少しさんぽを\n続けたがっているようです。";
            message.Add("動画を見てさんぽを続ける");
            message.Add("帰る\n（次に行けるのは" + Define.WALK_INTERVAL_HOUR + "時間後です）");
            dialog.SetData(bodyText, message, true);
            dialog.closeButton.gameObject.SetActive(false);
            dialog.SetButtonTween(0);
            dialog.Show((buttonIndex) =>
            {
                Debug.Log("button" + buttonIndex);
                switch (buttonIndex)
                {
                    // はいボタンが押されたら
                    case 1:
                        GoogleAnalytics.Send("/ContinueWalkVideoAd/Yes");
                        adManager.ShowVideoAd((bool result) =>
                        {
                            if(result)
                            {
                                // The persistent count is raised first, so it equals 1 only right
                                // after the first continuation ever bought.
                                IncrementWalkContinueVideoCount();

                                // ドキドキ繰り返しで宝物見つかる確率が上がる
                                if(GetWalkContinueVideoCount() == 1)
                                {
                                    // Boosts the next round's find rate tenfold; ExecWalk consumes
                                    // and clears it.
                                    tempItemFindPerCoef = 10;
                                }

                                isContinue = true;
                                // Raising the count blocks any further offer in this session.
                                onedariCount++;
                                Dialog.ShowNormalDialog("ご視聴\nありがとうございました！", "さんぽを再開します。", (result2) =>
                                {
                                    callback(isContinue);
                                });
                            }
                            else
                            {
                                isContinue = false;
                                callback(isContinue);
                            }
                        });
                        break;
                    // いいえボタンが押されたら
                    case 2:
                    // Index 2 and any other index are treated as declining.
                    default:
                        GoogleAnalytics.Send("/ContinueWalkVideoAd/No");
                        isContinue = false;
                        callback(isContinue);
                        break;
                }
            });
        }));
    }

    /// <summary>
    /// Restores the normal view: music cross-fades back to the current BGM, and under a fade the
    /// walk background is hidden, the canvases return and the state goes back to NORMAL.
    /// </summary>
    void ExecWalkEnd()
    {
        if (FindObjectOfType<BgmManager>().IsCanPlayBgm())
        {
            AudioManager.Instance.PlayBgmCrossFade(FindObjectOfType<BgmManager>().GetCurrentBgmFileName());
        }
        StartCoroutine(FadeOut(0.5f, () =>
        {
            walkBgSpriteRenderer.gameObject.SetActive(false);
            uiCanvas.SetActive(true);
            nativeAdCanvas.SetActive(true);
            player.SetDefaultPos();
            appManager.state = AppManager.STATE.NORMAL;

            // The fade-in is started without waiting, and the tutorial is requested straight after
            // it rather than once the fade ends.
            StartCoroutine(FadeIn(0.5f, () =>
            {

            }));

            // チュートリアル表示
            TutorialManager.Show("shop", (result) =>
            {
                // ShowInst(1) is called only when the tutorial callback gives false and
                // ShowReviewDialog returns false.
                if(!result && !appManager.ShowReviewDialog())
                {
                    FindObjectOfType<AdManager>().ShowInst(1);
                }
            });
        }));
    }

    /// <summary>
    /// Starts a camera fade to black and waits the same duration in scaled time before the
    /// callback, so the callback runs once the screen is dark.
    /// </summary>
    IEnumerator FadeOut(float d, System.Action callback)
    {
        FindObjectOfType<CameraFade>().StartFade(Color.black, d);
        yield return new WaitForSeconds(d);
        callback();
    }

    IEnumerator FadeIn(float d, System.Action callback)
    {
        FindObjectOfType<CameraFade>().StartFade(Color.clear, d);
        yield return new WaitForSeconds(d);
        callback();
    }

    public void ShowWalkTutorial()
    {
        if(IsCanGoWalk() && stressManager.GetStressParam() > 0)
        {
            TutorialManager.Show("walk", null);
        }
    }

    /// <summary>
    /// Interval minus elapsed seconds, clamped at 0; with 43200 seconds and 40000 passed, 3200
    /// remain and the label reads 0:53:20.
    /// </summary>
    double GetRemainWalkEnableSec()
    {
        double passedSec = TimeManager.getPassedSecFromLastSaveDate(LAST_WALK_DATE_SAVE_KEY);
        return System.Math.Max(0, WALK_ENABLE_INTERVAL_SEC - passedSec);
    }

    bool IsCanGoWalk()
    {
        return GetRemainWalkEnableSec() <= 0;
    }

    void UpdateLastWalkDate()
    {
        TimeManager.updateLastSaveDate(LAST_WALK_DATE_SAVE_KEY);
    }

    public void ResetLastWalkData()
    {
        TimeManager.resetLastSaveDate(LAST_WALK_DATE_SAVE_KEY);
    }

    public List<WalkMaster> GetAvailableWalkMasterList()
    {
        List<WalkMaster> availableWalkMaster = new List<WalkMaster>();
        List<WalkMaster> walkMasterList = WalkMasterManager.Instance.GetAll();
        foreach(WalkMaster walkMaster in walkMasterList)
        {
            if(walkMaster.isDefaultOpen || IsAvailableWalkId(walkMaster.walkId))
            {
                availableWalkMaster.Add(walkMaster);
            }
        }
        return availableWalkMaster;
    }

    /// <summary>
    /// Unlock flags live in PlayerPrefs, one key per route: walkId 3 uses
    /// AVAILABLE_WALK_ID_SAVE_KEY_3, and only a stored 1 counts as open.
    /// </summary>
    const string AVAILABLE_WALK_ID_SAVE_KEY = "AVAILABLE_WALK_ID_SAVE_KEY";
    public bool IsAvailableWalkId(int walkId)
    {
        return PlayerPrefs.GetInt(GetAvailableWalkIdSaveKey(walkId), 0) == 1;
    }

    public void SetWalkIdAvailable(int walkId)
    {
        PlayerPrefs.SetInt(GetAvailableWalkIdSaveKey(walkId), 1);
        PlayerPrefs.Save();
    }

    string GetAvailableWalkIdSaveKey(int walkid)
    {
        return AVAILABLE_WALK_ID_SAVE_KEY + "_" + walkid;
    }

    int GetWalkContinueVideoCount()
    {
        return PlayerPrefs.GetInt(WALK_CONTINUE_VIDEO_COUNT_SAVE_KEY, 0);
    }

    void IncrementWalkContinueVideoCount()
    {
        // A missing key reads as 0, so the first increment stores 1.
        int val = GetWalkContinueVideoCount() + 1;
        PlayerPrefs.SetInt(WALK_CONTINUE_VIDEO_COUNT_SAVE_KEY, val);
        PlayerPrefs.Save();
    }
}
