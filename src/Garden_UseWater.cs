/*
 * Pours watering cans on one flower. UseWater plays a click, and sends the player to the travel
 * shop when no cans are held; otherwise it sets use_count and asks for confirmation.
 * ConfirmUseWater posts a time reduction for that many cans. UseWaterAccept writes each returned
 * flower's times into the local record, removes the cans used, reloads the flower and closes the
 * window. use_count carries the amount from the confirmation through to the reply.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OwlCodeExtensions;

/// <summary>
/// Beside Garden_Flower_info on the flower's window: pours the watering cans the flower still needs
/// (fewer when fewer are held), each taking WateringTime minutes off its growing.
/// </summary>
public class Garden_UseWater : MonoBehaviour {
	public GameObject Object_flower;

	private int use_count;

	void UseWater() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		int have = msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID);
		if(have <= 0) {
			Main_Control.GetInstance().GoShop(msystem.TextLoad(450), msystem.TextLoad(3), (int)eShopType.ST_TRAVEL);
			return;
		}
		// Never more cans than are held or than the flower needs. For example, holding 5 and
		// needing 3 uses 3; holding 2 and needing 3 uses 2. When the flower needs none, nothing
		// happens.
		use_count = Math.Min(have, GetComponent<Garden_Flower_info>().WaterNeedCount);
		if(use_count <= 0) return;
		Main_Control.GetInstance().Confirm(string.Format(msystem.TextLoad(451), use_count), msystem.TextLoad(3), gameObject, "ConfirmUseWater", "CancelUseWater");
	}

	void CancelUseWater() { }

	// Asks ajax_ReduceTime_v2 (type 2, one pod) to take the time off, in seconds.
	void ConfirmUseWater() {
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("type", "2");
		form.Add("pod_id", Object_flower.GetComponent<Garden_Flower>().Flower_id.ToString());
		form.Add("item_id", Memory.Instance.WateringPotItemID.ToString());
		form.Add("item_count", use_count.ToString());
		// The reduction is cans × WateringTime minutes × 60, cut to whole seconds. For example, 3
		// cans with WateringTime 10 sends 1800.
		form.Add("reduce_time", ((int)(use_count * msystem.SettingLoad("WateringTime").ToDouble() * 60)).ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ReduceTimeResult>(Memory.Instance.serverUrl + "/ajax_ReduceTime_v2.aspx", form, UseWaterAccept, Fail_Connect);
	}

	void UseWaterAccept(ReduceTimeResult reduce) {
		if(!reduce.is_success) {
			// An unsuccessful reply takes the same path as a failed connection: the loading view
			// closes and text 38 is shown.
			Fail_Connect(0, "error");
			return;
		}
		foreach(FlowerDataList2.FlowerData f in reduce.flowerDatas) {
			// The time passed on is rebuilt as now minus the reply's resttime in seconds. The
			// reply's other values are passed as they are.
			msystem.ChangeFlowerTime(f.pod_key.ToString(), f.podid.ToString(), DateTime.Now.AddSeconds(-f.resttime).ToString(), f.endtime_scalar, f.mandrakeid, f.rare, f.seedtype, f.endtime_scalar_origin.ToString());
		}
		// The count of cans used is taken off locally only after the server has accepted the
		// request.
		msystem.ChangeItemCount(Memory.Instance.WateringPotItemID, false, use_count);
		Object_flower.GetComponent<Garden_Flower>().LoadFlower();
		Main_Control.GetInstance().CloseLoading();
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(10);
		GetComponent<Garden_Flower_info>().CloseWin();
	}

	void Fail_Connect(int result, string message) {
		Main_Control.GetInstance().CloseLoading();
		Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}
}
