/*
 * Handles event seeds in the seed detail view. ShowInfo reworks the view that the base class fills
 * in. BuyItem opens a confirm dialog. PlantSeed sends a cooltime change request to the server, and
 * the reply comes back to complete_ChangeCoolTimeForEvent or fail_ChangeCoolTimeForEvent. When the
 * server reports success, the returned cooltime, money and star values are saved locally, the top
 * bar and pot info are refreshed, a message names the seed, and the event is removed from the
 * event manager.
 */
using UnityEngine;
using Veltalor;
using OwlCodeExtensions;

public class EventSeed : Seed
{
	public EventSeed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) : 
		base(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event)
	{ }

	public override void ShowInfo()
	{
		// The base call runs first, so each setting below replaces whatever the base set on the
		// same view objects.
		base.ShowInfo();

		UpdateTime = false;
		
		// A random_set of "-" or "0" hides the grade star. Any other value picks the sprite by
		// name; for example "3" gives "UI_grade_star_3".
		if(getDB["random_set"] == "-" || getDB["random_set"] == "0")
		{
			m_DetailView.seed_grade.gameObject.SetActive(false);	
		}
		else
		{
			m_DetailView.seed_grade.gameObject.SetActive(true);
			m_DetailView.seed_grade.SetSprite( string.Format("UI_grade_star_{0}", getDB["random_set"]) );
		}
		
		
		// The buy button is hidden in both branches. Only the random seeding button follows
		// HideBuyAndSeedButton.
		if(m_DetailView.HideBuyAndSeedButton)
		{
			m_DetailView.buy_seed_btn.SetActive(false);
			m_DetailView.random_seeding_btn.SetActive(false);
		}
		else
		{
			m_DetailView.buy_seed_btn.SetActive(false);
			m_DetailView.random_seeding_btn.SetActive(true);	
		}
		
		m_DetailView.have_label_1.SetActive(true);
		m_DetailView.have_label_2.SetActive(true);
		
		m_DetailView.random_seeding_price_icon.SetActive(false);
		m_DetailView.random_seeding_price_value.SetActive(false);
		
		m_DetailView.have_label_1.GetComponent<SysFontText>().Text = msystem.TextLoad(374);
		m_DetailView.have_label_2.GetComponent<SysFontText>().Text = msystem.TextLoad(374);
		
		// Literal "/n" sequences in discript_2 are turned into platform newlines before the text
		// is placed into the TextLoad(94) format.
		_discript2.Text = string.Format(msystem.TextLoad(94),getDB["discript_2"].Replace("/n", System.Environment.NewLine));
		
		Closing();
	}
	
	public override void BuyItem()
	{
		// PlantSeed appears here only as the string "PlantSeed", passed with m_obj_DetailView.
		// Renaming that method would not be flagged by the compiler.
		Main_Control.GetInstance().ConfirmTypeTwoBtn(string.Format(msystem.TextLoad(47), getDB["name"]), msystem.TextLoad(427), msystem.TextLoad(30), m_obj_DetailView, "PlantSeedError", "PlantSeed", "PlantSeedError", 0f);
	}
	
	public override void PlantSeed()
	{
		int item_id = 0;
		
		// Only "-" draws a random item between get_min and get_max. Every other random_set,
		// including "0", plants m_ItemID.
		if (getDB["random_set"].Equals("-"))
		{
			System.Collections.Generic.Dictionary<string, string> randomSeedInfo = GetRandomSeedID(getDB["get_min"], getDB["get_max"]);
			item_id = randomSeedInfo["item_id"].ToInt();
		}				
		else
		{
			item_id = m_ItemID;
		}		
		
		// The item id is sent as EVENT_SEED_PREFIX + item_id, and the success handler subtracts
		// the same prefix to find the seed name. The price goes into use_money when buy_type is
		// "1" and into use_star when it is "2"; the other field gets "0". The event key comes from
		// this detail's own item_id, not from the drawn one.
		Veltalor.NetworksUtility.QueryToServer<ChangeCoolTimeForEventResult>(
			"ajax_ChangeCoolTimeForEvent.aspx", 
			complete_ChangeCoolTimeForEvent, 
			fail_ChangeCoolTimeForEvent, 
			"user_key", Memory.Instance.userkey, 
			"uuid", Memory.Instance.uuid, 
			"event_key", UnDisposableObjectsManager.m_EventManager.GetEventKey_Seed(getDB["item_id"].ToInt()).ToString(), 
			"cooltime_id", Memory.Instance.pot_id[pot_id].ToString(), 
			"cooltime_item_id", (EVENT_SEED_PREFIX + item_id).ToString(),
			"cooltime_interval", msystem.SettingLoad("event_cooltime"),
			"use_money", (getDB["buy_type"] == "1")?getDB["buy_price"]:"0", 
			"use_star", (getDB["buy_type"] == "2")?getDB["buy_price"]:"0", 
			"current_money", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString(), 
			"current_star", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString()
			);
		
		// The loading overlay opened here is closed by CloseLoading in the success branch.
		ShowLoading(true);
	}
	
	private void complete_ChangeCoolTimeForEvent(ChangeCoolTimeForEventResult arg_Result)
	{
		DebuggingUtility.Log("complete_ChangeCoolTimeForEvent");
		
		if ( arg_Result.result == (int)ChangeCoolTimeForEventResult.Result.Success )
		{
			msystem.SaveCoolTimeFromServer(arg_Result.cooltime_id, 
				arg_Result.cooltime_interval.ToString(), 
				arg_Result.cooltime_interval.ToString(),
				arg_Result.cooltime_item_id.ToString()
				);
			
			// The money and star values passed on are the ones the server returned, not the
			// locally sent price.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, arg_Result.use_money);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, arg_Result.use_star);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			// [0] takes the first db_seed_list row whose item_id matches the returned cooltime
			// item id minus EVENT_SEED_PREFIX.
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(
				string.Format(msystem.TextLoad(37), OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (arg_Result.cooltime_item_id - EVENT_SEED_PREFIX).ToString())[0]["name"]), msystem.TextLoad(3), 0, string.Empty
				);

			// The event is removed only on success, so a rejected result leaves it in place.
			UnDisposableObjectsManager.m_EventManager.RemoveEvent(EventManager.TYPE.Seed, arg_Result.event_key);
			
		}
		else
		{
			DebuggingUtility.Log("Result of ChangeCoolTimeForEvent is not a SUCCESS");
			Fail_Connect(0, "error");
			// When the server rejects the request, local cooltimes are synced again.
			GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
		}
		
		// Runs for both success and rejection, but not when the request itself fails.
		m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	/// <summary>
	/// Used when the request fails outright. It only forwards the code and message to Fail_Connect;
	/// there is no window close and no cooltime resync here.
	/// </summary>
	private void fail_ChangeCoolTimeForEvent(int arg_Result, string arg_Msg)
	{
		DebuggingUtility.Log("fail_ChangeCoolTimeForEvent", arg_Result.ToString(), arg_Msg);
		Fail_Connect(arg_Result, arg_Msg);
	}
}
