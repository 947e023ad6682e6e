/*
 * Shows a garden item's window. ShowWindow fills the icon, name and description from
 * db_garden_items and reads the ready time from the sprinkler's cool time record. Update then
 * redraws the countdown every frame until it reaches zero, when it shows text 453 and stops.
 */
using UnityEngine;
using System;
using OwlDataAssetComponent;

/// <summary>
/// The garden item's window (the sprinkler, cool time 1): its picture, name, how often it waters,
/// and the time left until it can be used again.
/// </summary>
public class Garden_item_info : MonoBehaviour {
	public tk2dBaseSprite Object_Icon;
	public SysFontText Object_Name;
	public SysFontText Object_Discript;
	public SysFontText Object_Time;

	private DateTime readyTime;
	private bool UpdateTime;

	public void ShowWindow(GameObject get_obj, int item_id) {
		string id = item_id.ToString();
		Object_Icon.SetSprite(OwlDataAssetManager.Instance.GetDataById("db_garden_items", "image", id));
		Object_Name.Text = OwlDataAssetManager.Instance.GetDataById("db_garden_items", "name", id);
		Object_Discript.Text = string.Format(msystem.TextLoad(452), OwlDataAssetManager.Instance.GetDataById("db_garden_items", "regen_time", id));
		// Element 2 of the sprinkler's record is parsed as the ready time, so that element must be
		// a date string.
		readyTime = DateTime.Parse(msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.Sprinkler)[2]);
		UpdateTime = true;
		// Drawing once here makes the label correct before the window opens, rather than waiting
		// for the first frame.
		Update();
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void Update() {
		if(!UpdateTime) return;
		TimeSpan rest = readyTime - DateTime.Now;
		if(rest.TotalSeconds <= 0) {
			Object_Time.Text = msystem.TextLoad(453);
			UpdateTime = false;
		} else {
			// Hours come from TotalHours, so they run past 24. For example, 26 h 5 m 9 s shows as
			// "26:05:09".
			Object_Time.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)rest.TotalHours, rest.Minutes, rest.Seconds);
		}
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
}
