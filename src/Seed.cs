/*
 * Base class for one seed shown in the pot shop detail view. The constructor loads the seed row
 * into getDB and the pot's cooldown record. Subclasses use these in ShowInfo, BuyItem and
 * PlantSeed, then call Closing to fill the shared name, description, icon and mandrake grid.
 * Update runs the on-screen countdown while UpdateTime is set. The other helpers draw random
 * seeds, apply server results, start resyncs on the matching error codes, and close the loading
 * overlay with an alert on failure.
 */
using System;
using System.Collections.Generic;
using Veltalor;
using OwlDataAssetComponent;
using OwlCodeExtensions;
using UnityEngine;

public class Seed {
    public enum SEED_TYPE {
        NormalSeed = 0,
        RandomeSeed,
        EventSeed
    }

    /// <summary>
    /// Offset added to a random seed's item id in the server request; SetRandomSeed subtracts it
    /// from result ids above it.
    /// </summary>
    public const int RANDOM_SEED_PREFIX = 1000;
    public const int EVENT_SEED_PREFIX = 2000;

    /// <summary>
    /// Row of db_seed_list for this seed, filled in the constructor and read by nearly every
    /// method.
    /// </summary>
    protected Dictionary<string, string> getDB = new Dictionary<string, string>();

    public int pot_id {get; protected set; }

    protected GameObject m_obj_DetailView;
    protected Shop_PotList_Detail m_DetailView;
    protected SysFontText _discript2;
    protected string[] LoadPotCoolTimeData;
    protected DateTime coolTime;
    protected TimeSpan cTime, totalT;
    protected int totalTime;
    protected bool UpdateTime;
    protected string load_show_str;
    protected bool m_EventSeed;
    protected int m_ID;
    protected int m_ItemID;

