/*
 * Shows a seed bought with currency in the detail view and plants it by one server request that
 * sets the pot's cool time and charges the price. ShowInfo fills the view with the grade star,
 * price icon and price value. BuyItem opens a two-button confirm that passes the detail view
 * object and the names PlantSeed and PlantSeedError. PlantSeed checks the local balance and then
 * either calls PlantAndBuy or opens the shop. PlantAndBuy's callbacks store the returned cool time
 * and currency totals and refresh the screen, or report the error and resync. PlantSeedItem_Old
 * sends a different request, whose reply SetHaveSeed handles.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Veltalor;
using OwlCodeExtensions;

public class NormalSeed : Seed
{
	public	NormalSeed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) : 
		base(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event)
	{ }
	
	/// <summary>
	/// The server page that plants and charges for a seed in one call.
	/// </summary>
	protected static readonly string kPlantAndBuyPage = "ajax_ChangeCoolTimeForPot.aspx";
	
	
	public override void ShowInfo()
	{
		base.ShowInfo();
		
		UpdateTime = false;
		
		if(getDB["random_set"] == "-" || getDB["random_set"] == "0")
		{
			m_DetailView.seed_grade.gameObject.SetActive(false);
		}	
		else
		{
			m_DetailView.seed_grade.gameObject.SetActive(true);
			// For example, a random_set of "3" selects the sprite UI_grade_star_3.
			m_DetailView.seed_grade.SetSprite( string.Format("UI_grade_star_{0}", getDB["random_set"]) );
		}
		
		// Both owned labels are hidden, because this seed is paid for and the price is shown
		// instead.
		m_DetailView.have_label_1.SetActive(false);
		m_DetailView.have_label_2.SetActive(false);

		
		tk2dBaseSprite price_icon = m_DetailView.random_seeding_price_icon.GetComponent<tk2dBaseSprite>();
		// buy_type picks the currency icon, and buy_price is shown as text exactly as stored.
		price_icon.SetSprite( msystem.GetIconFromPriceType(getDB["buy_type"]));
		m_DetailView.random_seeding_price_value.GetComponent<tk2dTextMesh>().text = getDB["buy_price"];
		
			
		
		// buy_seed_btn is hidden in both branches, so only random_seeding_btn follows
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
		
		// Literal "/n" markers in discript_2 become real line breaks before the text is put into
		// format text 94.
		_discript2.Text = string.Format(msystem.TextLoad(94),getDB["discript_2"].Replace("/n", System.Environment.NewLine));
		
		Closing();
	}
	
	public override void BuyItem()
	{
		// The seed name fills text 46. The handlers are passed as method names, with
		// PlantSeedError used for two of the three slots.
		Main_Control.GetInstance().ConfirmTypeTwoBtn(string.Format(msystem.TextLoad(46), getDB["name"]), msystem.TextLoad(427), msystem.TextLoad(30), m_obj_DetailView, "PlantSeedError", "PlantSeed", "PlantSeedError", 0f);
	}
	
	public override void PlantSeed()
	{
		UnityEngine.Debug.Log("BuyConfirmed");
		
		int next_cost_type = getDB["buy_type"].ToInt();
		int next_cost = getDB["buy_price"].ToInt();
		// buy_type indexes user data: 1 is money and 2 is stars.
		int current_amount = msystem.LoadUserData()[next_cost_type];
		
		
		// If the player has too little currency, the shop opens for the missing currency type
		// instead.
		if(current_amount - next_cost >= 0)
		{
			UnityEngine.GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);	
			UnityEngine.GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			// Example: buy_type 2, buy_price 50 and 80 stars gives 80 - 50 = 30, which is not
			// negative, so PlantAndBuy(0, 50) runs. With 40 stars the shop opens instead.
			PlantAndBuy((next_cost_type == 1)? next_cost : 0 , (next_cost_type == 2)? next_cost : 0 );
		}
		else
		{
			// The message text id is the cost type plus 30, e.g. 31 for money and 32 for stars.
			Main_Control.GetInstance().GoShop(msystem.TextLoad(next_cost_type+30), msystem.TextLoad(3), next_cost_type);
		}
	}
	
	public override void PlantSeedError()
	{
		// Cancelling only logs; nothing is sent and no state changes.
		UnityEngine.Debug.Log("BuyCanceled");
	}
	
	protected void PlantAndBuy(int cost_money, int cost_star)
	{
		// The request sends the pot's current item id, which is element 5 of its loaded cool time
		// record. It also sends the new item id, which is the seed's item_id plus
		// RANDOM_SEED_PREFIX. The interval is seed_cooltime times 60, so 30 sends 1800.
		Veltalor.NetworksUtility.QueryToServer<CoolTimeChangeForPotResult>(kPlantAndBuyPage,
			
			( CoolTimeChangeForPotResult result_packet )=>
		{
			CoolTimeChangeForPotResult.Result packet_result = (CoolTimeChangeForPotResult.Result)result_packet.result;
			
			UnityEngine.Debug.Log( string.Format("CoolTimeChangeForPotResult.{0}", packet_result) );
			
			if(packet_result == CoolTimeChangeForPotResult.Result.SUCCESS)
			{			
				// The same interval string is passed for both the second and third arguments.
				msystem.SaveCoolTimeFromServer(result_packet.cooltime_id, 
					result_packet.cooltime_interval.ToString(), 
					result_packet.cooltime_interval.ToString(),
					result_packet.cooltime_item_id.ToString()
					);
				
				msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result_packet.use_money);
				msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result_packet.use_star);
				UnityEngine.GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
				
				UnityEngine.GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
				UnityEngine.GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
				
				// Ids above RANDOM_SEED_PREFIX carry the prefix, which is taken off to find the
				// seed row.
				if(result_packet.cooltime_item_id > RANDOM_SEED_PREFIX)
				{
					// For example, a reply id of RANDOM_SEED_PREFIX + 12 looks up seed row 12. An
					// id at or below the prefix is looked up as it is.
					Main_Control.GetInstance().MsgBox(
						string.Format(msystem.TextLoad(37), OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (result_packet.cooltime_item_id - RANDOM_SEED_PREFIX).ToString())[0]["name"]), msystem.TextLoad(3), 0, string.Empty
						);
				}
				else
				{
					Main_Control.GetInstance().MsgBox(
						string.Format(msystem.TextLoad(37), OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (result_packet.cooltime_item_id).ToString())[0]["name"]), msystem.TextLoad(3), 0, string.Empty
						);
				}
				
				// Only a successful plant closes the window. Every failure branch leaves it open.
				m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
			}

			else if(packet_result == CoolTimeChangeForPotResult.Result.NotExistAccountFromUUID)
			{
				// Only the error is reported in this branch and the next one; no local data is
				// resynced.
				Fail_Connect((int)packet_result, "error");
			}

			else if(packet_result == CoolTimeChangeForPotResult.Result.NOT_EXIST_COOLTIME)
			{
				Fail_Connect((int)packet_result, "error");
			}

			else if (packet_result == CoolTimeChangeForPotResult.Result.NEED_SYNC_COOLTIME)
			{
				Fail_Connect((int)packet_result, "error");
				
				// NEED_SYNC_COOLTIME is the only server result here that reloads cool times.
				UnityEngine.GameObject
					.Find("sceneControl")
					.GetComponent<sceneControl>()
					.SyncCooltimeData();
			}

			else if (packet_result == CoolTimeChangeForPotResult.Result.NEED_SYNC_CURRENCY)
			{
				Fail_Connect((int)packet_result, "error");
				// On a currency mismatch the user data is synced at once before another try.
				SyncDataNow();
			}
			else
			{
				Fail_Connect((int)packet_result, "error");
			}
			
		},
		
		( result, message ) => 
		{
			// A transport failure reports code 0 instead of the server's code and always resyncs
			// cool times.
			Fail_Connect(0, "error");
			GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
		},

		"user_key", 
		Memory.Instance.userkey, 
		"uuid", 
		Memory.Instance.uuid, 
		"cooltime_id", 
		Memory.Instance.pot_id[pot_id].ToString(), 
		"current_cooltime_item_id", 
		msystem.LoadCoolTime(Memory.Instance.pot_id[pot_id])[5], 
		"next_cooltime_item_id", 
		(getDB["item_id"].ToInt() + RANDOM_SEED_PREFIX).ToString(), 
		"current_money", 
		msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString(), 
		"current_star", 
		msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString(), 
		"use_money", 
		cost_money.ToString(), 
		"use_star", 
		cost_star.ToString(), 
		"cooltime_interval", 
		( getDB["seed_cooltime"].ToInt() * 60).ToString()
			);
	}
	
	/// <summary>
	/// Posts straight to serverUrl plus the page name instead of going through NetworksUtility. It
	/// sends key_category "3" and zero for money, star and endtime. SetHaveSeed handles success and
	/// Fail_ConnectSeeding handles a failed request.
	/// </summary>
	protected void PlantSeedItem_Old()
	{
		UnityEngine.GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string post_url = Memory.Instance.serverUrl + "/ajax_ChangeCoolTimeInfo_v2.aspx";
		Dictionary<string, string> post_data_dic = new Dictionary<string, string>();
		post_data_dic.Add("user_key" , Memory.Instance.userkey);
		post_data_dic.Add("uuid" , Memory.Instance.uuid);
		post_data_dic.Add("id" , Memory.Instance.pot_id[pot_id].ToString());
		post_data_dic.Add("item_id" , (getDB["item_id"].ToInt() + RANDOM_SEED_PREFIX).ToString());
		post_data_dic.Add("key_category" , "3");
		post_data_dic.Add("money" , "0");
		post_data_dic.Add("star" , "0");
		post_data_dic.Add("endtime" , "0");
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ChangeCoolTimeInfoResult>( post_url, post_data_dic, SetHaveSeed, Fail_ConnectSeeding );
	}
	
	protected void SetHaveSeed(ChangeCoolTimeInfoResult result)
	{
		if(result.is_success)
		{
			// Only the cool time id and item id are saved here, with no interval, unlike
			// PlantAndBuy.
			msystem.SaveCoolTimeIdFromServer(result.id, result.item_id.ToString());
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star);
			UnityEngine.GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			
			UnityEngine.GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
			
			UnityEngine.GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			// The prefix is stripped in the same way as in PlantAndBuy before the seed name is
			// looked up.
			if(result.item_id > RANDOM_SEED_PREFIX)
			{
				UnityEngine.GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(
					string.Format(msystem.TextLoad(37), OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (result.item_id - RANDOM_SEED_PREFIX).ToString())[0]["name"]), msystem.TextLoad(3), 0, string.Empty
					);
			}
			else
			{
				UnityEngine.GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(
					string.Format(msystem.TextLoad(37), OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (result.item_id).ToString())[0]["name"]), msystem.TextLoad(3), 0, string.Empty
					);
			}
		}
		else
		{
			Fail_Connect(0, "error");
			// A reply that is not successful reports the error and reloads cool times.
			UnityEngine.GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
		}
		
		// This handler closes the window after both success and failure.
		m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
