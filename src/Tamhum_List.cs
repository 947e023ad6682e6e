/*
 * Builds and drives the list of trips for one map area, then starts the chosen trip on the server.
 * ShowWindow must store the area id before the dynamic list raises its initialised event.
 * MyListInitialisedHandler then filters the area's rows, tags each row with "JoGun", and orders
 * the rows into sort_DB. SlotUpdateHandler draws any slot from sort_DB by its index. When a slot's
 * start button is pressed, Tamhum_Slot calls StartTamhum, which checks the price and the friend
 * count and may round-trip through friend selection. Either path ends in one StartExplore request,
 * whose reply TamhumStartResult applies.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.OwlNGUIExtensions;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class Tamhum_List : MonoBehaviour {

    /// <summary>
    /// Rows that pass msystem.CheckJoGun. They are always placed ahead of set_falseDB in sort_DB.
    /// </summary>
    private List<Dictionary<string,string>> set_trueDB ;
    private List<Dictionary<string,string>> set_falseDB ; 
    /// <summary>
    /// Rows of the current area, keyed by int. Entries are removed by key, so the keys that remain
    /// can have gaps after filtering.
    /// </summary>
    private Dictionary<int, Dictionary<string,string>> get_list ;
    /// <summary>
    /// Display order for the list: set_trueDB rows followed by set_falseDB rows. SlotUpdateHandler
    /// uses a slot index as a position in this list.
    /// </summary>
    private List<Dictionary<string,string>> sort_DB ;
    public OwlNGUIDynamicList ListController;
	public GameObject List_Grid;
	public SysFontText Label_AreaTitle;
	public SysFontText Label_AreaCount;
	public string select_tamhum_id;

    /// <summary>
    /// Row of the slot picked in StartTamhum. GetGroupID, HaveIProperCondition,
    /// CanIExploreWithMyFriends, SelectFriendToTripTogether and GoToShopFirst all read it, so it
    /// must be set first.
    /// </summary>
    private Dictionary<string, string> m_db_SelectedExploringSlot;
    /// <summary>
    /// Trip length in seconds, written by StartExplore or StartExploreNoneFriend before the request
    /// is sent. TamhumStartResult reads it later to schedule the notification.
    /// </summary>
    private int push_time = 0;

	public void CloseWin (){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	public void ResetBackbutton (){
		Memory.Instance.BackButton = false;
	}
	// Use this for initialization
	void Start () {
        // Handlers are attached in Start and detached in OnDestroy so the list controller does not
        // keep calling into a destroyed window.
        ListController.OnListItemUpdated += SlotUpdateHandler;
        ListController.OnListInitialised += MyListInitialisedHandler;
        
    }

    void OnDestroy()
    {
        ListController.OnListItemUpdated -= SlotUpdateHandler;
        ListController.OnListInitialised -= MyListInitialisedHandler;
    }

    /// <summary>
    /// Runs when the dynamic list is ready. The three row lists are rebuilt from scratch on every
    /// call, so opening the window again never adds duplicate rows.
    /// </summary>
    void MyListInitialisedHandler()
    {
        sort_DB = new List<Dictionary<string, string>>();
        set_trueDB = new List<Dictionary<string, string>>();
        set_falseDB = new List<Dictionary<string, string>>();
        // area_id must already be set by ShowWindow, because both lookups are filtered by it.
        get_list = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "area_id", area_id);
        Label_AreaTitle.Text = OwlDataAssetManager.Instance.GetDataById("db_tamhum_map", "area_name", area_id);
        List<int> remove_indexes = new List<int>();

        // The loop reads keys 0 to Count-1. Matching keys are only collected here, because
        // removing them inside the loop would shrink Count and skip the last keys.
        for (var i = 0; i < get_list.Count; i++)
        {
            var tam_id = get_list[i]["id"].ToInt();
            // In the exploration area a row is kept only when its event is enabled. The limit
            // check below is skipped for these rows.
            if (area_id.ToInt() == msystem.AREA_ID_EXPLORATION)
            {
                if (UnDisposableObjectsManager.m_EventManager.IsItEnabledExploration(tam_id))
                {
                    continue;
                }
                else
                {
                    remove_indexes.Add(i);
                    continue;
                }
            }
            //누구나 여행온천은 1회만 출력한다
            //이미 여행온천을 가지고 있는 tam_id 는 그냥 생략한다
            if(get_list[i]["limit"] == "0" && msystem.LoadTamhumData(tam_id)>0)
                remove_indexes.Add(i);
        }

        foreach (var index in remove_indexes)
        {
            get_list.Remove(index);
        }

        // Rows that fail the condition are dropped entirely in the exploration area. In every
        // other area they are kept, tagged "false", and listed after the rows that pass.
        foreach (var val in get_list)
        {
            if (msystem.CheckJoGun(val.Value))
            {
                // Set rather than added, since a row from the data manager may already be tagged
                // by an earlier open of the window.
                val.Value["JoGun"] = "true";
                set_trueDB.Add(val.Value);
            }
            else
			{
				if (area_id.ToInt() == msystem.AREA_ID_EXPLORATION)
					continue;
				
                val.Value["JoGun"] = "false";
                set_falseDB.Add(val.Value);
            }

        }
        for (int i = 0; i < set_trueDB.Count; i++)
        {
            sort_DB.Add(set_trueDB[i]);
        }
        for (int i = 0; i < set_falseDB.Count; i++)
        {
            sort_DB.Add(set_falseDB[i]);
        }

        // Shows how many rows meet their condition against the total listed. For example, 3 met
        // out of 5 rows passes 3 and 5 to format text 221.
        Label_AreaCount.Text = string.Format(msystem.TextLoad(221), set_trueDB.Count, sort_DB.Count);
        // ListController 용
		if (area_id.ToInt() == msystem.AREA_ID_EXPLORATION)
			ListController.Capacity = set_trueDB.Count;
		else
			ListController.Capacity = get_list.Count;

        ListController.RefreshListItems();
        // Slots already visible are filled here straight from the new sort_DB. Slots that scroll
        // into view later arrive through OnListItemUpdated.
        for (int i = 0; i < ListController.Capacity; i++)
        {
            if (ListController.IsListItemVisible(i))
            {
                SlotUpdateHandler(ListController.GetListItemAt(i), i);
            }
        }

		// The window is shown only after every visible slot has been filled.
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	

    /// <summary>
    /// Fills one list slot from sort_DB[i]. It also hands the row's id and its "true"/"false" tag
    /// to Tamhum_Slot, which reads both when the slot's start button is pressed.
    /// </summary>
    void SlotUpdateHandler(GameObject obj_list, int i)
    {

        // list_check receives the literal string "true" or "false". Tamhum_Slot compares against
        // "false".
        obj_list.GetComponent<Tamhum_Slot>().list_check = sort_DB[i]["JoGun"];
        obj_list.GetComponent<Tamhum_Slot>().list_id = sort_DB[i]["id"];
        obj_list.transform.FindChild("Label_title").GetComponent<SysFontText>().Text = sort_DB[i]["name"];
        // reward_text stores line breaks as the two characters "/n", which are turned into real
        // newlines here.
        obj_list.transform.FindChild("Label_reward").GetComponent<SysFontText>().Text = (sort_DB[i]["reward_text"].Replace("/n", System.Environment.NewLine));
        // 표시될 캐릭터종류에 비례해서 글자가 달라져야 한다

        if (sort_DB[i]["go_mand_id"] == "avata")
        {
            obj_list.transform.FindChild("Label_text").GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(267), WWW.UnEscapeURL(Memory.Instance.user_nick));
        }
        else
        {
            var _data = msystem.GetMandrakeData("0", sort_DB[i]["go_mand_id"]);
            var full_name = string.Format("{0} {1}", _data["character_title"], _data["character_name"]);
            obj_list.transform.FindChild("Label_text").GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(267), full_name);
        }

        // 조건에 따른 아이콘이 표시되어야 한다
        tk2dBaseSprite mand_image = obj_list.transform.FindChild("Sprite_Mandrake").GetComponent<tk2dBaseSprite>();
        GameObject start_button = obj_list.transform.FindChild("Button_Start").gameObject;
        // Rows that meet their condition show the character icon, the start text, and pink frame
        // and background colours. All other rows show the "mandrake_lock" icon, a different text,
        // and grey colours.
        if (sort_DB[i]["JoGun"] == "true")
        {
            
            if (sort_DB[i]["go_mand_id"] == "avata")
            {
                Dictionary<string, string> avata_db = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid)[0];
                // An avatar whose m_type is "2" takes its icon from the mix icon collection. Every
                // other avatar type uses the mandrake icon collection.
                if (avata_db["m_type"] == "2")
                {
                    mand_image.SetSprite((Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData), msystem.LoadMandrakeSpriteName(avata_db["m_type"].ToInt(), avata_db["m_id"].ToInt()));

                }
                else
                {
                    mand_image.SetSprite((Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData), msystem.LoadMandrakeSpriteName(avata_db["m_type"].ToInt(), avata_db["m_id"].ToInt()));
                }
            }
                
            else
                mand_image.SetSprite((Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData), msystem.LoadMandrakeSpriteName(0, sort_DB[i]["go_mand_id"].ToInt()));

            start_button.transform.FindChild("Label").GetComponent<SysFontText>().Text = msystem.TextLoad(219);
            obj_list.transform.FindChild("Condition_Frame").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(231, 144, 156);
            obj_list.transform.FindChild("Sprite_BG").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(255, 214, 221);
        }
        else
        {
            mand_image.SetSprite((Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData), "mandrake_lock");
            start_button.transform.FindChild("Label").GetComponent<SysFontText>().Text = (msystem.TextLoad(220));
            obj_list.transform.FindChild("Condition_Frame").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(144, 144, 144);
            obj_list.transform.FindChild("Sprite_BG").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(201, 201, 201);
        }

        GameObject condition_frame = obj_list.transform.FindChild("Condition_Frame").gameObject;
        tk2dBaseSprite icon_price = condition_frame.transform.FindChild("Icon_price").GetComponent<tk2dBaseSprite>();
        icon_price.SetSprite(msystem.GetIconFromPriceType(sort_DB[i]["start_price_type"]));
        condition_frame.transform.FindChild("Label_price").GetComponent<tk2dTextMesh>().text = sort_DB[i]["start_price"];
        condition_frame.transform.FindChild("Label_friend").GetComponent<tk2dTextMesh>().text = sort_DB[i]["friend"];
        tk2dBaseSprite icon_time = condition_frame.transform.FindChild("Icon_time").GetComponent<tk2dBaseSprite>();

        var tamhum_time = sort_DB[i]["time"].ToInt(); //분으로 표기된 여행온천시간

        // Times over 60 minutes are shown in whole hours, rounded up. For example, 90 becomes 1.5,
        // which rounds up to 2 with the hour icon. Exactly 60 stays "60" with the minute icon.
        if (tamhum_time > 60)
        {
            var ceiled_value = Mathf.CeilToInt(tamhum_time / 60f);
            condition_frame.transform.FindChild("Label_time").GetComponent<tk2dTextMesh>().text = ceiled_value.ToString();
            icon_time.SetSprite("UI_time_h");
        }
        else
        {
            condition_frame.transform.FindChild("Label_time").GetComponent<tk2dTextMesh>().text = sort_DB[i]["time"];
            icon_time.SetSprite("UI_time_m");
        }
    }
	
    /// <summary>
    /// Failure callback for the start request. It hides the loading overlay and shows error text
    /// 38.
    /// </summary>
    void Fail_Connect(int result, string message)
    {
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
    }

    /// <summary>
    /// Called by name ("SetFriendList") once friend selection finishes. An empty selection is sent
    /// without any companions.
    /// </summary>
    void SetFriendList(List<Dictionary<string, string>> GetList)
    {
        if (GetList.Count == 0)
            StartExploreNoneFriend();
        else
            StartExplore(GetList);
    }

    /// <summary>
    /// result 0 means the trip started. Any other value is handled like a connection failure.
    /// </summary>
    void TamhumStartResult(RequestStartExploreResult result)
    {
        if (result.result == 0)
        {
            // A local notification is scheduled only when push is enabled and the trip lasts
            // longer than zero seconds. push_time was set just before the request.
            if (Load.LoadBool("SET_PUSH"))
            {
                if (push_time > 0)
                {
                    Memory.Instance.Push_ID = EtceteraAndroid.scheduleNotification(push_time, msystem.TextLoad(294), msystem.TextLoad(295), msystem.TextLoad(294), "tamhum_time");
					Storage.Save ("PUSHID", Memory.Instance.Push_ID);
                }
            }

            // The event used for this trip is removed from the local event manager.
            UnDisposableObjectsManager.m_EventManager.RemoveEvent(EventManager.TYPE.Explore, result.event_key);

            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
            // Local money and star totals are updated with the amounts the server reports as used,
            // and then the top bar is redrawn.
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.use_money, false);
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.use_star, false);

            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();

            GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(235), msystem.TextLoad(3), 0, string.Empty);
            // Asks the area map window to reload. Its server query should now find this trip
            // running.
            GameObject.Find("Tamhum_Main(Clone)").GetComponent<Tamhum_Main>().ShowWindow();
            CloseWin();
        }
        else
            Fail_Connect(0, "error");
    }

    /// <summary>
    /// Entry point from a slot's start button. It picks one of three paths: not enough currency
    /// goes to the shop, a row with friend slots goes to friend selection, and anything else starts
    /// the trip at once.
    /// </summary>
    public void StartTamhum(Dictionary<string, string> getDB)
    {
        // Must be stored before the helper checks below, because each of them reads this row.
        m_db_SelectedExploringSlot = getDB;
        select_tamhum_id = getDB["id"];
        string get_group_id = GetGroupID();

        if (HaveIProperCondition())
        {
            if (CanIExploreWithMyFriends())
            {
                SelectFriendToTripTogether(get_group_id);
            }
            else
            {
                StartExploreNoneFriend();
            }
        }
        else
        {
            GoToShopFirst();
        }
    }

    private string area_id ;

    /// <summary>
    /// Only records the area. The list itself is built later, in MyListInitialisedHandler.
    /// </summary>
    public void ShowWindow(string a_area_id)
    {
        area_id = a_area_id;
    }

    /// <summary>
    /// Sends the start request with every companion field set to "0". The trip row is looked up
    /// again by select_tamhum_id.
    /// </summary>
    void StartExploreNoneFriend()
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        var select_tam_data = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", select_tamhum_id);
        string s_url = Memory.Instance.serverUrl + "/ajax_StartExplore.aspx";

        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("user_key", Memory.Instance.userkey);
        _data.Add("uuid", Memory.Instance.uuid);
        _data.Add("explore_id", select_tam_data[0]["id"]);
        // Price type "1" is paid in money. Any other type is paid in stars.
        if (select_tam_data[0]["start_price_type"] == "1")
        {
            _data.Add("use_money", select_tam_data[0]["start_price"]);
            _data.Add("use_star", "0");
        }
        else
        {
            _data.Add("use_money", "0");
            _data.Add("use_star", select_tam_data[0]["start_price"]);
        }
        
        Veltalor.DebuggingUtility.Log(select_tam_data[0]["limit"]);
        _data.Add("is_unlimited_type", select_tam_data[0]["limit"]);
        // 아이탬 보상 정보
        if (select_tam_data[0]["reward_type"] == "-")
        {
            _data.Add("reward_item_type", "0");
            _data.Add("reward_item_id", "0");
            _data.Add("reward_item_count", "0");
        }
        else
        {
            _data.Add("reward_item_type", select_tam_data[0]["reward_type"]);
            _data.Add("reward_item_id", select_tam_data[0]["reward_id"]);
            _data.Add("reward_item_count", select_tam_data[0]["reward_count"]);
        }
        // 시간적용
        int tamhum_time = select_tam_data[0]["time"].ToInt() - msystem.GetMyAvataTime();
        if (tamhum_time < 0)
            tamhum_time = 0;
        push_time = tamhum_time * 60;
		_data.Add("explore_deltatime_second", (tamhum_time * 60).ToString());
        // 동행 캐릭터
        _data.Add("user_key_friend_1", "0");
        _data.Add("user_avata_friend_1", "0");
        _data.Add("user_key_friend_2", "0");
        _data.Add("user_avata_friend_2", "0");
        _data.Add("user_key_friend_3", "0");
        _data.Add("user_avata_friend_3", "0");
        _data.Add("user_key_friend_4", "0");
        _data.Add("user_avata_friend_4", "0");
        _data.Add("user_key_none_friend", "0");
        _data.Add("user_avata_none_friend", "0");
        //이벤트적용

        Veltalor.DebuggingUtility.Log(select_tamhum_id.ToString()); 
        // The event key is sent only when the event manager has an enabled event for this trip.
        // Otherwise "0" is sent.
        if (UnDisposableObjectsManager.m_EventManager.IsItEnabledExploration(select_tamhum_id.ToInt()))
            _data.Add("event_key", UnDisposableObjectsManager.m_EventManager.GetEventKey_Explore(select_tamhum_id.ToInt()).ToString());
        else
            _data.Add("event_key", "0");

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestStartExploreResult>(s_url, _data, this.TamhumStartResult, this.Fail_Connect);
    }
    /// <summary>
    /// Sends the start request with up to four chosen friends. Entries in GetList beyond the fourth
    /// are ignored.
    /// </summary>
    void StartExplore(List<Dictionary<string, string>> GetList)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
       // 보내는 문서 만들기
        var select_tam_data = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", select_tamhum_id);

        // user_key, uuid, explore_id, use_money, use_star, is_unlimited_type 
        string s_url = Memory.Instance.serverUrl + "/ajax_StartExplore.aspx";
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("user_key", Memory.Instance.userkey);
        _data.Add("uuid", Memory.Instance.uuid);
        _data.Add("explore_id", select_tam_data[0]["id"]);
        if (select_tam_data[0]["start_price_type"] == "1")
        {
            _data.Add("use_money", select_tam_data[0]["start_price"]);
            _data.Add("use_star", "0");
        }
        else
        {
            _data.Add("use_money", "0");
            _data.Add("use_star", select_tam_data[0]["start_price"]);
        }

        
        _data.Add("is_unlimited_type", select_tam_data[0]["limit"]);

        // explore_deltatime_second 계산하기
        List<Dictionary<string, string>> SetGetList = new List<Dictionary<string, string>>();
        string none_friend_key = "0";
        string none_avata_key = "0";
        // tamhum_time first collects the total reduction in minutes, starting from the avatar's
        // own reduction.
        int tamhum_time = msystem.GetMyAvataTime();
        for (int i = 0; i < 4; i++)
        {
            Dictionary<string, string> DB = new Dictionary<string, string>();
            DB.Add("friend_key", "0");
            DB.Add("avata_id", "0");
            DB.Add("reduce_time", "0");
            DB.Add("choochun", "0");
            // A row whose "choochun" is "1" fills the none_friend fields, and its friend slot
            // becomes a blank row. Its reduce_time is counted here, and the blank row's 0 keeps it
            // from being counted twice in the next loop. If several such rows exist, the last one
            // sets the key, but every one of them adds its reduction.
            if (i < GetList.Count)
            {
                if (GetList[i]["choochun"] == "1")
                {
                    none_friend_key = GetList[i]["friend_key"];
                    none_avata_key = GetList[i]["avata_id"];
                    tamhum_time += GetList[i]["reduce_time"].ToInt();
                    SetGetList.Add(DB);
                }
                else
                {
                    SetGetList.Add(GetList[i]);
                }
            }
            else
                SetGetList.Add(DB);
        }

        // 동행 캐릭터
        _data.Add("user_key_none_friend", none_friend_key);
        _data.Add("user_avata_none_friend", none_avata_key);

        // Always adds exactly four friend pairs, numbered 1 to 4, with "0" for empty slots.
        for (int i = 0; i < SetGetList.Count; i++)
        {
            tamhum_time += SetGetList[i]["reduce_time"].ToInt();
            _data.Add("user_key_friend_" + (i + 1).ToString(), SetGetList[i]["friend_key"]);
            _data.Add("user_avata_friend_" + (i + 1).ToString(), SetGetList[i]["avata_id"]);
        }

        // 시간적용
        tamhum_time = select_tam_data[0]["time"].ToInt() - tamhum_time;
        if (tamhum_time < 0)
            tamhum_time = 0;

        push_time = tamhum_time * 60;
		_data.Add("explore_deltatime_second", (tamhum_time * 60).ToString());
        // 아이탬 보상 정보
        if (select_tam_data[0]["reward_type"] == "-")
        {
            _data.Add("reward_item_type", "0");
            _data.Add("reward_item_id", "0");
            _data.Add("reward_item_count", "0");
        }
        else
        {
            _data.Add("reward_item_type", select_tam_data[0]["reward_type"]);
            _data.Add("reward_item_id", select_tam_data[0]["reward_id"]);
            _data.Add("reward_item_count", select_tam_data[0]["reward_count"]);
        }

        //이벤트적용
        Veltalor.DebuggingUtility.Log(select_tamhum_id.ToString()); 
        if (UnDisposableObjectsManager.m_EventManager.IsItEnabledExploration(select_tamhum_id.ToInt()))
            _data.Add("event_key", UnDisposableObjectsManager.m_EventManager.GetEventKey_Explore(select_tamhum_id.ToInt()).ToString());
        else
            _data.Add("event_key", "0");

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestStartExploreResult>(s_url, _data, this.TamhumStartResult, this.Fail_Connect);
    }
    
    
    /// <summary>
    /// A "go_mand_id" of "avata" maps to group "0". Any other character returns the "group" field
    /// of its mandrake data.
    /// </summary>
    string GetGroupID()
    {
        if (m_db_SelectedExploringSlot["go_mand_id"] == "avata")
            return "0";
        return msystem.GetMandrakeData("0", m_db_SelectedExploringSlot["go_mand_id"])["group"];
    }
    /// <summary>
    /// Indexes the user's currency array by start_price_type. For example, type 1 compares element
    /// 1 against start_price, and equal amounts are enough.
    /// </summary>
    bool HaveIProperCondition()
    {
        int[] Money_and_Star = msystem.LoadUserData();
        if (Money_and_Star[m_db_SelectedExploringSlot["start_price_type"].ToInt()] >= m_db_SelectedExploringSlot["start_price"].ToInt())
            return true;
        return false;
    }
    /// <summary>
    /// A "friend" value of "-" or "0" means the trip has no friend slots.
    /// </summary>
    bool CanIExploreWithMyFriends()
    {
        if (m_db_SelectedExploringSlot["friend"] == "-" ||
                m_db_SelectedExploringSlot["friend"] == "0")
            return false;
        return true;

    }
    void SelectFriendToTripTogether(string get_group_id)
    {
        // Passes this object together with the method name "SetFriendList", which is how the
        // chosen friends come back. The row's friend count limits how many can be picked.
        GameObject.Find("mainControl").GetComponent<Main_Control>().SelectFriend(get_group_id, m_db_SelectedExploringSlot["id"], m_db_SelectedExploringSlot["time"], this.gameObject, m_db_SelectedExploringSlot["friend"].ToInt(), 1, "SetFriendList");
    }
    void GoToShopFirst()
    {
        // The shop prompt text is 30 plus the price type. For example, type 1 uses text 31.
        GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(m_db_SelectedExploringSlot["start_price_type"].ToInt() + 30), msystem.TextLoad(3), m_db_SelectedExploringSlot["start_price_type"].ToInt());
    }

}
