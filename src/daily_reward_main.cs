/*
 * Shows a seven-day reward calendar and claims today's reward. StartWindow closes the window at
 * once on an empty list; otherwise it fills slot i from entry i, picks an icon by item type and
 * id, and marks earlier days as taken. Today is Memory.Instance.DDayCount, counted from 1, so its
 * slot and list entry are DDayCount - 1. SetDailyReward posts today's reward; on success the
 * reward is credited, its text is shown and DRewardRecv is set, and every outcome closes the
 * loading indicator and the window.
 */
using System.Collections.Generic;
using UnityEngine;
using OwlCodeExtensions;


public class daily_reward_main : MonoBehaviour
{

		public GameObject grid;
		public GameObject msg;
		public GameObject ok_btn;

		/// <summary>
		/// Keyed by day index 0 to 6; StartWindow and SetDailyReward read entries by that key.
		/// </summary>
		private Dictionary<int, Dictionary<string, string>> DRewardList = new Dictionary<int, Dictionary<string, string>> ();

		public void StartWindow (Dictionary<int, Dictionary<string, string>> getList)
		{
				// An empty list leaves nothing to show, so the scene controller closes the window
				// without filling it.
				if (getList.Count <= 0) {
						GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Close_DailyReward ();
				} else {
						DRewardList = getList;
						// The "/d" token in the text becomes the current day count.
						msg.GetComponent<SysFontText> ().Text = msystem.TextLoad (84).Replace ("/d", Memory.Instance.DDayCount.ToString());

						GameObject tempObj;
						string reward_icon = string.Empty;
						// Exactly seven slots are filled, so grid needs seven children and the
						// list needs keys 0 to 6.
						for (int i = 0; i < 7; i++) {
								tempObj = grid.transform.GetChild (i).gameObject;
								tempObj.transform.FindChild ("day").GetComponent<SysFontText> ().Text =  string.Format("{0} Day", (i + 1).ToString());
								tempObj.transform.FindChild ("item_count").GetComponent<tk2dTextMesh> ().text = DRewardList [i] ["item_count"];

								// Type "1" maps ids 1, 2 and 8 to the coin, star and coin_one
								// icons; type "2" shows the water icon for id 140 and coin_one for
								// any other id.
								switch (DRewardList [i] ["item_type"]) {
								case "1":
										switch (DRewardList [i] ["item_id"]) {
								case "1":
										reward_icon = "icon_coin_04";
										break;
								case "2":
										reward_icon = "icon_star_04";
										break;
								case "8":
										reward_icon = "icon_coin_one";
										break;
										}
										break;
								case "2":
										if (DRewardList [i] ["item_id"] == "140") {
												reward_icon = "icon_water_01";
										} else {
												reward_icon = "icon_coin_one";
										}
										break;
								}

								tk2dBaseSprite tempSprite = tempObj.transform.FindChild ("item_icon").GetComponent<tk2dBaseSprite> ();
								tempSprite.SetSprite (reward_icon);

								// Days before today get the "aready" event: with DDayCount 3,
								// slots 0 and 1 are marked.
								if (i < (Memory.Instance.DDayCount - 1)) {
										tempObj.transform.FindChild ("check").GetComponent<PlayMakerFSM> ().Fsm.Event ("aready");
								}
						}
				}
		}
	

		private void GetRewardItem ()
		{
				GameObject.Find ("soundControl").GetComponent<System_Sound> ().PlaySE_ID (2);

				// Today's slot gets the "get" event and the OK button is hidden.
				GameObject tempObj = grid.transform.GetChild (Memory.Instance.DDayCount - 1).gameObject;
				tempObj.transform.FindChild ("check").GetComponent<PlayMakerFSM> ().Fsm.Event ("get");
				ok_btn.SetActive (false);
		}
	
		private void SetDailyReward ()
		{
				GameObject.Find ("mainControl").GetComponent<Main_Control> ().ShowLoading ();
 
				string connectUrl = Memory.Instance.serverUrl + "/ajax_AcquireDailyReward.aspx";	
				Dictionary<string,string> connectValue = new Dictionary<string, string> ();
				connectValue.Add ("user_key", Memory.Instance.userkey);
				connectValue.Add ("uuid", Memory.Instance.uuid);
				connectValue.Add ("reward_day", Memory.Instance.DDayCount.ToString());
				// Today's entry supplies the item id, type and count sent with the day.
				connectValue.Add ("item_id", DRewardList [Memory.Instance.DDayCount - 1] ["item_id"].ToString());
				connectValue.Add ("item_type", DRewardList [Memory.Instance.DDayCount - 1] ["item_type"].ToString());
				connectValue.Add ("item_count", DRewardList [Memory.Instance.DDayCount - 1] ["item_count"].ToString());
                
				// On day 7 the request asks for the consecutive play day to be reset; days 1 to 6
				// send 0.
				if (Memory.Instance.DDayCount == 7) {
						connectValue.Add ("reset_consecutive_play_day", "1");
				} else {
						connectValue.Add ("reset_consecutive_play_day", "0");
				}

				UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured <AcquireDailyRewardResult> (connectUrl, connectValue, DailyResultComplete, Fail_connect);
		}
	
		private void Fail_connect (int result, string message)
		{
				GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
				GameObject.Find ("mainControl").GetComponent<Main_Control> ().Alert (msystem.TextLoad (38), msystem.TextLoad (3), 0, "");
				// A failed connection closes the window as well, so the claim is not retried from
				// here.
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Close_DailyReward ();
		}
	
		private void DailyResultComplete (AcquireDailyRewardResult result)
		{
				// Result 0 is success; any other value ends the same way as a failed connection.
				if (result.result == 0) {
						
						//REWARD_ITEM:
						//1*골드
						//2*스타
						//8*다이아
						//140*비타민
						//ITEM_COUNT

						if (result.item_type == (int)GlobalConsts.ItemType.UserData) {
								// User-data rewards change user values and refresh the top bar;
								// any other type goes to the item counts.
								msystem.ChangeUserData (result.item_id, result.item_count, true);
								GameObject.Find ("main_top").GetComponent<Menu_Top> ().ShowUserInfo ();
						} else {
								msystem.ChangeItemCount (result.item_id, true, result.item_count);
						}
						string reward = string.Empty;
						string reward_name = string.Empty;

						// Message building: text 85 gets the reward day for /d, then the reward
						// name for /t and the count for /c.
						reward = msystem.TextLoad (85).Replace ("/d", result.reward_day.ToString());

						// Type "1" picks the name by item id 1, 2 or 8; type "2" always uses text
						// 90, whatever the id.
						switch (result.item_type.ToString()) {
						case "1":
								switch (result.item_id.ToString()) {
								case "1":
										reward_name = msystem.TextLoad (87);
										break;
								case "2":
										reward_name = msystem.TextLoad (88);
										break;
								case "8":
										reward_name = msystem.TextLoad (89);
										break;
								}
								break;
						case "2":
								reward_name = msystem.TextLoad (90);
								break;
						}

						reward = reward.Replace ("/t", reward_name);
						reward = reward.Replace ("/c", result.item_count.ToString());


						// DRewardRecv is set to 1 only here, after a successful claim.
						Memory.Instance.DRewardRecv = 1;
						GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
						GameObject.Find ("mainControl").GetComponent<Main_Control> ().MsgBox (reward, msystem.TextLoad (3), 0, "");
						GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Close_DailyReward ();
				} else {
						GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
						GameObject.Find ("mainControl").GetComponent<Main_Control> ().Alert (msystem.TextLoad (38), msystem.TextLoad (3), 0, "");
						GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Close_DailyReward ();
				}
		}
	
}
