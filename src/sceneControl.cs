/*
 * Runs the main garden scene: it starts server requests, links the garden pots and flowers, and
 * opens and closes every popup window. Start sends the daily-reward and server-time requests,
 * binds the four pots and their sixteen flowers, and asks for the event list. Each request passes
 * a success and a failure callback to an HttpRequester, and those callbacks write results into
 * Memory.Instance or into local save data through msystem. Each Open_ method creates a window
 * prefab at a fixed depth and calls its show method. The instance is kept either in a private
 * _get_ field or in one of the three shared UI_Layer slots on Memory.Instance, and CloseAllWin
 * destroys what both hold. SettingFlowerData fills the flower objects that Show_PotInfo collected,
 * so Show_PotInfo has to run first.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Xml;
using OwlCodeExtensions;

/// <summary>
/// GetComponent is called on this same GameObject for an assetbundleControl and an HttpRequester,
/// so both must sit beside this script or those calls throw.
/// </summary>
public class sceneControl : MonoBehaviour
{
    /// <summary>
    /// The public obj_ fields are serialized prefab references that the Inspector assigns. The
    /// matching private _get_ fields hold the live instance a method created, so CloseAllWin can
    /// reach it later.
    /// </summary>
    public GameObject obj_FlowerWaitFx;
    public GameObject obj_FlowerJabchoFx;
    public GameObject obj_Shop_PotList;
    GameObject _get_Shop_PotList;
    public GameObject obj_Garden_ItemInfo;
    GameObject _get_Garden_ItemInfo;
    public GameObject obj_Menu_Panel;
    GameObject _get_Menu_Panel;
    public GameObject obj_InGameNotice;
    GameObject _get_InGameNotice;
    public GameObject obj_CollectionBoolMand;
    public GameObject obj_CollectionBoolIllust;
    public GameObject obj_CollectionBoolStory;
    GameObject _get_CollectionBoolPanel;
    public GameObject obj_GameOption;
    GameObject _get_GameOption;
    public GameObject obj_GameHelp;
    GameObject _get_GameHelp;
    public GameObject obj_FlowerInfo;
    GameObject _get_FlowerInfo;
    public GameObject obj_Garden_PotInfo;
    GameObject _get_Garden_PotInfo;
    public GameObject obj_Garden_Select_Pot;
    public GameObject obj_StaffInfo;
    GameObject _get_StaffInfo;
    public GameObject obj_DailyRewardPanel;
    GameObject _get_DailyRewardPanel;
    public GameObject obj_MailPanel;
    GameObject _get_MailPanel;
    public GameObject obj_NewFindMandPanel;
    public GameObject obj_Shop_Store;
    GameObject _get_Shop_Store;
    public GameObject obj_FriendPanel;
    GameObject _get_FriendPanel;
    public GameObject obj_FriendFindPanel;
    GameObject _get_FriendFindPanel;
    public GameObject obj_FriendRequestPanel;
    GameObject _get_FriendRequestPanel;
    public GameObject obj_FriendEditPanel;
    GameObject _get_FriendEditPanel;
    public GameObject obj_FriendInvitePanel;
    public GameObject obj_HouseMain;
    GameObject _get_HouseMain;
    public GameObject obj_HousePanelMix;
    GameObject _get_HousePanelMix;
    public GameObject obj_HouseInfo;
    GameObject _get_HouseInfo;
    public GameObject obj_HouseInfoMix;
    public GameObject obj_StoryPanel;
    GameObject _get_StoryPanel;
    public GameObject obj_DetailIllustPanel;
    GameObject _get_DetailIllustPanel;
    public GameObject obj_DetailMandrakePanel;
    public GameObject obj_DetailMandrakeMixPanel;
    GameObject _get_DetailMandrakePanel;
    public GameObject obj_RegistAccount;
    GameObject _get_RegistAccount;
    public GameObject obj_Tamhum_Main;
    GameObject _get_Tamhum_Main;
    public GameObject obj_Tamhum_List;
    GameObject _get_Tamhum_List;
    public GameObject obj_Tamhum_Gogo;
    GameObject _get_Tamhum_Gogo;
    public GameObject obj_ChangePass_Panel;
    public GameObject obj_Combine_Panel;
    GameObject _get_Combine_Panel;
    public GameObject obj_Combine_Info;
    GameObject _get_Combine_Info;
    public GameObject obj_Combine_Inven;
    public GameObject obj_Meterial_Combine;
    public GameObject obj_Meterial_Sell;

    /// <summary>
    /// Holds the flower objects of four pots with four flowers each. Show_PotInfo fills it as (pot
    /// - 1) * 4 + (flower - 1), so Pot3's Flower2 lands at index 9. SettingFlowerData reads it by
    /// server list position.
    /// </summary>
    public GameObject[] get_flower_obj = new GameObject[16];

    /// <summary>
    /// The order matters. Show_PotInfo fills get_flower_obj before any flower sync can run, and
    /// CheckDayNight finds Garden_MainBg, which must already exist. The daily-reward and
    /// server-time replies arrive later through callbacks.
    /// </summary>
    void Start()
    {
        // Settings are compared to the string "1", so any other value, an empty one included,
        // skips the call.
        if (msystem.SettingLoad("cross_promotion_main_show_android") == "1")
        {
            IgaworksUnityPluginAOS.Promotion.showAD(msystem.SettingLoad("cross_promotion_main_key_android"));
        }

        CheckDailyReward();

        GetComponent<assetbundleControl>().SetAssetBundleFx();

        if (msystem.SettingLoad("adpopcorn_view") == "1")
        {
            IgaworksUnityPluginAOS.Common.setUserId(Memory.Instance.userkey);
        }

        Show_PotInfo();
        CheckDayNight();

        UnDisposableObjectsManager.m_obj_EventManager.GetComponent<EventManager>().GetEventListFromServer();
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it comes back. The
    /// plugin session is ended and restarted to match.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            IgaworksUnityPluginAOS.Common.endSession();
        }
        else
        {
            IgaworksUnityPluginAOS.Common.startSession();
        }
    }

    /// <summary>
    /// Clears the back-button flag and destroys the three shared layer windows first, then each
    /// tracked window. Destroy only takes effect at the end of the frame, and the fields are not
    /// reset. The null checks still pass afterwards because Unity's comparison treats a destroyed
    /// object as null.
    /// </summary>
    public void CloseAllWin()
    {
        Memory.Instance.BackButton = false;

        if (Memory.Instance.UI_Layer_1 != null)
        {
            Destroy(Memory.Instance.UI_Layer_1);
        }
        if (Memory.Instance.UI_Layer_2 != null)
        {
            Destroy(Memory.Instance.UI_Layer_2);
        }

        if (Memory.Instance.UI_Layer_3 != null)
        {
            Destroy(Memory.Instance.UI_Layer_3);
        }

        if (_get_Combine_Panel != null)
        {
            Destroy(_get_Combine_Panel);
        }

        // The list and Gogo windows are checked only while the main window exists, so a Gogo
        // window opened without a main window stays open here.
        if (_get_Tamhum_Main != null)
        {
            Destroy(_get_Tamhum_Main);
            if (_get_Tamhum_List != null)
            {
                Destroy(_get_Tamhum_List);
            }
            // The Gogo window is not destroyed. It gets the "close_win" event on its PlayMaker
            // FSM, and the main background music resumes first. GameObject.Find returns null if
            // soundControl is missing, and the call then throws.
            if (_get_Tamhum_Gogo != null)
            {
                GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
                _get_Tamhum_Gogo.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
            }
        }

        // Help, option and account windows are checked only inside the menu branch, so they are
        // handled only when a menu instance is tracked.
        if (_get_Menu_Panel != null)
        {
            Destroy(_get_Menu_Panel);
            if (_get_GameHelp != null)
            {
                Destroy(_get_GameHelp);
            }
            if (_get_GameOption != null)
            {
                Destroy(_get_GameOption);
            }
            if (_get_RegistAccount != null)
            {
                Destroy(_get_GameOption);
            }
        }

        // Before destroying the flower or pot info window, the focus that Main_Control set for it
        // is cleared.
        if (_get_FlowerInfo != null)
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseEventFocus();
            Destroy(_get_FlowerInfo);
        }

        if (_get_Garden_PotInfo != null)
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseEventFocus();
            Destroy(_get_Garden_PotInfo);
        }
        if (_get_Garden_ItemInfo != null)
        {
            Destroy(_get_Garden_ItemInfo);
        }

        if (_get_Shop_PotList != null)
        {
            Destroy(_get_Shop_PotList);
        }
        if (_get_MailPanel != null)
        {
            Destroy(_get_MailPanel);
        }


        // Both house panels unload their assets before their GameObject is destroyed.
        if (_get_HouseMain != null)
        {
            _get_HouseMain.GetComponent<House_Panel>().UnLoadAsset();
            Destroy(_get_HouseMain);
        }
        if (_get_HousePanelMix != null)
        {
            _get_HousePanelMix.GetComponent<House_Panel_Mix>().UnLoadAsset();
            Destroy(_get_HousePanelMix);
        }

        if (_get_Shop_Store != null)
        {
            Destroy(_get_Shop_Store);
        }


        if (_get_FriendPanel != null)
        {
            Destroy(_get_FriendPanel);
            if (_get_FriendFindPanel != null)
            {
                Destroy(_get_FriendFindPanel);
            }
            if (_get_FriendRequestPanel != null)
            {
                Destroy(_get_FriendRequestPanel);
            }
            if (_get_FriendEditPanel != null)
            {
                Destroy(_get_FriendEditPanel);
            }
        }

        if (_get_DetailIllustPanel != null)
        {
            Destroy(_get_DetailIllustPanel);
        }

        if (_get_DetailMandrakePanel != null)
        {
            Destroy(_get_DetailMandrakePanel);
        }

        if (_get_HouseInfo != null)
        {
            Destroy(_get_HouseInfo);
        }
    }

    /// <summary>
    /// Closes only the loading indicator and ignores the result code and error text. When
    /// CheckDayNight fails, the background stays as it was.
    /// </summary>
    void Fail_Connect(int result, string error)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
    }



    /// <summary>
    /// This no-argument form matches the failure callback of Request_Form. It still shows the daily
    /// panel, based on whatever DRewardRecv and DailyRewardResult held before the request.
    /// </summary>
    void Fail_Connect_DailyReward()
    {
        ShowDailyPanel();
    }

    /// <summary>
    /// This form takes the (result, error) signature of Request_For_Structured and acts just like
    /// Fail_Connect_DailyReward.
    /// </summary>
    void Fail_Connect_DailyReward2(int result, string error)
    {
        ShowDailyPanel();
    }

    void Fail_ReStart(int result, string error)
    {
        Fail_ReStart_NoneResult();
    }

    /// <summary>
    /// Closes loading and shows an alert built from text table entries, with type 1 and the tag
    /// "1_update" passed on to Main_Control.Alert.
    /// </summary>
    void Fail_ReStart_NoneResult()
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(270), msystem.TextLoad(3), 1, "1_update");
    }

    /// <summary>
    /// Shows loading, then posts the user key and uuid. Both outcomes close loading again:
    /// SettingFlowerData on success, Fail_ReStart on failure.
    /// </summary>
    public void SyncFlowerData()
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

        string url = Memory.Instance.serverUrl + "/ajax_GetFlowerList.aspx";

        Dictionary<string, string> PostData = new Dictionary<string, string>();
        PostData.Add("user_key", Memory.Instance.userkey);
        PostData.Add("uuid", Memory.Instance.uuid);
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<FlowerDataList2>(url, PostData, SettingFlowerData, Fail_ReStart);
    }

    /// <summary>
    /// Each server entry i is saved through msystem.ChangeFlowerTime and then reloaded into
    /// get_flower_obj[i]. An empty list only closes loading. A list longer than 16 entries runs
    /// past the array and throws.
    /// </summary>
    void SettingFlowerData(FlowerDataList2 flowerData)
    {
        for (int i = 0; i < flowerData.flowerDatas.Count; i++)
        {
            string pod_key = flowerData.flowerDatas[i].pod_key.ToString();
            string pod_id = flowerData.flowerDatas[i].podid.ToString();

            int mandrake_id = flowerData.flowerDatas[i].mandrakeid;
            int mandrake_rare = flowerData.flowerDatas[i].rare;
            int seed_id = flowerData.flowerDatas[i].seedtype;
            // Total growth length in seconds; stored alongside the end time so the flower can
            // work out its progress locally.
            int totaltime_second = flowerData.flowerDatas[i].endtime_scalar;            

            // Kept as the server's original end value, separate from the derived end time below.
            string endtime_origin = flowerData.flowerDatas[i].endtime_scalar_origin.ToString();
            int resttime = flowerData.flowerDatas[i].resttime;

            // The end time is rebuilt from the server's resttime (seconds past the end) against the
            // local clock, so a resttime of 600 gives an end ten minutes before now. Device clock
            // skew is not corrected here.
            DateTime endtime = DateTime.Now.AddSeconds(resttime * -1);

            // The end time goes in as DateTime.ToString(), which uses the device's current culture
            // format.
            msystem.ChangeFlowerTime(pod_key, pod_id, endtime.ToString(), totaltime_second, mandrake_id, mandrake_rare, seed_id, endtime_origin);
            // LoadFlower runs after the save for the same entry, so each flower is reloaded only
            // once its own record has been written.
            get_flower_obj[i].GetComponent<Garden_Flower>().LoadFlower();
        }

        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
    }

    /// <summary>
    /// Unlike the flower sync, this uses the HttpRequester on this GameObject and posts the uuid
    /// under the uppercase key "UUID".
    /// </summary>
    public void SyncCooltimeData()
    {
        Debug.Log("SyncCooltimeData");
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

        string url = Memory.Instance.serverUrl + "/ajax_GetCooltimeData_v2.aspx";

        Dictionary<string, string> PostData = new Dictionary<string, string>();
        PostData.Add("UUID", Memory.Instance.uuid);
        PostData.Add("user_key", Memory.Instance.userkey);
        GetComponent<HttpRequester>().Request_Form(url, PostData, LoadCooltimeData, Fail_ReStart_NoneResult);
    }

    /// <summary>
    /// Takes every row element anywhere in the reply, since "//row" searches at any depth.
    /// GetNamedItem returns null for a missing attribute, so a row without any of the four
    /// attributes throws on .Value. Loading closes and the alert shows even when there are zero
    /// rows.
    /// </summary>
    void LoadCooltimeData(XmlDocument xmldata)
    {
        XmlNodeList nodes = xmldata.SelectNodes("//row");

        for (int i = 0; i < nodes.Count; i++)
        {
            string pot_id = nodes.Item(i).Attributes.GetNamedItem("id").Value;
            string endtime_origin = nodes.Item(i).Attributes.GetNamedItem("endtime_scalar_origin").Value;
            string resttime_scalar = nodes.Item(i).Attributes.GetNamedItem("resttime_scalar").Value;
            string item_id = nodes.Item(i).Attributes.GetNamedItem("item_id").Value;

            // ToInt comes from OwlCodeExtensions and turns the pot id text into the int key used
            // for cooltime storage.
            msystem.SaveCoolTimeFromServer(pot_id.ToInt(), resttime_scalar, endtime_origin, item_id);
        }

        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0);
    }

    /// <summary>
    /// Posts an empty form. SetDayNight takes only the hour of the server time, from 0 to 23, so
    /// the background follows the server clock and not the device clock.
    /// </summary>
    public void CheckDayNight()
    {
        string url = Memory.Instance.serverUrl + "/ajax_GetServerTime.aspx";

        Dictionary<string, string> PostData = new Dictionary<string, string>();
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetServerTimeResult>(url, PostData, SetDayNight, Fail_Connect);
    }

    void SetDayNight(GetServerTimeResult result)
    {
        Memory.Instance.SeverTimeHour = result.server_datetime.Hour;
        GameObject.Find("Garden_MainBg").GetComponent<Garden_Background>().ChangeBackground();
        return;
    }

    /// <summary>
    /// A count is sent only when it differs from the value cached by the last successful reply. If
    /// the cache holds 10 mandrakes and there are now 12, cnt_Mandrake=12 is sent. GetUserData then
    /// caches 12, so the next call leaves it out unless the count changes.
    /// </summary>
    public void CheckDailyReward()
    {
        string a_url = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";
        Dictionary<string, string> PostData = new Dictionary<string, string>();
        PostData.Add("uuid", Memory.Instance.uuid);
        PostData.Add("user_key", Memory.Instance.userkey);

        int mand_count = msystem.GetAllMandrakeCount();
        if (Memory.Instance.SetMandrakeCountTemp != mand_count)
        {
            PostData.Add("cnt_Mandrake", mand_count.ToString());
        }

        int illust_count = msystem.GetIllustHaveCount();
        if (Memory.Instance.SetIllustCountTemp != illust_count)
        {
            PostData.Add("cnt_Illust", illust_count.ToString());
        }

        // On success this goes to GetUserData, and on failure to Fail_Connect_DailyReward, which
        // still tries to show the daily panel.
        GetComponent<HttpRequester>().Request_Form(a_url, PostData, GetUserData, Fail_Connect_DailyReward);
    }

    /// <summary>
    /// Updates the cached counts first, even when the reply is null. With a null reply it goes
    /// straight to ShowDailyPanel with the old reward state.
    /// </summary>
    void GetUserData(XmlDocument xmldata)
    {
        Memory.Instance.SetMandrakeCountTemp = msystem.GetAllMandrakeCount();
        Memory.Instance.SetIllustCountTemp = msystem.GetIllustHaveCount();

        if (xmldata != null)
        {
            // Item(0) returns null when the element is missing, so each of these three lines
            // throws if the reply lacks that element.
            Memory.Instance.DDayCount = xmldata.SelectNodes("//consecutive_play_day").Item(0).InnerText.ToInt();
            Memory.Instance.DRewardRecv = xmldata.SelectNodes("//daily_reward_recv_today").Item(0).InnerText.ToInt();
            // The seconds until the next day are added to the local clock, so "3600" sets
            // DRestTime to one hour from now.
            Memory.Instance.DRestTime = DateTime.Now.AddSeconds(xmldata.SelectNodes("//left_next_day_per_second").Item(0).InnerText.ToDouble());

            // A zero means today's reward has not been taken. Only then are the event list and
            // reward list fetched. For any other value nothing further happens and no panel opens.
            if (Memory.Instance.DRewardRecv == 0)
            {
                UnDisposableObjectsManager.m_obj_EventManager.GetComponent<EventManager>().GetEventListFromServer();

                string a_url = Memory.Instance.serverUrl + "/ajax_GetDailyRewardList.aspx";
                Dictionary<string, string> PostData = new Dictionary<string, string>();
                PostData.Add("version", "0");
                UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<DailyRewardList>(a_url, PostData, LoadDailyRewardListResult, Fail_Connect_DailyReward2);
            }
        }
        else
        {
            ShowDailyPanel();
        }
    }

    /// <summary>
    /// The dictionary is rebuilt only when the result code is 0. Its keys are list positions
    /// starting at 0, not the day field. On any other code the earlier DailyRewardResult, which may
    /// be null, is kept, and the panel is shown either way.
    /// </summary>
    void LoadDailyRewardListResult(DailyRewardList result)
    {
        if (result.result == 0)
        {
            Memory.Instance.DailyRewardResult = new Dictionary<int, Dictionary<string, string>>();
            for (int i = 0; i < result.rewardList.Count; i++)
            {
                Dictionary<string, string> reward = new Dictionary<string, string>();
                reward.Add("day", result.rewardList[i].day.ToString());
                reward.Add("item_id", result.rewardList[i].item_id.ToString());
                reward.Add("item_type", result.rewardList[i].item_type.ToString());
                reward.Add("item_count", result.rewardList[i].item_count.ToString());

                Memory.Instance.DailyRewardResult.Add(i, reward);
            }
        }

        ShowDailyPanel();
    }

    /// <summary>
    /// Opens the reward window only when DRewardRecv is 0. It is the shared end point of the
    /// success and failure paths, so repeated calls create a new instance each time.
    /// </summary>
    void ShowDailyPanel()
    {
        if (Memory.Instance.DRewardRecv == 0)
        {
            // Tracked so Close_DailyReward can destroy it. CloseAllWin does not touch this field.
            _get_DailyRewardPanel = Instantiate(obj_DailyRewardPanel, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;

            _get_DailyRewardPanel.GetComponent<daily_reward_main>().StartWindow(Memory.Instance.DailyRewardResult);
        }
    }

    public void Close_DailyReward()
    {
        if (_get_DailyRewardPanel != null)
        {
            Destroy(_get_DailyRewardPanel);
        }
    }

    public void CheckGardenTamhum()
    {
        GameObject.Find("Garden_Tamhum_Time").GetComponent<main_tamhum_check>().ShowWindow();
    }

    /// <summary>
    /// For each of pots 1 to 4 this checks whether a cooltime record exists for
    /// Memory.Instance.pot_id[i], so pot_id needs at least five entries. With a record, the pot is
    /// shown and its "buy" placeholder is removed. Without one, the pot is shrunk to zero scale and
    /// the placeholder gets a text with the pot number.
    /// </summary>
    public void Show_PotInfo()
    {
        int flower_num = 0;

        for (int i = 1; i <= 4; i++)
        {
            // The trailing .gameObject throws if Pot{i} is missing from the scene, because
            // GameObject.Find returned null.
            GameObject get_pot = GameObject.Find(string.Format("Pot{0}", i)).gameObject;
            get_pot.GetComponent<Garden_Pot>().StartCheck();

            if (msystem.LoadCoolTime(Memory.Instance.pot_id[i]) != null)
            {
                get_pot.transform.localScale = new Vector3(1f, 1f, 1f);
                if (GameObject.Find(string.Format("Pot{0}_buy", i)) != null)
                {
                    Destroy(GameObject.Find(string.Format("Pot{0}_buy", i)).gameObject);
                }
            }
            else
            {
                GameObject get_pot_buy = GameObject.Find(string.Format("Pot{0}_buy", i)).gameObject;
                get_pot_buy.transform.FindChild("PotBuy_Text").GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(48), i);
                // A zero scale hides the pot while keeping it active, so GameObject.Find can still
                // locate it by name on later calls.
                get_pot.transform.localScale = new Vector3(0f, 0f, 0f);
            }

            // Flowers are collected from every pot, owned or not, so all 16 slots are filled.
            for (int j = 1; j <= 4; j++)
            {
                get_flower_obj[flower_num] = get_pot.transform.FindChild(string.Format("Flower{0}", j)).gameObject;
                flower_num++;
            }

        }

        GameObject.Find("Garden_Pot").gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

    }

    /// <summary>
    /// This and most Open_ methods below create the prefab at a fixed z depth, then call the
    /// window's own show method with the arguments passed through. This window is kept only in a
    /// local, so CloseAllWin does not destroy it.
    /// </summary>
    public void Open_Select_Pot(int seed_id, Garden_Select_Pot.MailInfo mail_info)
    {
        GameObject _get_mailSelectPot = Instantiate(obj_Garden_Select_Pot, new Vector3(0f, 0f, 10f), Quaternion.identity) as GameObject;
        _get_mailSelectPot.GetComponent<Garden_Select_Pot>().ShowWindow(seed_id, mail_info);
    }

    public void Open_ChangePass(string a_question)
    {
        GameObject a_changepass = Instantiate(obj_ChangePass_Panel, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        a_changepass.GetComponent<Menu_ChangePass>().ShowWindow(a_question);
    }

    public void Open_Combine_Main()
    {
        _get_Combine_Panel = Instantiate(obj_Combine_Panel, new Vector3(0f, 0f, 200f), Quaternion.identity) as GameObject;
        _get_Combine_Panel.GetComponent<combine_main>().ShowCombineMain();
    }

    /// <summary>
    /// Assigning a UI_Layer slot replaces the reference without destroying what it held. Only the
    /// latest window in each slot stays reachable from CloseAllWin.
    /// </summary>
    public void Open_Combine_Info(string item_id)
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_Combine_Info, new Vector3(0f, 0f, 150f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<combine_info>().ShowCombineInfo(item_id);
    }

    public void Open_Combine_Inven()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_Combine_Inven, new Vector3(0f, 0f, 150f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<combine_inven>().ShowMaterialInven();
    }

    public void Open_Material_Combine(string material_id)
    {
        Memory.Instance.UI_Layer_2 = Instantiate( obj_Meterial_Combine, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_2.GetComponent<combine_mate_combine>().ShowMaterialCombine(material_id);
    }

    public void Open_Material_Sell(string material_id)
    {
        Memory.Instance.UI_Layer_2 = Instantiate(obj_Meterial_Sell, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_2.GetComponent<combine_mate_sell>().ShowMaterialSell(material_id);
    }

    public void Open_Tamhum_Main()
    {
        _get_Tamhum_Main = Instantiate(obj_Tamhum_Main, new Vector3(0f, 0f, 200f), Quaternion.identity) as GameObject;
        _get_Tamhum_Main.GetComponent<Tamhum_Main>().ShowWindow();
    }

    public void Open_Tamhum_List(string area_id)
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_Tamhum_List, new Vector3(0f, 0f, 70f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Tamhum_List>().ShowWindow(area_id);
    }

    public void Open_Tamhum_Gogo(GetRunningExploreResult result)
    {
        _get_Tamhum_Gogo = Instantiate(obj_Tamhum_Gogo, new Vector3(0f, 0f, 150f), Quaternion.identity) as GameObject;
        _get_Tamhum_Gogo.GetComponent<Tamhum_Gogo>().ShowWindow(result);
    }

    public void Open_RegistAccount()
    {
        Memory.Instance.UI_Layer_2 = Instantiate(obj_RegistAccount, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_2.GetComponent<Account_Main>().ShowWindow("menu");
    }

    public void Open_CollectionBook_Mand (GameObject return_obj = null, string send_msg = null)
    {
        Memory.Instance.UI_Layer_2 = Instantiate(obj_CollectionBoolMand, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_2.GetComponent<CollectionBook_Mandrake>().ShowCollectionList_Mandrake(return_obj, send_msg);
    }

    public void Open_CollectionBook_Illust(GameObject return_obj = null, string send_msg = null)
    {
        Memory.Instance.UI_Layer_2 = Instantiate(obj_CollectionBoolIllust, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_2.GetComponent<CollectionBook_Illust>().ShowCollectionList_Illust(return_obj, send_msg);
    }

    public void Open_CollectionBook_Story(string a_cate)
    {
        Memory.Instance.UI_Layer_2 = Instantiate(obj_CollectionBoolStory, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_2.GetComponent<CollectionBook_Story>().ShowCollectionList_Story(a_cate);
    }

    /// <summary>
    /// A mandrake_type of 2 picks the mix prefab, and any other value picks the normal one. Both
    /// prefabs must carry mandrakeDetail, because the call after the branch expects it.
    /// </summary>
    public void Open_DetailMandrakePanel(int mandrake_type, int mandrake_id)
    {
        if (mandrake_type == 2)
        {
            Memory.Instance.UI_Layer_3 = Instantiate(obj_DetailMandrakeMixPanel, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        }
        else
        {
            Memory.Instance.UI_Layer_3 = Instantiate(obj_DetailMandrakePanel, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        }
        Memory.Instance.UI_Layer_3.GetComponent<mandrakeDetail>().ViewMandrakeStart(mandrake_type, mandrake_id);
    }

    public void Open_DetailIllustPanel(string item_id, bool illust_first = false)
    {
        Memory.Instance.UI_Layer_3 = Instantiate(obj_DetailIllustPanel, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_3.GetComponent<illustscene>().IllustViewStart(item_id, illust_first);
    }

    /// <summary>
    /// The story window sits at z -10, and CloseAllWin does not destroy _get_StoryPanel.
    /// </summary>
    public void Open_StoryPanel(int item_id, int after_illust_id = 0, bool illust_first = false )
    {
        _get_StoryPanel = Instantiate(obj_StoryPanel, new Vector3(0f, 0f, -10f), Quaternion.identity) as GameObject;
        _get_StoryPanel.GetComponent<Story_Panel>().ShowStory(item_id, after_illust_id, illust_first);
    }

    public void Open_FriendRequest_Panel()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_FriendRequestPanel, new Vector3(0f, 0f, 150f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Friend_Request>().ShowRequestFriend();
    }

    public void Open_FriendFind_Panel()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_FriendFindPanel, new Vector3(0f, 0f, 150f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Friend_Find>().ShowFindFriend();
    }

    public void Open_FriendEdit_Panel()
    {
        Memory.Instance.UI_Layer_1 = Instantiate ( obj_FriendEditPanel, new Vector3(0f, 0f, 150f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Friend_Edit>().ShowWindow();
    }

    public void Open_Friend_Invite_Panel()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_FriendInvitePanel, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Friend_Invite>().ShowWindow();
    }

    public void Open_Friend_Panel()
    {
        _get_FriendPanel = Instantiate(obj_FriendPanel, new Vector3(0f, 0f, 200f), Quaternion.identity) as GameObject;
        _get_FriendPanel.GetComponent<Friend_GetList>().ShowList();
    }

    public void Open_HouseInfo(GameObject a_toggle, string group_id)
    {
        // The info window is reused if it is already open. Both house info methods share this
        // field, so an open window of the other kind is replaced.
        if (_get_HouseInfo == null || _get_HouseInfo.GetComponent<House_Info>() == null)
        {
            if (_get_HouseInfo != null) Destroy(_get_HouseInfo);
            _get_HouseInfo = Instantiate(obj_HouseInfo, new Vector3(0f, 576f, 200f), Quaternion.identity) as GameObject;
        }
        _get_HouseInfo.GetComponent<House_Info>().ShowHouseInfo(a_toggle, group_id);
    }

    public void Open_HouseInfoMix(GameObject a_toggle, string mix_id)
    {
        if (_get_HouseInfo == null || _get_HouseInfo.GetComponent<House_Info_Mix>() == null)
        {
            // Destroy is deferred, so the old window and the new one both exist until the end of
            // this frame.
            if (_get_HouseInfo != null) Destroy(_get_HouseInfo);
            _get_HouseInfo = Instantiate(obj_HouseInfoMix, new Vector3(0f, 576f, 200f), Quaternion.identity) as GameObject;
        }
        _get_HouseInfo.GetComponent<House_Info_Mix>().ShowHouseInfoMix(a_toggle, mix_id);
    }

    /// <summary>
    /// No windows are closed before this panel opens, unlike Open_House_Mix.
    /// </summary>
    public void Open_House_Main()
    {
        _get_HouseMain = Instantiate(obj_HouseMain, new Vector3(0f, 0f, 300f), Quaternion.identity) as GameObject;
        _get_HouseMain.GetComponent<House_Panel>().ShowHouse();
    }

    public void Open_House_Mix()
    {
        // CloseAllWin runs before the new panel is assigned. Running it afterwards would destroy
        // the panel just created, because CloseAllWin checks _get_HousePanelMix.
        CloseAllWin();
        _get_HousePanelMix = Instantiate(obj_HousePanelMix, new Vector3(0f, 0f, 300f), Quaternion.identity) as GameObject;
        _get_HousePanelMix.GetComponent<House_Panel_Mix>().ShowHouse();
    }

    /// <summary>
    /// Unity names an instance after its prefab plus "(Clone)". An open store is found by that name
    /// and only switched to the new category. Otherwise a fresh store is made in layer slot 2.
    /// </summary>
    public void Open_Shop_Store(int categori = 0)
    {
        if (GameObject.Find("Shop_Store(Clone)"))
        {
            GameObject.Find("Shop_Store(Clone)").GetComponent<Shop_Store_Main>().ShowList(categori);
        }
        else
        {
            Memory.Instance.UI_Layer_2 = Instantiate(obj_Shop_Store, new Vector3(0f, 0f, 30f), Quaternion.identity) as GameObject;
            Memory.Instance.UI_Layer_2.GetComponent<Shop_Store_Main>().ShowList(categori);
        }
    }

    public void Open_Mail_List()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_MailPanel, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<mail_main>().ShowList();
    }

    /// <summary>
    /// The text item_type "mail_mandrake" selects the mail display, and every other value shows a
    /// plain item receipt. get_count is passed on as text and defaults to "1".
    /// </summary>
    public void Open_NewFindItem(string item_type, string item_id, string get_count = "1")
    {
        GameObject _get_NewFind = Instantiate(obj_NewFindMandPanel, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        if(item_type == "mail_mandrake")
        {
            _get_NewFind.GetComponent<NewFind_Mandrake>().ShowMandrakeMail(item_type, item_id, get_count);
        }
        else
        {
            _get_NewFind.GetComponent<NewFind_Mandrake>().ShowGetItem(item_type, item_id, get_count);
        }
        
    }

    /// <summary>
    /// An int item_type of 2 selects the mix display, and any other value the normal mandrake
    /// display.
    /// </summary>
    public void Open_NewFind(int item_type, int item_id, int type)
    {
        GameObject _get_NewFind = Instantiate(obj_NewFindMandPanel, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        if (item_type == 2)
        {
            _get_NewFind.GetComponent<NewFind_Mandrake>().ShowMandrakeMix(item_type, item_id, type);
        }
        else
        {
            _get_NewFind.GetComponent<NewFind_Mandrake>().ShowMandrake(item_type, item_id, type);
        }
    }

    public void Open_Shop_PotList(int pot_id)
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_Shop_PotList, new Vector3(0f, 0f, 150f), Quaternion.identity) as GameObject;
        // The pot list opens with "0" as its second argument.
        Memory.Instance.UI_Layer_1.GetComponent<Shop_PotList_Main>().ShowWindow(pot_id, "0");
    }

    /// <summary>
    /// Like the flower info window, this is placed at y 576, unlike the windows created at the
    /// origin.
    /// </summary>
    public void Open_Garden_PotInfo(GameObject get_obj, int pot_id)
    {
        _get_Garden_PotInfo = Instantiate(obj_Garden_PotInfo, new Vector3(0f, 576f, 200f), Quaternion.identity) as GameObject;
        _get_Garden_PotInfo.GetComponent<Garden_Pot_info>().ShowWindow(get_obj, pot_id);
    }


    public void Open_FlowerInfo(GameObject get_flower, int flower_id)
    {
        _get_FlowerInfo = Instantiate(obj_FlowerInfo, new Vector3(0f, 576f, 200f), Quaternion.identity) as GameObject;
        _get_FlowerInfo.GetComponent<Garden_Flower_info>().ShowFlowerInfo(get_flower, flower_id);
    }

    public void Open_Garden_ItemInfo(GameObject get_obj, int item_id)
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_Garden_ItemInfo, new Vector3(0f, 0f, 200f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Garden_item_info>().ShowWindow(get_obj, item_id);
    }

    public void Open_Menu_Panel()
    {
        _get_Menu_Panel = Instantiate(obj_Menu_Panel, new Vector3(0f, 0f, 200f), Quaternion.identity) as GameObject;
        _get_Menu_Panel.GetComponent<Menu_Panel>().ShowMenu();
    }

    /// <summary>
    /// Instantiates the notice window and starts it with a mode argument of 1. The instance is
    /// tracked in _get_InGameNotice, which CloseAllWin does not destroy.
    /// </summary>
    public void Open_InGameNotice()
    {
        _get_InGameNotice = Instantiate(obj_InGameNotice, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        _get_InGameNotice.GetComponent<title_notice>().ViewStart(1);
    }

    public void Open_GameOption()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_GameOption, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Menu_Config>().ShowConfig();
    }

    public void Open_GameHelp()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_GameHelp, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
        Memory.Instance.UI_Layer_1.GetComponent<Menu_Help>().ShowHelp();
    }

    /// <summary>
    /// Opens the device mail client with a mailto link. The address comes from settings, the
    /// subject is text entry 72, and the body is text entry 73 formatted with svkey as {0} and a
    /// CRLF line break as {1}. Subject and body are escaped separately, so the "?" and "&amp;"
    /// separators stay intact.
    /// </summary>
    public void Open_SendEmail()
    {
        string svkey = Memory.Instance.svkey;
        string send_email = msystem.SettingLoad("question_send_email");

        string subject = MyEscapeURL(OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_text", "text", "72"));
        string body = MyEscapeURL(string.Format(OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_text", "text", "73"), svkey, "\r\n"));

        Application.OpenURL("mailto:" + send_email + "?subject=" + subject + "&body=" + body);
    }

    private string MyEscapeURL(string text)
    {
        return WWW.EscapeURL(text).Replace("+", "%20");
    }

    /// <summary>
    /// Only instantiates the staff window into layer slot 1, and calls no show method on it.
    /// </summary>
    public void Open_WhoMakedGame()
    {
        Memory.Instance.UI_Layer_1 = Instantiate(obj_StaffInfo, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
    }


}
