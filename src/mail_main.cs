/*
 * Lists the user's mails from the game server and receives one when its row is tapped. ShowList
 * posts the uuid and user key, and GetMailList fills the grid and keeps the node list in mails.
 * RecvMail, sent by a row, stores the chosen node in recv_mail and either hands a seed to the pot
 * screen or posts the receive request. RecvMailComplete then applies the reward locally from
 * recv_mail, shows what was found and reloads the list. So RecvMail must follow a GetMailList, and
 * RecvMailComplete a RecvMail.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using OwlCodeExtensions;

/// <summary>
/// The mailbox: mails holding something to receive. A mail's item_type is 1 money or stars (item_id
/// the user data index), 2 an item, 3 to 5 a normal, rare or mix mandrake, 6 a material, 9 a seed,
/// which goes into a pot chosen in Garden_Select_Pot. Needs an HttpRequester beside it.
/// </summary>
public class mail_main : MonoBehaviour {
	public GameObject Object_Mail_Grid;
	public SysFontText Object_Info;

	private XmlNodeList mails;
	private XmlNode recv_mail;

	public void ShowList() {
		Main_Control.GetInstance().ShowLoading();
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetMailList_v2.aspx", UserForm(), GetMailList, Fail_Connect);
	}

	Dictionary<string, string> UserForm() {
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		return form;
	}

	/// <summary>
	/// When the attribute is missing, GetNamedItem returns null, so reading Value throws.
	/// </summary>
	static string Attr(XmlNode node, string name) {
		return node.Attributes.GetNamedItem(name).Value;
	}

	// Grid row i (named "i") shows mail i; a tap on it sends RecvMail with the row.
	void GetMailList(XmlDocument xml) {
		mails = xml.SelectNodes("//mail");
		// Rows past the mail count are hidden, and mails past the row count are not shown: with 5
		// rows and 7 mails, only the first 5 appear.
		for(int i = 0; i < Object_Mail_Grid.transform.childCount; i++) {
			Transform row = Object_Mail_Grid.transform.GetChild(i);
			row.gameObject.SetActive(i < mails.Count);
			if(i >= mails.Count) continue;
			row.FindChild("mail_text").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(Attr(mails.Item(i), "text"));
			row.FindChild("mail_count").GetComponent<tk2dTextMesh>().text = Attr(mails.Item(i), "item_count");
		}
		Object_Info.Text = mails.Count == 0 ? msystem.TextLoad(457) : string.Empty;
		Object_Mail_Grid.GetComponent<UIGrid>().repositionNow = true;
		Main_Control.GetInstance().CloseLoading();
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void RecvMail(GameObject a_row) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		recv_mail = mails.Item(a_row.name.ToInt());
		// A seed goes to the pot screen with its mail key and item id, and no request is posted
		// from here.
		if(Attr(recv_mail, "item_type") == "9") {
			Garden_Select_Pot.MailInfo info = new Garden_Select_Pot.MailInfo();
			info.mail_key = Attr(recv_mail, "key");
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Select_Pot(Attr(recv_mail, "item_id").ToInt(), info);
			return;
		}
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = UserForm();
		form.Add("mail_key", Attr(recv_mail, "key"));
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_RecvMail_v2.aspx", form, RecvMailComplete, Fail_Connect);
	}

	void RecvMailComplete(XmlDocument xml) {
		Main_Control.GetInstance().CloseLoading();
		// A non-zero error code changes nothing locally: the user is alerted and the list is
		// reloaded.
		if(xml.SelectNodes("//error").Item(0).Attributes.GetNamedItem("code").Value != "0") {
			Main_Control.GetInstance().Alert(msystem.TextLoad(458), msystem.TextLoad(3), 0);
			ShowList();
			return;
		}
		int type = Attr(recv_mail, "item_type").ToInt();
		string id = Attr(recv_mail, "item_id");
		string count = Attr(recv_mail, "item_count");
		sceneControl scene = GameObject.Find("sceneControl").GetComponent<sceneControl>();
		// Other item types apply nothing locally but still reach the refresh below.
		switch(type) {
		case (int)GlobalConsts.ItemType.UserData:
			msystem.ChangeUserData(id.ToInt(), count.ToInt(), true);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			scene.Open_NewFindItem("1", id, count);
			break;
		case (int)GlobalConsts.ItemType.Inventory:
			msystem.ChangeItemCount(id.ToInt(), true, count.ToInt());
			scene.Open_NewFindItem("2", id, count);
			break;
		case (int)GlobalConsts.ItemType.Mandrake_Normal: case (int)GlobalConsts.ItemType.Mandrake_Rare: case (int)GlobalConsts.ItemType.Mandrake_Composite:
			// Subtracting Mandrake_Normal turns the three mandrake types into 0, 1 and 2; a rare
			// mandrake, item_type 4 by the summary, passes 1.
			msystem.SaveMandrakeCount(type - (int)GlobalConsts.ItemType.Mandrake_Normal, id.ToInt(), count.ToInt());
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			scene.Open_NewFindItem("mail_mandrake", id, (type - (int)GlobalConsts.ItemType.Mandrake_Normal).ToString());
			break;
		case (int)GlobalConsts.ItemType.Material:
			Memory.Instance.MaterialData.Inc(id.ToInt(), count.ToInt());
			scene.Open_NewFindItem("material", id, count);
			break;
		}
		GameObject.Find("main_top").GetComponent<Menu_Top>().MainCheckMail();
		ShowList();
	}

	/// <summary>
	/// Both requests share this handler; it only closes the indicator and alerts, and leaves the
	/// list as it was.
	/// </summary>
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
