/*
 * Tracks one garden pot's stored cooldown record and routes touches to harvesting, the pot info
 * window or the seed shop. It also buys a new cooldown for the pot from the server. StartCheck
 * must run before Update does anything: it caches the Garden_Harvest_All component and the record,
 * then arms polling. Each record is a string array in which element 2 is an end time and element 4
 * is a "0"/"1" flag. A purchase goes through BuyNewPot, then SetPotCoolTime, then the server
 * request, and finishes in SetPotCoolTimeAccept or Fail_SetCoolTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OwlCodeExtensions;

public class Garden_Pot : MonoBehaviour {
	public int Pot_id;
	public string FxCollectionAssetName;
	
	private string[] get_potdata;
	private System.TimeSpan calcTime;
	private Garden_Harvest_All _garden_harvest_all;
	private bool check_start;
	
	/// <summary>
	/// The lookup scans every object tagged "Pot" and returns the first whose Pot_id matches, or
	/// null if none does. Every tagged object is expected to carry a Garden_Pot.
	/// </summary>
	public static Garden_Pot GetPot(int id)
	{
		var allPots = GameObject.FindGameObjectsWithTag("Pot");
		var selected =
			Array.Find(allPots, elem => elem.GetComponent<Garden_Pot>().Pot_id == id);
		if (selected != null) return selected.GetComponent<Garden_Pot>();
		return null;
	}
	
	public bool IsAllFlowerGrown {
		get {
			var flowers = transform.GetComponentsInChildren<Garden_Flower>();
			if (flowers == null) throw new InvalidOperationException ("IsAllFlowerGrown:flowers null");
			// TrueForAll returns true for an empty array, so a pot with no child flowers counts as
			// fully grown.
			return Array.TrueForAll(flowers, elem => elem.growComplete);
		}
	}

	public void StartCheck() {
		_garden_harvest_all = (Garden_Harvest_All)GetComponent("Garden_Harvest_All");
		// Memory.Instance.pot_id maps this pot's index to its cooldown slot. When no record
		// exists, polling stays off and Update does nothing.
		if(msystem.LoadCoolTime(Memory.Instance.pot_id[Pot_id]) != null) {
			get_potdata = msystem.LoadCoolTime(Memory.Instance.pot_id[Pot_id]);
			_garden_harvest_all.changed = true;
			check_start = true;
		}else {
			check_start = false;
		}
	}
	
	void Update () {
		if(check_start) {
			// Only a record whose flag is "1" is timed. Any other flag keeps pot_cooltime_end
			// false.
			if(get_potdata[4] == "1" ) {
				calcTime = System.DateTime.Parse(get_potdata[2]) - System.DateTime.Now;
				// Once the end time passes, the flag is raised and polling stops. pot_cooltime_end
				// then stays true until StartCheck runs again.
				if(calcTime.TotalSeconds <= 0){
					_garden_harvest_all.pot_cooltime_end = true;
					check_start = false;
				}else{
					_garden_harvest_all.pot_cooltime_end = false;
				}
			}else{
				_garden_harvest_all.pot_cooltime_end = false;
			}
		}
	}

	public void TouchedPot() {		
		GameObject.Find("sceneControl").GetComponent<sceneControl>().CloseAllWin();
		string[] get_pot_data;
		get_pot_data = msystem.LoadCoolTime(Memory.Instance.pot_id[Pot_id]);
		// When the flag is "0", the touch harvests if Garden_Harvest_All allows it. Otherwise it
		// focuses the pot and opens its info window.
		if(get_pot_data[4] == "0") {
			if (GetComponent<Garden_Harvest_All>().CheckHarvest()) {
				GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
				GetComponent<PlayMakerFSM>().Fsm.Event("harvest_all");
				return;
			}
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowEventFocus(transform.position, 0, 0, -50);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Garden_PotInfo(gameObject, Pot_id);
			return;
		}
		// When the flag is not "0" and the end time has passed, the touch opens the seed shop list
		// for this pot instead.
		if((System.DateTime.Parse(get_pot_data[2]) - System.DateTime.Now).TotalSeconds <= 0) {
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Shop_PotList(Pot_id);
			return;
		}
		// A pot whose cooldown is still running handles the touch the same way as the flag "0"
		// case.
		if (GetComponent<Garden_Harvest_All>().CheckHarvest()) {
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
			GetComponent<PlayMakerFSM>().Fsm.Event("harvest_all");
			return;
		}
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowEventFocus(transform.position, 0, 0, -50);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Garden_PotInfo(gameObject, Pot_id);
	}
	
	public void TouchedPotBuy() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("mainControl").GetComponent<Main_Control>().OpenPot(Pot_id.ToString(), gameObject, "BuyNewPot");
	}
	
	public void BuyNewPot(Dictionary<string, string> Set_Price) {
		// Set_Price["type"] indexes the user data array. For example, type "1" with price "500"
		// goes ahead only when entry 1 is at least 500. Otherwise the user is sent to the shop
		// with message text 30 plus the type.
		if(msystem.LoadUserData()[Set_Price["type"].ToInt()] >= Set_Price["price"].ToInt()) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			SetPotCoolTime(Set_Price);
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(30+Set_Price["type"].ToInt()), msystem.TextLoad(3), Set_Price["type"].ToInt());
		}
	}		
	void SetPotCoolTime(Dictionary<string, string> Get_Price){
		String url = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("user_key", Memory.Instance.userkey);
		parameters.Add("uuid", Memory.Instance.uuid);
		parameters.Add("id", Memory.Instance.pot_id [Pot_id].ToString ());
		parameters.Add("item_id", "1001");
		// The setting is read as minutes and sent as seconds, so a setting of 10 sends "600".
		parameters.Add("endtime", (msystem.SettingLoad("shop_seed_cooltime").ToInt() * 60).ToString());
		// Price type "1" is charged as money, and every other type is charged as stars.
		if(Get_Price["type"]=="1"){
			parameters.Add("star", "0");
			parameters.Add("money", Get_Price["price"]);
		}else{
			parameters.Add("star", Get_Price["price"]);
			parameters.Add("money","0");
		}
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AddNewCoolTimeResult>(url, parameters, SetPotCoolTimeAccept, Fail_SetCoolTime);
	}
	void Fail_SetCoolTime(int result, string msg) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find ("mainControl").GetComponent<Main_Control>().Alert(
			msystem.TextLoad(38),
			msystem.TextLoad(3),
			0);
	}
	void SetPotCoolTimeAccept(AddNewCoolTimeResult result){
		// Both ChangeUserData calls below apply the amounts the server returns, with false as the
		// flag instead of the true used for rewards.
		if (result.is_success) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
			msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
		} else {
			Fail_SetCoolTime(0, "error");
		}
	}
}
