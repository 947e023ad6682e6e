/*
 * Lets the player look up other players and send them friend requests. Opening the window asks the
 * server for recommended users and fills the grid slots from the XML reply. A nickname search
 * replaces that list with paged results from a second endpoint. currentpage is the page being
 * asked for and shownpage the page last drawn, so a failed page request can step back. Each
 * request shows the shared loading indicator first, and each reply or failure handler closes it;
 * sending a friend request reports the server's code and then reloads the recommended list through
 * ShowFindFriend.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text; 
using System.Xml;

public class Friend_Find : MonoBehaviour 
{
	// Panel
	public GameObject inputnickPanel;
	public SysFontText InfoLabel;
	public GameObject PagePanel;
	public GameObject ListGrid;

	// Data valiable
	private string inputnickname;
	/// <summary>
	/// Page number posted as CurrentPage. Each new search sets it to 1, and PageNext and PagePrev
	/// move it before their request goes out.
	/// </summary>
	private int currentpage;
	// The page whose users the list shows, which a failed page request goes back to.
	private int shownpage;

	// Page UI
	private GameObject listpageNext;
	/// <summary>
	/// Both page buttons are found under PagePanel by name in ShowFindFriend, so they stay null
	/// until that has run; ShowPageInfo switches them on and off.
	/// </summary>
	private GameObject listpagePrev;

	/// <summary>
	/// Plays a sound effect and sends close_win to the window's state machine; here it follows the
	/// alert for a failed recommended list.
	/// </summary>
	void CloseWin ()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	void ResetBackbutton ()
	{
		Memory.Instance.BackButton = false;
	}
	
	// Scene begin
	public void ShowFindFriend ()
	{
		// Each opening resets the label and the page to 1, and hides the page panel until a search
		// returns matches.
		InfoLabel.Text = msystem.TextLoad(128);
		currentpage = 1;
		
		listpageNext = PagePanel.transform.FindChild("friend_page_next").gameObject;
		listpagePrev = PagePanel.transform.FindChild("friend_page_prev").gameObject;
		
		PagePanel.SetActive(false);
		
		// The loading indicator stays up until GetRecommanded or Fail_ConnectRecomand closes it.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		LoadRecommand();
	}
	
	private void LoadRecommand ()
	{
		string siteUrl = Memory.Instance.serverUrl + "/ajax_GetRecommandedUsers.aspx";
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("UUID_Player", Memory.Instance.uuid);	
		www_dic.Add("user_key", Memory.Instance.userkey);	
		// Asks for five users; GetRecommanded fills as many slots as come back and hides the rest.
		www_dic.Add("count", "5");
		GetComponent<HttpRequester>().Request_Form(siteUrl, www_dic, GetRecommanded, Fail_ConnectRecomand);
	}
	
	/// <summary>
	/// After the alert, a failed recommended-list request closes the window rather than showing it.
	/// </summary>
	private void Fail_ConnectRecomand ()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
		CloseWin();
	}
	
	private void GetRecommanded (XmlDocument xmlData)
	{
		// The list element is taken as the document's second child node, and users start at its
		// child 1. With 4 children, listCount is 3: slot 0 reads child 1, slot 2 reads child 3,
		// and slots from 3 on are hidden.
		XmlNode UserList = xmlData.ChildNodes[1];
		
		int listCount = UserList.ChildNodes.Count - 1;
		int i = 0;
		for (int _index = 0; _index < ListGrid.transform.childCount; _index++) {
			GameObject _slot = ListGrid.transform.GetChild(_index).gameObject;
			i = _index + 1;
			if (_index < listCount) {
				_slot.SetActive(true);
				
				// Fields are read by position: 0 key, 1 nickname, 2 avatar id, 3 cntmandrake, 5
				// comment; child 4 is not read.
				string friend_key = UserList.ChildNodes[i].ChildNodes[0].InnerText;
				string nickname = UserList.ChildNodes[i].ChildNodes[1].InnerText;
				string avata_id = UserList.ChildNodes[i].ChildNodes[2].InnerText;
				string cntmandrake = UserList.ChildNodes[i].ChildNodes[3].InnerText;
				string comment = UserList.ChildNodes[i].ChildNodes[5].InnerText;
				
				ListSlot(_slot, nickname, comment, avata_id, cntmandrake, friend_key);
				
			} else {
				_slot.SetActive(false);
			}
		}
		// Asks the grid to lay out its slots again after their visibility changed.
		ListGrid.GetComponent<UIGrid>().repositionNow = true;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	/// <summary>
	/// Fills one slot from raw server strings. Nickname and comment are URL-unescaped, and an
	/// avatar id of "0" becomes "1". The type of the first matching db_avata_icon_list row picks
	/// the mand or mix sprite collection; any other type leaves the previous sprite. The user key
	/// is stored on the slot's Friend_Slot.
	/// </summary>
	private void ListSlot(GameObject Slot, string nickname, string comment, string avata_id, string cntmandrake, string user_key)
	{
		tk2dBaseSprite user_avata = Slot.transform.FindChild("user_avata").GetComponent<tk2dBaseSprite>();
		Slot.transform.FindChild("user_name").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(nickname);
		Slot.transform.FindChild("user_comment").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(comment);
		Slot.transform.FindChild("user_mand_count").GetComponent<tk2dTextMesh>().text = cntmandrake;
		
		if(avata_id == "0")
			avata_id = "1";		
		Dictionary<string, string> a_avata = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list","id", avata_id)[0];
		if (a_avata["type"] == "mand") {					
			user_avata.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, a_avata["icon"]);
		} else if (a_avata["type"] == "mix") {
			user_avata.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, a_avata["icon"]);
		}
		
		Slot.GetComponent<Friend_Slot>().friend_key = user_key;
	}
	
	/// <summary>
	/// Copies the input field's text; FindFriend reads only this field, so a search uses whatever
	/// was last copied here.
	/// </summary>
	public void TypeNickName ()
	{
		inputnickname = inputnickPanel.GetComponent<UIInput>().value;
	}
	
	private void FindFriend ()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		
		// A null or empty nickname shows an alert and sends no request.
		if(!string.IsNullOrEmpty(inputnickname))
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			// A new search always starts from page 1.
			currentpage = 1;
			GetFindPage();
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(17), msystem.TextLoad(3), 0);
		}
	}
	
	// Get Friend
	private void GetFindPage()
	{
		string siteUrl = Memory.Instance.serverUrl + "/ajax_GetFoundedUsers.aspx";
		
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("UUID_Player", Memory.Instance.uuid);	
		www_dic.Add("user_key", Memory.Instance.userkey);	
		// The nickname is URL-escaped as UTF-8 before posting; ListSlot unescapes the names that
		// come back.
		www_dic.Add("NickName", WWW.EscapeURL(inputnickname, Encoding.UTF8));
		www_dic.Add("CurrentPage", currentpage.ToString());
		GetComponent<HttpRequester>().Request_Form(siteUrl, www_dic, GetFindFriend, Fail_Connect);
	}
	
	/// <summary>
	/// Restores currentpage to the page still on screen. If page 2 is shown and PageNext sets 3, a
	/// failure puts it back to 2. A failed friend request also comes here.
	/// </summary>
	private void Fail_Connect ()
	{
		currentpage = shownpage;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}
	
	private void GetFindFriend (XmlDocument xmlData)
	{
		XmlNode UserList = xmlData.ChildNodes[1];
		
		// getcount is the total number of matches and drives the label and the page count;
		// listCount is the number of user nodes in this reply and bounds the slots that are
		// filled.
		int getcount = System.Convert.ToInt32(xmlData.SelectNodes("//totalfoundeduser").Item(0).InnerText);
		int listCount = xmlData.SelectNodes("//recommandeduser").Count;
		
		// No matches on page 1 shows an alert and leaves the slots as they were. Zero on a later
		// page takes the else branch, where ShowPageInfo hides the page panel.
		if(getcount == 0 && currentpage == 1) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(130), msystem.TextLoad(3), 0);
			
		} else {
			InfoLabel.Text = string.Format(msystem.TextLoad(129), getcount);
			// Set only once a reply is drawn, so Fail_Connect can return to it.
			shownpage = currentpage;
			ShowPageInfo(getcount);
			
			int i = 0;
			for (int _index = 0; _index < ListGrid.transform.childCount; _index++) {
				GameObject _slot = ListGrid.transform.GetChild(_index).gameObject;
				// Here users start at child 2 of the list element: slot 0 reads child 2 and slot 1
				// reads child 3.
				i = _index + 2;
				if (_index < listCount) {
					_slot.SetActive(true);
					
					string friend_key = UserList.ChildNodes[i].ChildNodes[0].InnerText;
					string nickname = UserList.ChildNodes[i].ChildNodes[1].InnerText;
					string avata_id = UserList.ChildNodes[i].ChildNodes[2].InnerText;
					string cntmandrake = UserList.ChildNodes[i].ChildNodes[3].InnerText;
					string comment = UserList.ChildNodes[i].ChildNodes[5].InnerText;
					
					ListSlot(_slot, nickname, comment, avata_id, cntmandrake, friend_key);
					
				} else {
					_slot.SetActive(false);
				}
			}
		}
		ListGrid.GetComponent<UIGrid>().repositionNow = true;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	/// <summary>
	/// Moves the page before the request without checking bounds. The limits come from
	/// ShowPageInfo, which hides this button on the last page and the previous button on page 1.
	/// </summary>
	private void PageNext ()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		currentpage ++;
		GetFindPage();
	}
	
	private void PagePrev ()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		currentpage --;
		GetFindPage();
	}
	
	/// <summary>
	/// Five users make one page. For example, 12 matches give ceil(12 / 5) = 3 pages: "1 / 3" hides
	/// previous, and "3 / 3" hides next. Both buttons are switched on first and then hidden at the
	/// ends, so a single page hides both.
	/// </summary>
	private void ShowPageInfo (int getcount)
	{
		if (getcount > 0) {
			PagePanel.SetActive(true);
			listpageNext.SetActive(true);
			listpagePrev.SetActive(true);
			
			int totalpagecount = Mathf.CeilToInt((System.Convert.ToSingle(getcount)) / 5f);
			PagePanel.transform.FindChild("friend_page").GetComponent<SysFontText>().Text = string.Format("{0} / {1}", currentpage, totalpagecount);
			
			if (totalpagecount <= 1 || totalpagecount == currentpage) {
				listpageNext.SetActive(false);
			}
			
			if (currentpage == 1) {
				listpagePrev.SetActive(false);
			}
		} else {
			PagePanel.SetActive(false);
		}
	}
	
	// Friend kudasai
	public void FriendKudasai (string friend_uuid)
	{
		// Sends a request from the local player to friend_uuid. A failure goes through
		// Fail_Connect, which also resets currentpage to shownpage.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		string siteUrl = Memory.Instance.serverUrl + "/ajax_RequestFriend.aspx";
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("user_key", Memory.Instance.userkey);	
		www_dic.Add("uuid_sender", Memory.Instance.uuid);
		www_dic.Add("uuid_receiver", friend_uuid);
		
		GetComponent<HttpRequester>().Request_Form(siteUrl, www_dic, FriendKudasaiCalled, Fail_Connect);
	}
	
	private void FriendKudasaiCalled (XmlDocument xmlData)
	{
		// The result is the code attribute of the first error element. Codes 0 to 3 each show
		// their own message box, and any other code shows none.
		string str_result = xmlData.SelectNodes("//error").Item(0).Attributes.GetNamedItem("code").Value;
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		
		switch ( str_result ) {
		case "0":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(131), msystem.TextLoad(3), 0);
			break;
		case "1":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(132), msystem.TextLoad(3), 0);
			break;
		case "2":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(159), msystem.TextLoad(3), 0);
			break;
		case "3":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(160), msystem.TextLoad(3), 0);
			break;
		}
		
		// Always reloads the recommended list afterwards, which shows loading again, sets page 1
		// and hides the page panel.
		ShowFindFriend();
	}
}
