/*
 * Handles the random-seed entry of the pot shop detail view. ShowInfo shows either the countdown
 * or the seeding price, and BuyItem opens a confirm dialog. Accepting it leads through
 * Shop_PotList_Detail.PlantSeed to RandomSeedItem, which rechecks the cooldown and the balance,
 * draws a seed and sends the purchase to the server. SetRandomSeed then stores the server reply,
 * refreshes the top bar and pot, and names the seed obtained.
 */
using System;
using System.Collections.Generic;
using Veltalor;
using OwlCodeExtensions;
using OwlDataAssetComponent;
using UnityEngine;

public class RandomSeed : Seed {
    public RandomSeed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) : base(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event) { }

    /// <summary>
    /// Turns on the countdown in Seed.Update and hides the ownership labels and the grade before
    /// choosing between the countdown and the price.
    /// </summary>
    public override void ShowInfo() {
        base.ShowInfo();

        UpdateTime = true;

        // 상태 초기화
        m_DetailView.have_label_1.SetActive(false);
        m_DetailView.have_label_2.SetActive(false);
        m_DetailView.random_seeding_price_icon.SetActive(true);
        m_DetailView.random_seeding_price_value.SetActive(true);
        m_DetailView.seed_grade.gameObject.SetActive(false);

        if (cTime.TotalSeconds > 0) {
            m_DetailView.random_seeding_btn.SetActive(false);
            // TimeSpan.Hours drops whole days, so 1 day 2 hours 5 minutes left shows as 2 hours
            // and 5 minutes.
            _discript2.Text = string.Format(load_show_str, cTime.Hours, cTime.Minutes, cTime.Seconds);
        } else {
            m_DetailView.random_seeding_btn.SetActive(true);
            _discript2.Text = string.Format(load_show_str, 0, 0, 0);

            tk2dBaseSprite seedSprite = m_DetailView.random_seeding_price_icon.GetComponent<tk2dBaseSprite>();
            seedSprite.SetSprite(msystem.GetIconFromPriceType(getDB["buy_type"]));
            m_DetailView.random_seeding_price_value.GetComponent<tk2dTextMesh>().text = getDB["buy_price"];
        }

        // The direct buy button is hidden in both branches. While the cooldown runs, the flag is
        // set by Shop_PotList_Main and the seeding button is hidden too.
        if (m_DetailView.HideBuyAndSeedButton) {
            m_DetailView.buy_seed_btn.SetActive(false);
            m_DetailView.random_seeding_btn.SetActive(false);
        } else {
            m_DetailView.buy_seed_btn.SetActive(false);
        }

        // Closing runs last because it also fires show_win, which opens the panel.
        Closing();
    }

    /// <summary>
    /// The dialog callbacks are method names invoked on m_obj_DetailView, so Shop_PotList_Detail
    /// must keep methods named PlantSeed and PlantSeedError.
    /// </summary>
    public override void BuyItem() {
        string alertString = string.Format(msystem.TextLoad(36), getDB["name"], getDB["get_min"], getDB["get_max"]);

        // When min equals max, a text taking only the name and max is used instead; for example,
        // "2" and "2" skip the range wording.
        if (getDB["get_min"] == getDB["get_max"]) {
            alertString = string.Format(msystem.TextLoad(259), getDB["name"], getDB["get_max"]);
        }

        // m_obj_DetailView(Shop_PotList_Detail.cs를 가지고 있는 GameObject)에 메시지를 보낸다.
        Main_Control.GetInstance().ConfirmTypeTwoBtn(alertString, msystem.TextLoad(427), msystem.TextLoad(30), m_obj_DetailView, "PlantSeedError", "PlantSeed", "PlantSeedError");
    }

    public override void PlantSeed() {
        RandomSeedItem();
    }

    protected void RandomSeedItem() {
        // The end time is read again instead of reusing cTime, so a cooldown that started after
        // the view opened still blocks the purchase.
        DateTime tEndTime = DateTime.Parse(msystem.LoadCoolTime(Memory.Instance.pot_id[pot_id])[2]);
        TimeSpan tTime = tEndTime - DateTime.Now;
        if (tTime.TotalSeconds > 0) {
            GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(97), msystem.TextLoad(3), 0, string.Empty);
        } else {								// 쿨타임이 0일때
            // User data is indexed by buy_type. If the balance there is below buy_price, the shop
            // is opened for that currency instead.
            if (msystem.LoadUserData()[getDB["buy_type"].ToInt()] >= getDB["buy_price"].ToInt()) {			// 무료 아니면 돈, 별 비교해서 구매 가능하면
                GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);						// 사운드
                GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();					// 로딩
                Dictionary<string, string> tGetRandItemInfo = GetRandomSeedID(getDB["get_min"], getDB["get_max"]);				// 랜덤 아이템 ID 뽑기

                // 연결로딩, 연결
                // 파라미터 / id 포트 번호, item_id, key_category
                // value 머니, 별, endtime 개량시간

                string Request_Url = Memory.Instance.serverUrl + "/ajax_ChangeCoolTimeInfo_v2.aspx";
                Dictionary<string, string> t_params_ = new Dictionary<string, string>();
                t_params_.Add("user_key", Memory.Instance.userkey);
                t_params_.Add("uuid", Memory.Instance.uuid);
                t_params_.Add("id", Memory.Instance.pot_id[pot_id].ToString());
                // The picked item id is offset by RANDOM_SEED_PREFIX, so item 7 is sent as 1007.
                t_params_.Add("item_id", (tGetRandItemInfo["item_id"].ToInt() + RANDOM_SEED_PREFIX).ToString());
                t_params_.Add("key_category", 2.ToString()); // 랜덤 식물 키 카테고리 2
                // A buy_type of "1" charges money and "2" charges stars; any other value sends
                // neither key.
                if (getDB["buy_type"] == "1") {
                    t_params_.Add("money", getDB["buy_price"]);
                    t_params_.Add("star", "0");
                } else if (getDB["buy_type"] == "2") {
                    t_params_.Add("money", "0");
                    t_params_.Add("star", getDB["buy_price"]);
                }
                // The setting is in minutes and is sent as seconds, so 30 becomes "1800".
                t_params_.Add("endtime", (msystem.SettingLoad("shop_seed_cooltime").ToInt() * 60).ToString());
                UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ChangeCoolTimeInfoResult>(Request_Url, t_params_, SetRandomSeed, Fail_ConnectSeeding);
            } else				// 재화가 부족할때
            {
                //상점가기.
                GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(getDB["buy_type"].ToInt() + 30), msystem.TextLoad(3), getDB["buy_type"].ToInt());
            }
        }
    }

    protected void SetRandomSeed(ChangeCoolTimeInfoResult result) {
        if (result.is_success) {
            msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());

            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);

            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
            GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

            // 갈린 분기에 따른 메세지 처리
            if (result.item_id > RANDOM_SEED_PREFIX) {
                // Ids above the prefix are reduced before the lookup, so 1007 looks up item 7;
                // smaller ids are used as they are.
                GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(37), OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (result.item_id - RANDOM_SEED_PREFIX).ToString())[0]["name"]), msystem.TextLoad(3), 0, String.Empty);
            } else {
                GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(37), OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", result.item_id.ToString())[0]["name"]), msystem.TextLoad(3), 0, String.Empty);
            }
        } else {	// 실패하면
            // A rejected reply gets the same alert and cooldown resync as a transport failure in
            // Fail_ConnectSeeding.
            Fail_Connect(0, "error");
            GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
        }

        // Runs on both success and failure and closes the parent panel.
        m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }
}
