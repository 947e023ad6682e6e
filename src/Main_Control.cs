/*
 * Creates and positions the game's popup windows and overlays from prefabs, with one method per
 * kind of window. Most methods instantiate a prefab at a fixed point, where the z value sets its
 * depth. They store the result in one of the shared Memory.Instance.UI_Layer slots and call that
 * window's own setup method with captions, button labels, a target object and callback method
 * names. Alert, MsgBox, Confirm and ConfirmTypeTwoBtn do not build the window at once: they pass
 * that work to MessageBoxBroker as a delegate. Each frame, Update also passes pending new-find
 * records to the scene controller.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using UnityEngine;


public class Main_Control : MonoBehaviour
{
	/// <summary>
	/// Pending new-find records, each with the keys mand_type, mand_id and info_type; because this
	/// is a stack, the record pushed last is shown first.
	/// </summary>
	public Stack<Dictionary<string, int>> CheckNewFind = new Stack<Dictionary<string, int>>();
	public Stack<GameObject> OpenWindow = new Stack<GameObject>();

	public GameObject panel_alert;

	public GameObject panel_confirm;

	public GameObject panel_confirm_2;

	public GameObject panel_confirm_2btn;

	public GameObject panel_confirm_money;
	
	public GameObject panel_loading;
	
	public GameObject panel_serverstate;
	
	public GameObject panel_textwin;
	
	public GameObject panel_selectfriend;
	
	public GameObject panel_open_pot;
	
	public GameObject panel_notification;
	
	public GameObject panel_notification2;
	
	public GameObject panel_inputwin;
	
	public GameObject panel_game_exit;
	
	public GameObject panel_tutorial;

	public GameObject event_focus;
	
	private GameObject set_alert;

	private GameObject set_loading;
	
	private GameObject set_serverstate;
	
	private GameObject set_eventfocus;
	
	private GameObject confirm_win;
	
	private GameObject set_textwin;

	

	/// <summary>
	/// Set to true when Update opens a new-find window; while it stays true, Update pops nothing
	/// more, and this class never sets it back to false.
	/// </summary>
	public bool Show_New_Info = false;

	/// <summary>
	/// Store category chosen by GoShop and read by GoShopMove when the confirm button is pressed;
	/// starts at 0.
	/// </summary>
	private int shop_cate = 0;

	/// <summary>
	/// Finds the controller by the GameObject name "mainControl" on every call and returns null
	/// when no such object exists, so callers must check the result.
	/// </summary>
	public static Main_Control GetInstance()
	{
		GameObject main_control = GameObject.Find("mainControl");
		if(main_control != null)
		{
			return main_control.GetComponent<Main_Control>();
		}else{
			return null;
		}
	}




	private void Update()
	{
		// Runs only while the menu is "menu1" and records are waiting; with Show_New_Info, one
		// record is opened and the rest wait until that flag is cleared.
		if (Memory.Instance.SetMenu == "menu1"&&CheckNewFind.Count>0)
		{
			if (Show_New_Info == false)
			{
				Dictionary<string, int> mand_Data = CheckNewFind.Pop();
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFind(mand_Data["mand_type"], mand_Data["mand_id"], mand_Data["info_type"]);
				Show_New_Info = true;
			}
		}
	}

	public void ShowLoading()
	{
		// Allows only one loading overlay, so a second call while one exists does nothing. Destroy
		// takes effect at the end of the frame, and Unity's == reports a destroyed object as null,
		// so a call in a later frame after CloseLoading creates a new overlay.
		if (set_loading == null)
		{ 
			set_loading = Instantiate (panel_loading,new Vector3(0f,0f, - 25),Quaternion.identity) as GameObject;
		}
	}
	
	public void CloseLoading()
	{
		if (set_loading != null)
		{
			Destroy(set_loading);
		}
	}
	
	

	public void ShowEventFocus(Vector3 gen_pos,float x,float y ,float z)
	{
		// Removes any previous focus marker first so only one exists; the new one sits at gen_pos
		// plus the offset, e.g. gen_pos (100, 50, 0) with x 10, y -5, z -1 gives (110, 45, -1).
		CloseEventFocus();
		set_eventfocus = Instantiate (event_focus, new Vector3 (gen_pos.x + x, gen_pos.y + y, gen_pos.z + z), Quaternion.identity) as GameObject;
	}

	public void CloseEventFocus()
	{
		if (set_eventfocus != null)
		{ 
			Destroy(set_eventfocus);
		}
	}
	

	
	public void Notifi(string caption,float up_pos = 0)
	{
		// Spawned at y 800, while the FSM variable set_pos gets y 440 at the same z; up_pos is
		// subtracted from z, so up_pos 5 puts both points at z -5.
		GameObject item = Instantiate (panel_notification, new Vector3 (0f, 800f, 0 - up_pos), Quaternion.identity) as GameObject;
		item.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmVector3("set_pos").Value = new Vector3 (0f, 440f, 0 - up_pos);
		item.GetComponent<System_MiniAlert>().ShowWin(caption);
	}
	
	
	public void Notifi_MSG(string caption,float up_pos = 0)
	{
		GameObject item = Instantiate (panel_notification2, new Vector3 (0f, 200f, 0f), Quaternion.identity) as GameObject;
		item.GetComponent<System_MiniAlert>().ShowWin(caption);
	}
	
	public void Alert(string caption,string btn_str,int type = 0,string link_url = "")
	{
		// The window is built inside the delegate, so it exists only once MessageBoxBroker runs
		// it; the new alert replaces the reference held in UI_Layer_3.
		MessageBoxBroker.GetInstance().SetMessageBoxShow(delegate
		{
			Memory.Instance.UI_Layer_3 = Instantiate (this.panel_alert, new Vector3 (0f, 0f, - 30f), Quaternion.identity) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<alertWin> ().ShowWin (caption, btn_str, type, link_url);
		});
	}	
	
	public void MsgBox(string caption,string btn_str,int type = 0,string link_url = "")
	{
		// Same deferred path as Alert, but the alert window is filled through ShowMsg instead of
		// ShowWin.
		MessageBoxBroker.GetInstance().SetMessageBoxShow(delegate
			{
				Memory.Instance.UI_Layer_3 = Instantiate (this.panel_alert, new Vector3 (0f, 0f, - 30f), Quaternion.identity) as GameObject;
				Memory.Instance.UI_Layer_3.GetComponent<alertWin> ().ShowMsg (caption, btn_str, type, link_url);
			});
	}	
	
	public void ViewMsg(string caption,string btn_str,int type = 0,string link_url = "")
	{
		// Unlike Alert, builds the window at once, without MessageBoxBroker.
		Memory.Instance.UI_Layer_3 = Instantiate (panel_alert, new Vector3 (0f, 0f, - 30f), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_3.GetComponent<alertWin>().ShowText(caption, btn_str, type, link_url);
	}
	
	public void TextBox(string caption,string btn_str,int type = 0,string link_url = "")
	{
		// Uses the text-window prefab but drives it through the same alertWin component and
		// ShowText call as ViewMsg.
		Memory.Instance.UI_Layer_3 = Instantiate (panel_textwin, new Vector3 (0f, 0f, - 30f), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_3.GetComponent<alertWin>().ShowText(caption, btn_str, type, link_url);
	}
	//弹出输入框
	public void InputWin(string title,string caption,string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel,float up_pos = 0)
	{
		// z is -30 minus up_pos, so up_pos 10 places the input window at -40; send_obj and the two
		// method names are handed on so the window can report confirm or cancel.
		Memory.Instance.UI_Layer_3 = Instantiate (panel_inputwin, new Vector3 (0f, 0f, - 30f - up_pos), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_3.GetComponent<System_InputWindow>().ShowInputWin(title, caption, btn_str, send_obj, m_name_confirm, m_name_cancel);
	}
	
	public void Confirm(string caption,string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel,float up_pos = 0, object args = null)
	{
		// args is passed to ShowWin unchanged; as with Alert, the window appears only when the
		// broker runs the delegate.
		MessageBoxBroker.GetInstance().SetMessageBoxShow(delegate
		{
			Memory.Instance.UI_Layer_3 = Instantiate (panel_confirm, new Vector3 (0f, 0f, - 30f - up_pos), Quaternion.identity) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWin (caption,btn_str, send_obj, m_name_confirm, m_name_cancel,args);
		});
	}

	public void ConfirmTypeTwoBtn(string caption,string btn_str1,string btn_str2,  GameObject send_obj, string m_name_confirm1,string m_name_confirm2, string m_name_cancel,float up_pos = 0)
	{
		// Two confirm buttons, each with its own method name on send_obj, plus a cancel method,
		// all built through the broker.
		MessageBoxBroker.GetInstance().SetMessageBoxShow(delegate
		{
			Memory.Instance.UI_Layer_3 = Instantiate (panel_confirm_2btn, new Vector3 (0f, 0f, - 30f - up_pos), Quaternion.identity) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWinTypeTowBtn (caption,btn_str1,btn_str2, send_obj, m_name_confirm1,m_name_confirm2, m_name_cancel);
		});
	}


	public void CompConfirm(string caption,string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel,float up_pos = 0)
	{
		// Builds a one-button confirm immediately and calls ShowWin2 with args always null.
		Memory.Instance.UI_Layer_3 = Instantiate (panel_confirm, new Vector3 (0f, 0f, - 30f - up_pos), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWin2 (caption,btn_str, send_obj, m_name_confirm, m_name_cancel, null);
	}
	

	
	public void ConfirmMoney(List<string> price, string caption,string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel)
	{
		// The price list goes to ShowMoneyWin; the window is placed at z -30 with no up_pos
		// offset.
		Memory.Instance.UI_Layer_3 = Instantiate (panel_confirm_money, new Vector3 (0f, 0f, - 30f), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowMoneyWin (price, caption,btn_str, send_obj, m_name_confirm, m_name_cancel);
	}
	
	
	public void GameExit(string caption,string btn_str1,string btn_str2,  GameObject send_obj, string m_name_confirm1,string m_name_confirm2, string m_name_cancel,float up_pos = 0)
	{
		// Same two-button setup as ConfirmTypeTwoBtn, but with the exit prefab and without the
		// broker.
		Memory.Instance.UI_Layer_3 = Instantiate (panel_game_exit, new Vector3 (0f, 0f, - 30f - up_pos), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWinTypeTowBtn (caption,btn_str1,btn_str2, send_obj, m_name_confirm1,m_name_confirm2, m_name_cancel);
	}
	
	public void OpenPot(string pot_id,GameObject send_obj, string m_name_confirm)
	{
		// Uses layer slot 1 at z 20, rather than the -30 used by the layer-3 windows.
		Memory.Instance.UI_Layer_1 = Instantiate (panel_open_pot, new Vector3 (0f, 0f, 20f), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_1.GetComponent<Garden_Pot_Open>().ShowWin (pot_id,send_obj, m_name_confirm);
	}
	
	
	public void GoShop(string caption,string btn_str,int shop_type)
	{
		Memory.Instance.UI_Layer_3 = Instantiate (panel_confirm, new Vector3 (0f, 0f, - 20f), Quaternion.identity) as GameObject;
		// This object is the target, so the confirm window calls GoShopMove or Cancel on it by
		// name; renaming those methods breaks the buttons. The z here is -20, not -30.
		Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWin(caption, btn_str, base.gameObject, "GoShopMove", "Cancel", null);
		// Picks the store category for GoShopMove: ST_TAMHUM and ST_STATUS_MEDIC both map to
		// CATE_MAND, and any other shop_type leaves shop_cate as the previous call set it, or 0.
		switch (shop_type)
		{
		case (int)eShopType.ST_TAMHUM:
			shop_cate = (int)eSelectItemType.CATE_MAND;
			break;
		case (int)eShopType.ST_FERTILIZER:
			shop_cate = (int)eSelectItemType.CATE_FERTILIZER;
			break;
		case (int)eShopType.ST_STATUS_MEDIC:
			shop_cate = (int)eSelectItemType.CATE_MAND;
			break;
		case (int)eShopType.ST_TRAVEL:
			shop_cate = (int)eSelectItemType.CATE_GIFT;
			break;
		}
	}
	
	/// <summary>
	/// Cancel callback named in GoShop; it only writes a log line.
	/// </summary>
	private void Cancel()
	{
		Debug.Log("Cancel");
	}
	
	private void GoShopMove()
	{
		// Removes the confirm window held in UI_Layer_3 before opening the store with the category
		// chosen in GoShop.
		if (Memory.Instance.UI_Layer_3 != null)
		{
			Destroy(Memory.Instance.UI_Layer_3);
		}
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Shop_Store(shop_cate);
	}
	
	public void SelectFriend(string sel_mand_group, string sel_tamhum_id, string sel_tamhum_time, GameObject target, int select_count, int osusume_count, string send_msg)
	{
		// Kept in layer slot 2 at z 0; all selection parameters are passed on unchanged.
		Memory.Instance.UI_Layer_2 = Instantiate (panel_selectfriend, new Vector3 (0f, 0f, 0f), Quaternion.identity) as GameObject;
		Memory.Instance.UI_Layer_2.GetComponent<System_SelectFriend>().ShowSelectFriend (sel_mand_group,sel_tamhum_id, sel_tamhum_time,target,select_count,osusume_count, send_msg);
	}
	
	public void Tutorial(int tuto_id,GameObject send_obj, string send_msg, int z_depth = 80)
	{
		// The tutorial is not stored in any Memory layer slot, so this class keeps no handle to
		// close it; z_depth defaults to 80.
		GameObject item = Instantiate (panel_tutorial, new Vector3 (0f, 0f, 0f), Quaternion.identity) as GameObject;
		item.GetComponent<Tutorial_Main>().ShowWindow (tuto_id, send_obj, send_msg, z_depth);
	}
	
	public void ShowServerState(string url)
	{
	
			// Not kept in a layer slot; the url is passed to System_Server_State.ShowImage.
			GameObject item = (GameObject)Instantiate(panel_serverstate, new Vector3(0f, 0f, - 10f), Quaternion.identity);

			item.GetComponent<System_Server_State>().ShowImage(url
		);
	}

}
