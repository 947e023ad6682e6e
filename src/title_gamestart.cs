using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using Veltalor;
using OwlCodeExtensions;

/// <summary>
/// The "2_title" scene's start, on the "TitlePanel" object (with an HttpRequester). Start makes a new
/// account on the server or logs in to one, then copies the player's data from the server (money,
/// cool times, flowers, illusts, watering cans) before the main game scene loads.
/// </summary>
public class title_gamestart : MonoBehaviour {

	public const string kMainScene = "3_main";

	// The player's data that msystem keeps; it is cleared when the device changes to another account.
	static readonly string[] kAccountData = { "USERDATA", "COOLTIME", "FLOWER", "ILLUSTDATA", "MANDRAKE_NORMAL", "MANDRAKE_RARE", "MANDRAKE_MIX", "SHOPITEM", "TAMHUMDATA" };

	public GameObject obj_Account_Main;
	public GameObject obj_Notice;

	private int sync_step;
	private string login_id;
	private int login_type;

	void Start() {
		Memory.Instance.svkey = Load.LoadString("SVKEY");
		// The consent window goes once this device has accepted the current privacy version.
		if(Load.LoadString("PrivacyAgreed") == msystem.SettingLoad("privacy_ver"))
			Destroy(GameObject.Find("Privacy"));
		GameObject notice = Instantiate(obj_Notice, new Vector3(0f, 0f, -10f), Quaternion.identity) as GameObject;
		notice.GetComponent<title_notice>().ViewStart(0);
	}

