/*
 * Drives the pot unlock dialog. ShowWin reads the pot's settings, picks which price applies, fills
 * Set_Price, and remembers a target object and message name. When the user confirms, ConfirmedItem
 * sends Set_Price to that target by SendMessage, for example to Garden_Pot's BuyNewPot. Both buy
 * buttons lead to the same confirmation, so only the price stored by ShowWin decides what is
 * charged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OwlCodeExtensions;

public class Garden_Pot_Open:MonoBehaviour {
	public tk2dBaseSprite buy_now_price_icon;
	public tk2dTextMesh buy_now_price_label;
	public tk2dBaseSprite buy_unlock_price_icon;
	public tk2dTextMesh buy_unlock_price_label;
	public SysFontText label_title;
	public SysFontText label_condition;

	public GameObject button_buy_coin;
	public GameObject button_buy_star;

	private	GameObject get_send_obj;
	private	string get_send_msg;
	private Dictionary<string, string> Set_Price = new Dictionary<string, string>();
	
	public void ShowWin(string pot_id, GameObject send_obj, string send_msg) { //정원화분구입창 열기
		get_send_obj = send_obj;
		get_send_msg = send_msg;
		// The dictionary is reused across openings. Without clearing it, the Add calls below would
		// throw on the duplicate keys.
		Set_Price.Clear();
		int get_unlock_condition = msystem.SettingLoad("pot" + pot_id + "_unlock_condition_1").ToInt();
			label_title.Text = string.Format(msystem.TextLoad(48), pot_id);
			label_condition.Text = string.Format(msystem.TextLoad(275), get_unlock_condition);
			// If the unlock condition is 0 or the illustration count reaches it, the open price
			// and coin button are shown. Otherwise the buy-now price and star button are shown.
			// For example, a condition of 5 with 3 illustrations gives the buy-now price.
			if(get_unlock_condition == 0) {
				buy_unlock_price_icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("pot" + pot_id + "_open_price_type")));
				buy_unlock_price_label.text = msystem.SettingLoad("pot" + pot_id + "_open_price_value");
				button_buy_coin.SetActive(true);
				button_buy_star.SetActive(false);
				Set_Price.Add("type", msystem.SettingLoad("pot" + pot_id + "_open_price_type"));
				Set_Price.Add("price",msystem.SettingLoad("pot" + pot_id + "_open_price_value"));
			}else if(msystem.GetIllustHaveCount() >= get_unlock_condition) {
				buy_unlock_price_icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("pot" + pot_id + "_open_price_type")));
				buy_unlock_price_label.text = msystem.SettingLoad("pot" + pot_id + "_open_price_value");
				button_buy_coin.SetActive(true);
				button_buy_star.SetActive(false);
				Set_Price.Add("type", msystem.SettingLoad("pot" + pot_id + "_open_price_type"));
				Set_Price.Add("price",msystem.SettingLoad("pot" + pot_id + "_open_price_value"));
			}else {
				buy_now_price_icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("pot" + pot_id + "_buy_price_type")));
				buy_now_price_label.text = msystem.SettingLoad("pot" + pot_id + "_buy_price_value");
				button_buy_coin.SetActive(false);
				button_buy_star.SetActive(true);
				Set_Price.Add("type", msystem.SettingLoad("pot" + pot_id + "_buy_price_type"));
				Set_Price.Add("price",msystem.SettingLoad("pot" + pot_id + "_buy_price_value"));
			}
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void OpenCoin() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(
			msystem.TextLoad(325),
			msystem.TextLoad(3),
			gameObject, "ConfirmedItem", "CanceledItem");
	}
	void OpenStar() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(
			msystem.TextLoad(325),
			msystem.TextLoad(3),
			gameObject, "ConfirmedItem", "CanceledItem");

	}
	void ConfirmedItem() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// The same dictionary instance is passed along and is cleared by the next ShowWin.
		// DontRequireReceiver suppresses the error when no method by that name exists on the
		// target.
		get_send_obj.SendMessage (get_send_msg, Set_Price,SendMessageOptions.DontRequireReceiver);
		CloseWin();
	}
	
	void CloseWin() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");	
	}

	/// <summary>
	/// This only clears Memory.Instance.BackButton, and nothing else in this class reads that flag.
	/// </summary>
	void ResetBackbutton(){
		Memory.Instance.BackButton = false;	
	}
}
