/*
 * Both directions post the same form through Request, differing only in page and completion: an
 * empty UUID_Friend covers every friend. Each answer carries a count; a positive one shows it,
 * zero shows a separate alert, and the friend list on the same object is redrawn either way.
 * Taking also adds the count to the local watering can total.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using OwlCodeExtensions;

/// <summary>
/// Watering cans given between friends, beside Friend_GetList (and an HttpRequester) on the friend
/// list. A friend's uuid acts on that friend, an empty one on every friend.
/// </summary>
public class Friend_Present : MonoBehaviour {

	public void PresentSendAll() { PresentSend(string.Empty); }

	public void PresentTakeAll() { PresentTake(string.Empty); }

	public void PresentSend(string fuuid) {
		Request("/ajax_SendPresent.aspx", fuuid, SendComplete);
	}

	public void PresentTake(string fuuid) {
		// Only a single friend's gift is checked against the limit: with a limit of 5, holding 5
		// cans gives 5 + 1 > 5 and alert 145. Taking from everyone skips the check.
		if(fuuid != string.Empty && msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID) + 1 > msystem.SettingLoad("water_limit_from_friend").ToInt()) {
			Main_Control.GetInstance().Alert(msystem.TextLoad(145), msystem.TextLoad(3), 0);
			return;
		}
		Request("/ajax_RecvPresent.aspx", fuuid, TakeComplete);
	}

	void Request(string page, string fuuid, Action<XmlDocument> done) {
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		// An empty uuid here asks the server to act on every friend.
		form.Add("UUID_Friend", fuuid);
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + page, form, done, Fail_Connect);
	}

	// The answer counts the presents sent or taken.
	static int Count(XmlDocument xml) {
		// Reads the first count node as an integer.
		return xml.SelectNodes("//count").Item(0).InnerText.ToInt();
	}

	void SendComplete(XmlDocument xml) {
		int count = Count(xml);
		Main_Control.GetInstance().CloseLoading();
		if(count > 0) {
			Main_Control.GetInstance().MsgBox(string.Format(msystem.TextLoad(465), count), msystem.TextLoad(3), 0);
		} else {
			Main_Control.GetInstance().Alert(msystem.TextLoad(466), msystem.TextLoad(3), 0);
		}
		// The list is redrawn whether or not anything was sent.
		GetComponent<Friend_GetList>().ShowFriendList();
	}

	void TakeComplete(XmlDocument xml) {
		int count = Count(xml);
		Main_Control.GetInstance().CloseLoading();
		if(count > 0) {
			// The local can count grows by the number taken.
			msystem.ChangeItemCount(Memory.Instance.WateringPotItemID, true, count);
			Main_Control.GetInstance().MsgBox(string.Format(msystem.TextLoad(467), count), msystem.TextLoad(3), 0);
		} else {
			Main_Control.GetInstance().Alert(msystem.TextLoad(468), msystem.TextLoad(3), 0);
		}
		GetComponent<Friend_GetList>().ShowFriendList();
	}

	void Fail_Connect() {
		Main_Control.GetInstance().CloseLoading();
		Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}
}