	// Start button: the device's account, or a new one.
	void GameStart() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		Main_Control.GetInstance().ShowLoading();
		if(msystem.CheckUUID()) {
			msystem.LoadUUID();
			SyncData(0);
		} else {
			login_id = null;
			login_type = 0;
			GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_CreateNewUser.aspx", new Dictionary<string, string>(), AccountAnswer, Fail_Connect);
		}
	}

	// Account button: log in with Facebook or an email account (Account_Main of type "title").
	void OpenAccount() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		Memory.Instance.UI_Layer_2 = Instantiate(obj_Account_Main, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_2.GetComponent<Account_Main>().ShowWindow("title");
	}

	/// <summary>
	/// Logs the device in to an account: type 1 Facebook (a_pass is its access token), type 2 email
	/// (a_pass encoded). With a_answer (encoded) the security answer is checked instead of the password,
	/// which then becomes a_pass.
	/// </summary>
	public void LoginAccount(string a_id, string a_pass, int a_type, string a_answer) {
		Main_Control.GetInstance().ShowLoading();
		login_id = a_id;
		login_type = a_type;
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("id", a_id);
		form.Add("type", a_type.ToString());
		form.Add("Password", a_pass);
		form.Add("Answer", a_answer ?? string.Empty);
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_LoginAccount.aspx", form, AccountAnswer, Fail_Connect);
	}

	void AccountAnswer(XmlDocument xml) {
		string code = xml.SelectNodes("//error").Item(0).Attributes.GetNamedItem("code").Value;
		if(code != "0") {
			Main_Control.GetInstance().CloseLoading();
			// 500 no such id, 504 wrong password or answer, 1039 Facebook did not certify the token
			Main_Control.GetInstance().Alert(msystem.TextLoad(code == "1039" ? 181 : code == "500" || code == "504" ? 474 : 38), msystem.TextLoad(3), 0);
			return;
		}
		string uuid = xml.SelectNodes("//uuid").Item(0).InnerText;
		string userkey = xml.SelectNodes("//user_key").Item(0).InnerText;
		if(userkey != Load.LoadString("USERKEY")) {
			foreach(string key in kAccountData) Save.SaveString(key, string.Empty);
			Memory m = Memory.Instance;
			m.LoadUserData = null; m.LoadCoolTime = null; m.LoadFlowerData = null; m.LoadIllustData = null;
			m.LoadBookDataNormal = null; m.LoadBookDataRare = null; m.LoadMandrake3 = null; m.LoadShopItem = null; m.LoadTamhumData = null;
			m.MaterialData = new DataSlotList();
		}
		Save.SaveString("UUID", uuid);
		Save.SaveString("USERKEY", userkey);
		Save.SaveString("SVKEY", xml.SelectNodes("//svkey").Item(0).InnerText);
		msystem.LoadUUID();
		Memory.Instance.svkey = Load.LoadString("SVKEY");
		Memory.Instance.userid = login_id;
		Memory.Instance.Account = login_type;
		SyncData(0);
	}

	// Each step asks one page and its answer runs the next step; the last one loads the game.
	void SyncData(int step) {
		sync_step = step;
		string k = Memory.Instance.userkey;
		string u = Memory.Instance.uuid;
		switch(step) {
		case 0:
			NetworksUtility.QueryToServer<GetCurrencyResult>("ajax_GetCurrency.aspx", SetCurrency, Fail_Sync, "user_key", k, "uuid", u);
			break;
		case 1:
			Dictionary<string, string> form = new Dictionary<string, string>();
			form.Add("UUID", u);
			form.Add("user_key", k);
			GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetCooltimeData_v2.aspx", form, SetCoolTime, Fail_Connect);
			break;
		case 2:
			NetworksUtility.QueryToServer<FlowerDataList2>("ajax_GetFlowerList.aspx", SetFlower, Fail_Sync, "user_key", k, "uuid", u);
			break;
		case 3:
			NetworksUtility.QueryToServer<GetIllustResult>("ajax_GetIllust.aspx", SetIllust, Fail_Sync, "user_key", k, "uuid", u);
			break;
		case 4:
			int water = Memory.Instance.WateringPotItemID;
			NetworksUtility.QueryToServer<GetInventoryResult>("ajax_GetInventoryValue.aspx", SetInventory, Fail_Sync, "user_key", k, "uuid", u, "item_table_key", msystem.GetItemKey(water), "item_id", water.ToString());
			break;
		default:
			Application.LoadLevelAsync(kMainScene);
			break;
		}
	}

	void SetCurrency(GetCurrencyResult result) {
		int[] userData = msystem.LoadUserData();
		userData[(int)GlobalConsts.ItemType_1_ItemNumber.Money] = result.money;
		userData[(int)GlobalConsts.ItemType_1_ItemNumber.Star] = result.star;
		userData[(int)GlobalConsts.ItemType_1_ItemNumber.Heart] = result.heart;
		msystem.SaveUserData(userData);
		SyncData(sync_step + 1);
	}

	void SetCoolTime(XmlDocument xml) {
		foreach(XmlNode row in xml.SelectNodes("//row")) {
			XmlAttributeCollection a = row.Attributes;
			msystem.SaveCoolTimeFromServer(a.GetNamedItem("id").Value.ToInt(), a.GetNamedItem("resttime_scalar").Value, a.GetNamedItem("endtime_scalar_origin").Value, a.GetNamedItem("item_id").Value);
		}
		SyncData(sync_step + 1);
	}

	void SetFlower(FlowerDataList2 flowerData) {
		foreach(FlowerDataList2.FlowerData f in flowerData.flowerDatas) {
			msystem.ChangeFlowerTime(f.pod_key.ToString(), f.podid.ToString(), DateTime.Now.AddSeconds(-f.resttime).ToString(), f.endtime_scalar, f.mandrakeid, f.rare, f.seedtype, f.endtime_scalar_origin.ToString());
		}
		SyncData(sync_step + 1);
	}

	void SetIllust(GetIllustResult result) {
		Memory.Instance.LoadIllustData = result.illust;
		SyncData(sync_step + 1);
	}

	void SetInventory(GetInventoryResult result) {
		msystem.SetInventory(result.item_id, result.item_count);
		SyncData(sync_step + 1);
	}

	void Fail_Sync(int result, string message) {
		Fail_Connect();
	}

	void Fail_Connect() {
		Main_Control.GetInstance().CloseLoading();
		Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}
}