    /// <summary>
    /// Requires a db_seed_list row with this id and a discript2 child holding SysFontText, since
    /// both are read without checks.
    /// </summary>
    public Seed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) {
        m_ID = arg_SeedID.ToInt();
        m_obj_DetailView = arg_obj_DetailView;
        m_DetailView = arg_obj_DetailView.GetComponent<Shop_PotList_Detail>();
        m_EventSeed = arg_Event;
        pot_id = arg_PotID;
        _discript2 = arg_obj_DetailView.transform.FindChild("discript2").GetComponent<SysFontText>();

        getDB = OwlDataAssetManager.Instance.FindData("db_seed_list", "id", arg_SeedID)[0];
            
        m_ItemID = getDB["item_id"].ToInt();     // 개량식물 추가 - 2014. 02. 24

        // In the pot's cooldown record, index 2 is parsed as the end time and index 1 as the
        // start.
        LoadPotCoolTimeData = msystem.LoadCoolTime(Memory.Instance.pot_id[pot_id]);
        coolTime = DateTime.Parse(LoadPotCoolTimeData[2]);
        // With a start of 10:00, an end of 10:30 and the time now 10:20, totalT is 30 minutes and
        // cTime is 10 minutes.
        totalT = coolTime - DateTime.Parse(LoadPotCoolTimeData[1]);
        cTime = coolTime - System.DateTime.Now;
        load_show_str = msystem.TextLoad(95);
    }

    public virtual void ShowInfo() {
        DebuggingUtility.Log("Seed base - ShowInfo");
        PlaySound("DisplayInfo");
    }

    public virtual void BuyItem() {}
    public virtual void PlantSeed() {}
    public virtual void PlantSeedError() {}
    
    /// <summary>
    /// Called every frame by Shop_PotList_Detail. When no time is left, it shows a fixed text and
    /// clears UpdateTime so the text is not rewritten.
    /// </summary>
    public virtual void Update() {
        if (UpdateTime) {
            cTime = coolTime - System.DateTime.Now;

            if (cTime.TotalSeconds <= 0) {
                _discript2.Text = msystem.TextLoad(35);
                UpdateTime = false;
            } else {
                _discript2.Text = string.Format(load_show_str, cTime.Hours, cTime.Minutes, cTime.Seconds);
            }
        }
    }

    /****
     * 
     * 함수명 : Closing
     * 설명 : 화면에 아이템 정보 보여주기
     * 
    ****/
    protected void Closing() {
        m_obj_DetailView.transform.FindChild("name").GetComponent<SysFontText>().Text = getDB["name"];
        // Turns the two-character "/n" sequences stored in the row into real line breaks.
        m_obj_DetailView.transform.FindChild("discript1").GetComponent<SysFontText>().Text = getDB["discript_1"].Replace("/n", Environment.NewLine);

        // 하나의 텍스쳐를 공유하도록 함.
        tk2dBaseSprite seedSprite = m_obj_DetailView.transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
        seedSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["sprite"]);

        // The list is read by keys 0 to Count minus 1, one key per grid child.
        Dictionary<int, Dictionary<string, string>> tMandList = msystem.MandrakeListCreate(getDB["item_id"]);
        
        // Children beyond the list length are hidden, so the grid needs as many children as the
        // longest list to show every entry.
        for (int i = 0 ; i < m_DetailView.mandlist_grid.transform.childCount ; i++) {
            GameObject tObj = m_DetailView.mandlist_grid.transform.GetChild(i).gameObject;

            if (i < tMandList.Count) {
                tObj.SetActive(true);
                tk2dBaseSprite tempSprite = tObj.GetComponent<tk2dBaseSprite>();
                // Resets the slot to the collection's first sprite before the owned or empty
                // sprite is chosen.
                tempSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
                // Owned mandrakes get their own sprite and CollectionBook_Icon data with touched
                // set. Unowned ones get an empty sprite: type "0" uses the n variant and any other
                // type the r variant.
                int tHave = msystem.GetMandCount(tMandList[i]["type"].ToInt(), tMandList[i]["id"].ToInt());
                if (tHave > 0)      // 소유 하고 있음
                {
                    tempSprite.SetSprite(msystem.LoadMandrakeSpriteName(tMandList[i]["type"].ToInt(), tMandList[i]["id"].ToInt()));
                    tObj.GetComponent<CollectionBook_Icon>().item_id = tMandList[i]["id"].ToInt();
                    tObj.GetComponent<CollectionBook_Icon>().mandrake_id = tMandList[i]["id"].ToInt();
                    tObj.GetComponent<CollectionBook_Icon>().mandrake_type = tMandList[i]["type"].ToInt();
                    tObj.GetComponent<CollectionBook_Icon>().item_type = "mand";
                    tObj.GetComponent<CollectionBook_Icon>().touched = true;
                } else          // 없음
                {
                    tObj.GetComponent<CollectionBook_Icon>().touched = false;
                    if (tMandList[i]["type"] == "0") {
                        tempSprite.SetSprite("mandrake_n_empty");
                    } else {
                        tempSprite.SetSprite("mandrake_r_empty");
                    }
                }
            } else {
                tObj.SetActive(false);
            }
        }
        // Repositions the grid after hiding slots, then opens the detail window.
        m_DetailView.mandlist_grid.GetComponent<UIGrid>().repositionNow = true;
        m_obj_DetailView.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    /****
     * 
     * 함수명 : GetRandomSeedID
     * 설명 : 랜덤식물 종류 가져오기
     * 
    ****/
    protected Dictionary<string, string> GetRandomSeedID(string min, string max) {
        // Collects the rows whose random_set lies between min and max inclusive, under consecutive
        // keys. With min "1", max "2", two rows in set 1 and one in set 2, the keys are 0, 1 and
        // 2.
        Dictionary<int, Dictionary<string, string>> tDB = new Dictionary<int, Dictionary<string, string>>();
        int tCounter = 0;
        for (int i = min.ToInt() ; i <= max.ToInt() ; i++) {
            Dictionary<int, Dictionary<string, string>> tReciveData = OwlDataAssetManager.Instance.FindData("db_seed_list", "random_set", i.ToString());
            for (int j = 0 ; j < tReciveData.Count ; j++) {
                tDB.Add(tCounter, tReciveData[j]);
                tCounter++;
            }
        }

        string[] tIds = new string[tDB.Count];
        int[] tPob = new int[tDB.Count];
        // Each key is paired with its random_prob weight, and ProbCalc2's GetNext result is parsed
        // back into a tDB key.
        for (int i = 0 ; i < tDB.Count ; i++) {
            tIds[i] = i.ToString();
            tPob[i] = tDB[i]["random_prob"].ToInt();
        }
        ProbCalc2 tProbCalc = new ProbCalc2(tIds, tPob);    // 확률 때림
        string tPickedIndex = tProbCalc.GetNext();          // 값 뽑아냄

        return tDB[tPickedIndex.ToInt()];
    }

    // 이미 구입한 종자인지 체크해주는 함수 - 2014.02.26
    protected bool PurchasedAlready() {
        // Any value other than "0" at this item_id index counts as already bought.
        if (msystem.LoadSeedShopData()[getDB["item_id"].ToInt()] != "0") {
            return true;
        }

        return false;
    }

    // 식물 ID, 일러 ID 구입후 정보 저장 - 2014. 02. 24
    protected void SaveNewUserDataResult(BuyIllustResult result) {
        // Result 0 saves the purchase, applies the returned currency, refreshes the UI and reopens
        // the pot list. The two sync codes start a resync, and any other code shows the failure
        // alert.
        if (result.result == 0) {
            msystem.SaveSeedShopData(result.illust_id, 1);
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);

            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
            GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
            GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(96), OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", getDB["item_id"])[0]["name"]), msystem.TextLoad(3), 0, String.Empty);
            m_DetailView.Parent_panel.GetComponent<Shop_PotList_Main>().ShowWindow(pot_id, getDB["id"]);
        } else if (result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_CURRENCY) {
            SyncDataNow();
        } else if (result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_ILLUST) {
            SyncIllustData();
        } else {
            Fail_Connect(0, "error");
        }
    }

    /// <summary>
    /// Fetches the money, star and heart totals, which GetUserDataResult writes into the saved user
    /// data.
    /// </summary>
    protected void SyncDataNow() {
        string Request_Url = Memory.Instance.serverUrl + "/ajax_GetCurrency.aspx";
        Dictionary<string, string> t_params_ = new Dictionary<string, string>();
        t_params_.Add("user_key", Memory.Instance.userkey);
        t_params_.Add("uuid", Memory.Instance.uuid);
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetCurrencyResult>(Request_Url, t_params_, GetUserDataResult, Fail_Connect);
    }

    /// <summary>
    /// Fetches illustration data, which GetIllustResult stores in Memory.
    /// </summary>
    protected void SyncIllustData() {
        string Request_Url = Memory.Instance.serverUrl + "/ajax_GetIllust.aspx";
        Dictionary<string, string> t_params_ = new Dictionary<string, string>();
        t_params_.Add("user_key", Memory.Instance.userkey);
        t_params_.Add("uuid", Memory.Instance.uuid);
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetIllustResult>(Request_Url, t_params_, GetIllustResult, Fail_Connect);
    }

    protected void GetUserDataResult(GetCurrencyResult result) {
        int[] userData = msystem.LoadUserData();
        userData[(int)GlobalConsts.ItemType_1_ItemNumber.Money] = result.money;
        userData[(int)GlobalConsts.ItemType_1_ItemNumber.Star] = result.star;
        userData[(int)GlobalConsts.ItemType_1_ItemNumber.Heart] = result.heart;
        msystem.SaveUserData(userData);

        GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0, "");
    }

    protected void GetIllustResult(GetIllustResult result) {
        Memory.Instance.LoadIllustData = result.illust;

        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0, "");
    }
    
    /// <summary>
    /// Ignores its arguments, closes the loading overlay and shows the failure alert.
    /// </summary>
    protected void Fail_Connect(int result, string message) {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");
    }

    /// <summary>
    /// After the alert, asks sceneControl to resync the cooldown data so the pot reflects the
    /// server's state.
    /// </summary>
    protected void Fail_ConnectSeeding(int result, string message) {
        Fail_Connect(0, "error");
        GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
    }

    /// <summary>
    /// Only "DisplayInfo" plays a sound; other keys do nothing.
    /// </summary>
    protected void PlaySound(string arg_Index) {
        switch (arg_Index) {
            case "DisplayInfo":
                GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);        // 구매버튼 터지는 소리 재생
                break;
        }
    }

    protected void ShowLoading(bool arg_Flag) {
        if (arg_Flag) {
            GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        } else {
        }
    }
}
