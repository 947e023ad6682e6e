using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The menu screen (bottom menu "menu6"): the account, and buttons that open the option, help,
/// notice, mail to support, staff and free star windows. Needs an HttpRequester beside it.
/// </summary>
public class Menu_Panel : MonoBehaviour {
	public SysFontText Object_Account;
	public GameObject Object_RegistButton;
	public GameObject Object_ChangePassButton;

	/// <summary>
	/// A guest may register an account; an email account may change its password.
	/// </summary>
	public void ShowMenu() {
		switch(Memory.Instance.Account) {
		case 1: Object_Account.Text = string.Format(msystem.TextLoad(455), Memory.Instance.userid); break;
		case 2: Object_Account.Text = string.Format(msystem.TextLoad(456), Memory.Instance.userid); break;
		default: Object_Account.Text = msystem.TextLoad(454); break;
		}
		Object_RegistButton.SetActive(Memory.Instance.Account == 0);
		Object_ChangePassButton.SetActive(Memory.Instance.Account == 2);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void TouchMenuBtn(GameObject a_btn) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		sceneControl scene = GameObject.Find("sceneControl").GetComponent<sceneControl>();
		switch(a_btn.name) {
		case "Button_Regist": scene.Open_RegistAccount(); break;
		case "Button_ChangePass": GetQuestion(); break;
		case "Button_Option": scene.Open_GameOption(); break;
		case "Button_Help": scene.Open_GameHelp(); break;
		case "Button_Notice": scene.Open_InGameNotice(); break;
		case "Button_Mail": scene.Open_SendEmail(); break;
		case "Button_Staff": scene.Open_WhoMakedGame(); break;
		case "Button_FreeStar":
			if(msystem.SettingLoad("adpopcorn_view") == "1") {
				IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();
			} else {
				Main_Control.GetInstance().Alert(msystem.TextLoad(309), msystem.TextLoad(3), 0);
			}
			break;
		}
	}

	// The password window shows the account's security question first.
	void GetQuestion() {
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("id", Memory.Instance.userid);
		form.Add("type", "2");
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetQuestion.aspx", form, GetQuestionComplete, Fail_Connect);
	}

	void GetQuestionComplete(XmlDocument xml) {
		Main_Control.GetInstance().CloseLoading();
		XmlNodeList question = xml.SelectNodes("//question");
		if(question.Count == 0) {
			Fail_Connect();
			return;
		}
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_ChangePass(WWW.UnEscapeURL(question.Item(0).InnerText));
	}

	void Fail_Connect() {
		Main_Control.GetInstance().CloseLoading();
		Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}

	/// <summary>
	/// Registers the player's account as the Facebook account signed in to (its id and access token).
	/// </summary>
	public void RegistFacebook(string fb_id, string fb_token) {
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("id", fb_id);
		form.Add("type", "1");
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("Password", fb_token);
		UnDisposableObjectsManager.m_HttpRequester.Request_None_Data(Memory.Instance.serverUrl + "/ajax_RegistAccount.aspx", form, delegate(int result, string message) {
			Main_Control.GetInstance().CloseLoading();
			// 0 done, 500 the id has an account already
			if(result == 0) {
				Memory.Instance.userid = fb_id;
				Memory.Instance.Account = 1;
				Main_Control.GetInstance().MsgBox(msystem.TextLoad(212), msystem.TextLoad(3));
				ShowMenu();
			} else {
				Main_Control.GetInstance().Alert(msystem.TextLoad(result == 500 ? 210 : 211), msystem.TextLoad(3));
			}
		});
	}

	/// <summary>
	/// After the free star offer wall closes (with loading shown): tells when mail is waiting.
	/// </summary>
	public void MainCheckMail() {
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<MailInfo>(Memory.Instance.serverUrl + "/ajax_GetMailCount_v2.aspx", form, delegate(MailInfo mcount) {
			Main_Control.GetInstance().CloseLoading();
			if(mcount.item_not_recv_count > 0) Main_Control.GetInstance().Notifi(msystem.TextLoad(310), 50.0f);
		}, delegate(int result, string message) {
			Main_Control.GetInstance().CloseLoading();
		});
	}
}
