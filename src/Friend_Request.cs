/*
 * Loads the first page of friend requests the player has received and shows them in a fixed pool
 * of slots under ListGrid, then opens or closes the window through the PlayMaker FSM.
 * ShowRequestFriend turns on the loading view and calls LoadRequest. GetRequestList turns it off,
 * and then either closes the window when the reply holds no requests or fills the slots.
 * AnswerRequest sends the player's choice and then reloads the requests, so the window closes by
 * itself once the last request has been answered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The friend requests the player has received (first page of ajax_GetRequestedFriendList), each
/// row with accept and refuse buttons (Friend_Slot). Needs an HttpRequester beside it.
/// </summary>
public class Friend_Request : MonoBehaviour {
	public GameObject ListGrid;
	public SysFontText InfoLabel;

	public void ShowRequestFriend() {
		Main_Control.GetInstance().ShowLoading();
		LoadRequest();
	}

	void LoadRequest() {
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("CurrentPage", "1");
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetRequestedFriendList.aspx", form, GetRequestList, Fail_Connect);
	}

	void GetRequestList(XmlDocument xmlData) {
		Main_Control.GetInstance().CloseLoading();
		XmlNodeList users = xmlData.SelectNodes("//requesteduser");
		if(users.Count == 0) {
			CloseWin();
			return;
		}
		// The value placed into text 475 is found by position rather than by name: the second
		// child of the document's second child node. Any change in the order of the reply's nodes
		// changes what this label shows.
		InfoLabel.Text = string.Format(msystem.TextLoad(475), xmlData.ChildNodes[1].ChildNodes[1].InnerText);
		// Every slot is visited. Slots past the number of requests are hidden, and requests past
		// the number of slots are never shown. For example, with 5 slots and 3 requests, slots 0
		// to 2 are filled and slots 3 and 4 are hidden.
		for(int i = 0; i < ListGrid.transform.childCount; i++) {
			GameObject slot = ListGrid.transform.GetChild(i).gameObject;
			slot.SetActive(i < users.Count);
			if(i >= users.Count) continue;
			XmlNode user = users.Item(i);
			slot.transform.FindChild("user_name").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(user["nickname"].InnerText);
			slot.transform.FindChild("user_comment").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(user["comment"].InnerText);
			slot.transform.FindChild("user_mand_count").GetComponent<tk2dTextMesh>().text = user["cntmandrake"].InnerText;
			// An avatar id of "0" is shown as avatar 1. The row lookup that follows takes element
			// [0], so a matching row in db_avata_icon_list is assumed.
			string avata_id = user["avata"].InnerText == "0" ? "1" : user["avata"].InnerText;
			Dictionary<string, string> a_avata = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avata_id)[0];
			// A type of "mix" picks the mix icon collection; any other type picks the mandrake
			// icon collection.
			object collection = a_avata["type"] == "mix" ? Memory.Instance.Asset_icon_mix_asset_col : Memory.Instance.Asset_icon_mand_asset_col;
			slot.transform.FindChild("user_avata").GetComponent<tk2dBaseSprite>().SetSprite(collection as tk2dSpriteCollectionData, a_avata["icon"]);
			// The sender's uuid is kept on the slot for its buttons to use.
			slot.GetComponent<Friend_Slot>().friend_key = user["uuid"].InnerText;
		}
		// Asks the grid to lay out its active children again on its next update, so hidden slots
		// leave no gaps.
		ListGrid.GetComponent<UIGrid>().repositionNow = true;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	/// <summary>
	/// Accepts or refuses the request of the player with this uuid; the list and the friend list are
	/// then read again.
	/// </summary>
	public void AnswerRequest(string friend_uuid, bool accept) {
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("uuid_sender", friend_uuid);
		form.Add("accept", accept ? "1" : "0");
		// Whatever code comes back, the friend list and this list are reloaded after the message.
		// A code other than 0, 533 or 534 shows no message at all.
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_AnswerFriendRequest.aspx", form, delegate(XmlDocument xml) {
			// 533 the player's friends are full, 534 the other player's
			switch(xml.SelectNodes("//error").Item(0).Attributes.GetNamedItem("code").Value) {
			case "0": Main_Control.GetInstance().MsgBox(msystem.TextLoad(accept ? 460 : 461), msystem.TextLoad(3), 0); break;
			case "533": Main_Control.GetInstance().Alert(msystem.TextLoad(462), msystem.TextLoad(3), 0); break;
			case "534": Main_Control.GetInstance().Alert(msystem.TextLoad(463), msystem.TextLoad(3), 0); break;
			}
			Friend_GetList list = FindObjectOfType<Friend_GetList>();
			if(list != null) list.ShowFriendList();
			// This reload is the only step that turns off the loading view started in
			// AnswerRequest: GetRequestList turns it off on a reply, or Fail_Connect does on a
			// failure.
			LoadRequest();
		}, Fail_Connect);
	}

	void Fail_Connect() {
		Main_Control.GetInstance().CloseLoading();
		Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
}
