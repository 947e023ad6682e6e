/*
 * Builds the friends window through a chain of server calls, each started by the previous reply.
 * User properties fill the player's own slot and update the profile in Memory. The friend list
 * fills the other slots, and the pending-request count sets the badge. If any friend carries an
 * explore help reward, a reward claim follows. The loading indicator from ShowList stays up
 * through the chain until its last step closes it and sends show_win. loadXmlData keeps the
 * friend-list reply, so toggling delete mode redraws the slots without fetching the list again.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;

using OwlCodeExtensions;

public class Friend_GetList : MonoBehaviour
{
	/// <summary>
	/// Collects uuids of friends whose is_explore_help_reward is "1". Only whether the list is
	/// empty is read: that decides whether GetRequestCount goes on to TamhumPresentGet. A
	/// successful claim clears it.
	/// </summary>
	private List<string> TamhumPresentUuids = new List<string>();
	
	// Sprites
	public GameObject Object_Friend_Grid;
	public GameObject Object_Request_Badge;
	public tk2dTextMesh Object_Request_Count;
	public SysFontText Object_Friend_Count;
	public SysFontText Object_Water_Count;
	public GameObject Object_FriendInviteButton;

	public tk2dBaseSprite Object_Btn_RemoveToggle;
	
	//Xml Data
	XmlDocument loadXmlData;
	/// <summary>
	/// When true, ListSlot hides the present buttons and shows each friend's delete button;
	/// Button_2 flips it and ShowFriendList sets it back to false.
	/// </summary>
	bool Mode_delete;
	
	/// <summary>
	/// Set by the latest GetRequestCount reply; Button_1 opens the request panel only when it is
	/// above zero.
	/// </summary>
	int requestCount;
	
	public void ShowList()
	{
		// A setting value of "0" hides the invite button; any other value leaves the button as it
		// is.
		if (msystem.SettingLoad("friend_invite_menu_view_android") == "0") {
			Object_FriendInviteButton.SetActive(false);
		}
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		SetUserState();
	}
	
	void CloseWin ()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	/// <summary>
	/// Dispatches on the pressed button's GameObject name; a name with no case only plays the
	/// sound.
	/// </summary>
	private void TouchMenuBtn (GameObject a_btn)
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		
		switch (a_btn.name) {
		case "Button_0":
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_FriendFind_Panel();
			break;
		case "Button_1":
			if (requestCount <= 0) {
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(133), msystem.TextLoad(3), 0);
			} else {
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_FriendRequest_Panel();
			}
			break;
		case "Button_2":
			tk2dBaseSprite delete_icon = a_btn.GetComponent<tk2dBaseSprite>();
			if (Mode_delete == false) {
				Mode_delete = true;
				delete_icon.SetSprite("UI_Btn_Menu_del_on");
				
			} else {
				Mode_delete = false;
				delete_icon.SetSprite("UI_Btn_Menu_del_off");
			}
			CreateFriendList();
			break;
		case "Button_3":
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Friend_Invite_Panel();
			break;
		
		
		case "Button_4":
			GetComponent<Friend_Present>().PresentSendAll();
			break;
		case "Button_5":
			// Water from friends may not go past the limit. With a limit of 10 and 8 pots held, 3
			// waiting presents sum to 11 and show the alert, while 2 presents sum to 10 and all
			// are taken. WaterGetCount is the count CreateFriendList made last.
			if (Memory.Instance.WaterGetCount + msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID) > msystem.SettingLoad("water_limit_from_friend").ToInt()) {
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(145), msystem.TextLoad(3), 0);
			} else {
				GetComponent<Friend_Present>().PresentTakeAll();
			}
			break;
		}
	}
	
	private void SetUserState ()
	{
		// The local counts are posted with the request; the own slot shows the cntmandrake and
		// cntillust from the reply.
		int stat_mandcount = msystem.GetAllMandrakeCount();
		int stat_illustcount = msystem.GetIllustHaveCount();
		
		string siteUrl = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("uuid", Memory.Instance.uuid);	
		www_dic.Add("user_key", Memory.Instance.userkey);
		www_dic.Add("cnt_Mandrake", stat_mandcount.ToString());
		www_dic.Add("cnt_Illust", stat_illustcount.ToString());
		// A failure asks whether to open the list again.
		GetComponent<HttpRequester>().Request_Form(siteUrl, www_dic, GetUserData, Fail_ShowRequestFriend);
	}
	
	private void GetUserData (XmlDocument xmlUserData) 
	{
		// The player's own slot is found by name, not by index.
		GameObject self_info = Object_Friend_Grid.transform.FindChild("0_user").gameObject;
		
		XmlNodeList node_list = xmlUserData.SelectNodes("//cntmandrake");
		string user_mandcount = node_list.Item(0).InnerText;

		node_list = xmlUserData.SelectNodes("//cntillust");
		string user_illustcount = node_list.Item(0).InnerText;
		
		node_list = xmlUserData.SelectNodes("//nickname");
		Memory.Instance.user_nick = node_list.Item(0).InnerText;
		
		node_list = xmlUserData.SelectNodes("//comment");
		Memory.Instance.user_comment = node_list.Item(0).InnerText;
		
		node_list = xmlUserData.SelectNodes("//avata");
		Memory.Instance.user_avataid = node_list.Item(0).InnerText;
		
		node_list = xmlUserData.SelectNodes("//avataillust");
		Memory.Instance.user_illustid = node_list.Item(0).InnerText;
		
		node_list = xmlUserData.SelectNodes("//badge_id");
		Memory.Instance.user_badge_id = node_list.Item(0).InnerText;

		// An avatar id of "0" is stored in Memory as "1", the same default ListSlot applies.
		if(Memory.Instance.user_avataid == "0")
			Memory.Instance.user_avataid = "1";		
		
		// Passing "null" for login time and both present flags makes ListSlot skip the last-login
		// text and all present and delete buttons for the player's own entry.
		ListSlot(self_info, Memory.Instance.user_nick, Memory.Instance.user_comment, Memory.Instance.user_avataid, user_mandcount, user_illustcount, Memory.Instance.user_illustid, "null", "null", "null", Memory.Instance.user_badge_id);
		
		ShowFriendList();
	}
	
	/********** Friend List **********/
	public void ShowFriendList()
	{
		// Each reload leaves delete mode and resets the toggle sprite to match.
		Mode_delete = false;
		Object_Btn_RemoveToggle.SetSprite("UI_Btn_Menu_del_off");
		
		string siteUrl = Memory.Instance.serverUrl + "/ajax_GetFriendList_v2.aspx";
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("uuid", Memory.Instance.uuid);	
		www_dic.Add("user_key", Memory.Instance.userkey);
		// A failure asks whether to open the list again.
		GetComponent<HttpRequester>().Request_Form(siteUrl, www_dic, GetFriendList, Fail_ShowRequestFriend);
	}

	private void GetFriendList(XmlDocument xmlFriendList) 
	{
		// Kept for CreateFriendList, which reads it again whenever delete mode is toggled.
		loadXmlData = xmlFriendList;

		Memory.Instance.friendcount = System.Convert.ToInt32(loadXmlData.SelectNodes("//friend_count").Item(0).InnerText);
		Memory.Instance.friendMax = System.Convert.ToInt32(xmlFriendList.SelectNodes("//maxfriend_count").Item(0).InnerText);
		Object_Friend_Count.Text = string.Format("{0} / {1}", Memory.Instance.friendcount, Memory.Instance.friendMax);
		// The water label compares held watering pots with the limit setting; it does not count
		// waiting presents.
		Object_Water_Count.Text = string.Format("{0} / {1}", msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID), msystem.SettingLoad("water_limit_from_friend"));

		CreateFriendList();
	}

	private void CreateFriendList()
	{
		// WaterGetCount is rebuilt from zero here, because ListSlot adds one for each friend with
		// a present to take.
		XmlNodeList f_list = loadXmlData.SelectNodes("//friend");
		Memory.Instance.WaterGetCount = 0;
	
		// Child 0 is skipped and child n shows friend n - 1. With 3 friends, children 1 to 3 are
		// shown and the rest hidden; friends past the last child get no slot.
		for(int _index = 1; _index < Object_Friend_Grid.transform.childCount ; _index ++)
		{
			GameObject _slot = Object_Friend_Grid.transform.GetChild(_index).gameObject;
			if(_index <= f_list.Count)
			{
				_slot.SetActive(true);
				
				// Every friend's data is read from attributes of its friend element, all as
				// strings.
				string f_uuid = f_list.Item(_index - 1).Attributes.GetNamedItem("fuuid").Value;
				string f_name = f_list.Item(_index - 1).Attributes.GetNamedItem("friendname").Value;
				string f_comment = f_list.Item(_index - 1).Attributes.GetNamedItem("comment").Value;
				string f_avata_id = f_list.Item(_index - 1).Attributes.GetNamedItem("friendavata").Value;
				string f_illust_id = f_list.Item(_index - 1).Attributes.GetNamedItem("avataillust").Value;
				string f_cntmandrake = f_list.Item(_index - 1).Attributes.GetNamedItem("cntmandrake").Value;
				string f_cntillust = f_list.Item(_index - 1).Attributes.GetNamedItem("cntillust").Value;
				string f_send_present = f_list.Item(_index - 1).Attributes.GetNamedItem("didisendapresent").Value;
				string f_take_present = f_list.Item(_index - 1).Attributes.GetNamedItem("istheremypresent").Value;
				string LastLogin = f_list.Item(_index - 1).Attributes.GetNamedItem("logintime").Value;
				string f_badge_id = f_list.Item(_index - 1).Attributes.GetNamedItem("badge_id").Value;
				string f_tam_present = f_list.Item(_index - 1).Attributes.GetNamedItem("is_explore_help_reward").Value;
				
				// The kept document is marked, so the rebuild from the delete toggle does not add
				// the same uuid again.
				if(f_tam_present == "1") {
					TamhumPresentUuids.Add(f_uuid);
					f_list.Item(_index - 1).Attributes.GetNamedItem("is_explore_help_reward").Value = "0";
				}
				
				ListSlot(_slot, f_name, f_comment, f_avata_id, f_cntmandrake, f_cntillust, f_illust_id, LastLogin, f_send_present, f_take_present, f_badge_id);
				// The friend uuid is stored on the slot's Friend_Slot after ListSlot has filled
				// it.
				_slot.GetComponent<Friend_Slot>().friend_key = f_uuid;
			} else {
				_slot.SetActive(false);
			}
		}
		Object_Friend_Grid.GetComponent<UIGrid>().repositionNow = true;
		// Continues the chain with the request count, also after a delete-mode toggle.
		ShowRequestFriendCount();
	}
	
	/// <summary>
	/// Shared by the own slot and the friend slots; a badge id of "0", also the default, hides the
	/// badge.
	/// </summary>
	private void ListSlot(GameObject Slot, string nickname, string comment, string avata_id, string cntmandrake, string cntillust, string illust_id, string lastLogin, string present_send, string present_take, string badge_id = "0")
	{
		tk2dBaseSprite user_avata = Slot.transform.FindChild("user_avata").GetComponent<tk2dBaseSprite>();
		Slot.transform.FindChild("user_name").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(nickname);
		Slot.transform.FindChild("user_comment").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(comment);
		Slot.transform.FindChild("user_mand_count").GetComponent<tk2dTextMesh>().text = cntmandrake;
		Slot.transform.FindChild("user_illust_count").GetComponent<tk2dTextMesh>().text = cntillust;

		if (badge_id == "0") {
			Slot.transform.FindChild("user_badge").gameObject.SetActive(false);
		} else {
			Slot.transform.FindChild("user_badge").gameObject.SetActive(true);
		}

		//user avata
		if(avata_id == "0")
			avata_id = "1";		
		// The first matching db_avata_icon_list row picks the mand or mix sprite collection; any
		// other type leaves the previous sprite.
		Dictionary<string, string> a_avata = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list","id", avata_id)[0];
		if (a_avata["type"] == "mand") {					
			user_avata.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, a_avata["icon"]);
		} else if (a_avata["type"] == "mix") {
			user_avata.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, a_avata["icon"]);
		}
		
		//user illust
		Slot.transform.FindChild("user_illust").GetComponent<Friend_Illust>().LoadTextureIllustFriend(illust_id);
		
		if(lastLogin != "null")
		{
			int lastDay = 0;
			// lastLogin is read as minutes since the last login. For example, 3000 minutes is 2.08
			// days, floored to 2 and formatted into text 117. Under 1440 minutes uses text 116,
			// and 8 days or more is shown as 7.
			float MinuteDiff = System.Convert.ToSingle(lastLogin);
			string DayText = string.Empty; 
			lastDay = Mathf.FloorToInt((MinuteDiff / 60 / 24));
		
			if(lastDay < 1) {
				DayText = msystem.TextLoad(116);
			} else if(lastDay >= 1 && lastDay < 8){
				DayText = string.Format(msystem.TextLoad(117), lastDay);
			} else {
				DayText = string.Format(msystem.TextLoad(117), "7");
			}
		
			Slot.transform.FindChild("user_time").GetComponent<SysFontText>().Text = DayText;
		}
		
		if(present_send != "null")
		{
			GameObject present_button = Slot.transform.FindChild("present_send").gameObject;
			tk2dBaseSprite present_sprite = present_button.GetComponent<tk2dBaseSprite>();
			// A present not yet sent keeps a 70 by 70 collider; once sent, the collider shrinks to
			// zero size so the button has no area to touch.
			if(present_send == "0")
			{
				present_sprite.SetSprite("UI_Btn_present_send");
				present_sprite.GetComponent<BoxCollider>().size = new Vector3(70.0f, 70.0f, 1.0f);
			} else {
				present_sprite.SetSprite("UI_Btn_present_sended");
				present_sprite.GetComponent<BoxCollider>().size = new Vector3(0.0f, 0.0f, 0.0f);
			}
			present_button.SetActive(!Mode_delete);
			
			GameObject present_take_button = Slot.transform.FindChild("present_take").gameObject;
			if (present_take == "0") {
				present_take_button.SetActive(false);
			} else {
				// Counted here, so WaterGetCount includes only friends drawn into a slot.
				Memory.Instance.WaterGetCount ++;
				present_take_button.SetActive(true);
				present_take_button.SetActive(!Mode_delete);
			}
			
			// Shown only in delete mode and only for friend slots, since the own slot passes
			// "null" and skips this block.
			Slot.transform.FindChild("user_del").gameObject.SetActive(Mode_delete);
		}
	}
	
	// Friend Request Count
	public void ShowRequestFriendCount ()
	{
		string siteUrl = Memory.Instance.serverUrl + "/ajax_GetRequestedFriendList.aspx";
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("uuid", Memory.Instance.uuid);	
		www_dic.Add("user_key", Memory.Instance.userkey);	
		// Only page 1 is asked for; GetRequestCount uses just the total from the reply.
		www_dic.Add("CurrentPage", "1");
		GetComponent<HttpRequester>().Request_Form(siteUrl, www_dic, GetRequestCount, Fail_ShowRequestFriend);
	}
	
	/// <summary>
	/// Shared by the user-property, friend-list and request-count calls, so retrying any of them
	/// restarts from the first call.
	/// </summary>
	private void Fail_ShowRequestFriend ()
	{
		// Fail -> the player may retry, or the list closes
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(278), msystem.TextLoad(279), this.gameObject, "ShowList", "CloseWin");
	}
	
	private void GetRequestCount (XmlDocument xmlData)
	{
		// The count is read by position: the second child of the document's second child node.
		XmlNode FriendList = xmlData.ChildNodes[1];
		requestCount = System.Convert.ToInt32(FriendList.ChildNodes[1].InnerText);
		
		if(requestCount > 0) {
			Object_Request_Badge.SetActive(true);
			Object_Request_Count.text = requestCount.ToString();
		} else {
			Object_Request_Badge.SetActive(false);
		}
		
		// With a pending explore reward, loading stays up and show_win waits for
		// TamhumPresentGetComplete; otherwise the window is shown now.
		if(TamhumPresentUuids.Count > 0)
			TamhumPresentGet();
		else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		}
	}
	
	/*********** Tamag-hum in present ***********/
	private void TamhumPresentGet ()
	{
		string siteUrl = Memory.Instance.serverUrl + "/ajax_RecvHelpExploreReward.aspx";
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("uuid", Memory.Instance.uuid);	
		www_dic.Add("user_key", Memory.Instance.userkey);		
		// Goes through the shared requester from UnDisposableObjectsManager with a typed reply
		// rather than this object's HttpRequester; only uuid and key are posted, not the collected
		// uuids.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RecvHelpExploreRewardResult>(siteUrl, www_dic, TamhumPresentGetComplete, Fail_Connect);
	}
	
	/// <summary>
	/// The retry confirm calls TamhumPresentGet again or ConfirmCancel; TamhumPresentUuids keeps
	/// its entries either way.
	/// </summary>
	private void Fail_Connect(int result, string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(278), msystem.TextLoad(279), this.gameObject, "TamhumPresentGet", "ConfirmCancel");	
	}	
	
	private void ConfirmCancel ()
	{
		
	}
	
	/// <summary>
	/// The list is cleared and the window shown whatever the result; money is added and a message
	/// shown only when result is 0.
	/// </summary>
	private void TamhumPresentGetComplete (RecvHelpExploreRewardResult result)
	{
		TamhumPresentUuids.Clear();
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		
		if (result.result == 0) {
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.reward_money, true);
			// The top bar is redrawn so the added money shows right away.
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			
			string Msgbody = string.Format(msystem.TextLoad(238), result.recv_reward_count, result.reward_money);
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(Msgbody, msystem.TextLoad (3), 0);
		} 
	}
}
