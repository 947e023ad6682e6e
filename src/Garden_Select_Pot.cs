/*
 * Plants a seed from a mail into a pot the player picks. ShowWindow stores the mail and the seed's
 * row, shows the seed, and activates only the pot buttons that have a cool time record. SelectPot
 * reads the pot number from the button's name and asks for confirmation. PlantSeed posts the mail
 * key, the pot's cool time id and the growing interval. PlantComplete saves the returned cool time
 * and refreshes the pot, the mail badge and the mail list, and it always closes the window.
 * ShowWindow must run before SelectPot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using OwlCodeExtensions;
using OwlDataAssetComponent;

/// <summary>
/// Plants a seed received by mail: the player picks one of the pots owned (grid buttons named
/// "1".."4"), and the mail is received into that pot. Needs an HttpRequester beside it.
/// </summary>
public class Garden_Select_Pot : MonoBehaviour {

	/// <summary>
	/// The mail that holds the seed.
	/// </summary>
	public class MailInfo {
		public string mail_key;
	}

	public GameObject Object_Pot_Grid;
	public tk2dBaseSprite Object_SeedIcon;
	public SysFontText Object_SeedName;

	/// <summary>
	/// ShowWindow sets get_mail and seed_info, and SelectPot sets select_pot; PlantSeed reads all
	/// three.
	/// </summary>
	private MailInfo get_mail;
	private Dictionary<string, string> seed_info;
	private int select_pot;

	public void ShowWindow(int seed_id, MailInfo mail_info) {
		get_mail = mail_info;
		seed_info = OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", seed_id.ToString())[0];
		Object_SeedName.Text = seed_info["name"];
		Object_SeedIcon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, seed_info["sprite"]);
		for(int i = 1; i <= 4; i++) {
			// Buttons "1" to "4" map through pot_id to each pot's cool time id. A button is active
			// only when LoadCoolTime returns a record for that id.
			Object_Pot_Grid.transform.FindChild(i.ToString()).gameObject.SetActive(msystem.LoadCoolTime(Memory.Instance.pot_id[i]) != null);
		}
		Object_Pot_Grid.GetComponent<UIGrid>().repositionNow = true;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void SelectPot(GameObject a_pot) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// The button's name, for example "3", becomes the index into Memory.pot_id.
		select_pot = a_pot.name.ToInt();
		// PlantSeed and CancelPlant are passed to Confirm as strings, so renaming either method
		// means changing these strings as well.
		Main_Control.GetInstance().Confirm(string.Format(msystem.TextLoad(459), seed_info["name"], select_pot), msystem.TextLoad(3), gameObject, "PlantSeed", "CancelPlant");
	}

	/// <summary>
	/// Declining does nothing, so the window stays open for another choice.
	/// </summary>
	void CancelPlant() { }

	// The seed's growing time goes with it, as the shop's planting sends it.
	void PlantSeed() {
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("mail_key", get_mail.mail_key);
		form.Add("cooltime_id", Memory.Instance.pot_id[select_pot].ToString());
		// The seed's time is converted from minutes to seconds. For example, a seed_cooltime of 30
		// is sent as 1800.
		form.Add("cooltime_interval", (seed_info["seed_cooltime"].ToInt() * 60).ToString());
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_RecvMail_v2.aspx", form, PlantComplete, Fail_Connect);
	}

	void PlantComplete(XmlDocument xml) {
		Main_Control.GetInstance().CloseLoading();
		// Any code other than "0" shows text 458 and saves nothing. The refreshes and the close
		// that follow still run.
		if(xml.SelectNodes("//error").Item(0).Attributes.GetNamedItem("code").Value != "0") {
			Main_Control.GetInstance().Alert(msystem.TextLoad(458), msystem.TextLoad(3), 0);
		} else {
			XmlAttributeCollection c = xml.SelectNodes("//cooltime").Item(0).Attributes;
			// The id, interval and item id are read from the attributes of the first cooltime
			// element. The interval is passed as both the second and the third argument.
			msystem.SaveCoolTimeFromServer(c.GetNamedItem("id").Value.ToInt(), c.GetNamedItem("interval").Value, c.GetNamedItem("interval").Value, c.GetNamedItem("item_id").Value);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
			Main_Control.GetInstance().MsgBox(string.Format(msystem.TextLoad(37), seed_info["name"]), msystem.TextLoad(3), 0);
		}
		// The mail refresh runs whether or not planting succeeded.
		GameObject.Find("main_top").GetComponent<Menu_Top>().MainCheckMail();
		mail_main mail = FindObjectOfType<mail_main>();
		if(mail != null) mail.ShowList();
		CloseWin();
	}

	void Fail_Connect() {
		Main_Control.GetInstance().CloseLoading();
		Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
