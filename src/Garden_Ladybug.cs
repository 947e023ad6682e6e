/*
 * Runs a garden bug that shows up only when its server cooldown has run out and a random roll
 * against a configured percentage passes, then wanders between random points and pays out coins or
 * stars when touched. BugType selects everything that differs between the two bugs: 0 is the small
 * bug and 1 the big one, which changes the settings keys, the cooldown slot, the touch sound and
 * the reward request. SetPos, SetMovePos and Touched steer the PlayMakerFSM on the same object by
 * sending it the events back, next, hide and kill. bug_active is set only when the bug appears and
 * is cleared on the first touch, so one appearance yields at most one reward request. A successful
 * response applies the reward locally, stores the new cooldown and hides the bug.
 */
using System;
using UnityEngine;
using OwlCodeExtensions;

public class Garden_Ladybug : MonoBehaviour {

	public int BugType;
	public GameObject Fx_Show;
	public GameObject Fx_Kill;
	
	private bool bug_active;
	private System.DateTime finishTime;
	private System.TimeSpan cTime;
	private int get_coin_type;

	void Start () {
		// A setting value of exactly "0" removes the bug from the scene for good, and any other
		// value keeps it.
		if(BugType == 0){
			if(msystem.SettingLoad("ladybug_small_using") == "0")
				Destroy(this.gameObject);
		}else{
			if(msystem.SettingLoad("ladybug_big_using") == "0")
				Destroy(this.gameObject);
		}
		bug_active = false;
	}
	
	/// <summary>
	/// The cooldown slot is GainMoney plus BugType, so the small and big bugs read adjacent slots.
	/// Element 2 of the record is parsed as the finish time. The result is the number of seconds
	/// left: a finish of 10:00:30 read at 10:00:00 gives 30, and any finish already in the past
	/// gives a negative number.
	/// </summary>
	double CheckCoolTime() {
		string[] get_cooltime;
		get_cooltime = msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.GainMoney+BugType);
		finishTime = System.DateTime.Parse(get_cooltime[2]);
		cTime = finishTime - System.DateTime.Now;
		return cTime.TotalSeconds;
	}
	
	void ShowSpider() {
		// The effect is placed one unit lower on z than the bug, keeping its x and y.
		Instantiate(Fx_Show,new Vector3(transform.position.x,transform.position.y,transform.position.z-1),Quaternion.identity);
	}
	
	void HideSpider() {
		GetComponent<PlayMakerFSM>().Fsm.Event("hide");
	}
	
	
	void SetPos() {
		// The bug can appear only after its cooldown has passed. Otherwise it returns straight to
		// its idle state through "back".
		if(CheckCoolTime() < 0) {
			if(BugType == 1) {
				// The integer Random.Range excludes its upper bound, so it yields 1 to 9999. A
				// setting of 25 passes for rolls below 2500, which is 2499 of 9999 rolls or about
				// 25%. A setting of 100 always passes.
				if(UnityEngine.Random.Range(1, 10000) < msystem.SettingLoad("ladybug_big_view_prob").ToInt() * 100) {
					bug_active = true;
					GetPos();
				}else{
					bug_active = false;
					GetComponent<PlayMakerFSM>().Fsm.Event("back");
				}
			}else if(BugType == 0) {
				// This check works the same way as the big bug's, but reads the small bug's
				// probability setting.
				if(UnityEngine.Random.Range(1, 10000) < msystem.SettingLoad("ladybug_small_view_prob").ToInt() * 100) {
					bug_active = true;
					GetPos();
				}else{
					bug_active = false;
					GetComponent<PlayMakerFSM>().Fsm.Event("back");
				}
			}
		} else {
			bug_active = false;
			GetComponent<PlayMakerFSM>().Fsm.Event("back");
		}
	}
	
	void GetPos() {
		// The start point is picked inside x from -300 to 300 and y from -380 to 420, with the
		// range ends measured in the same units as transform.localPosition.
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmFloat("pos_x").Value = UnityEngine.Random.Range(-300f, 300f);
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmFloat("pos_y").Value = UnityEngine.Random.Range(-380f, 420f);
		GetMovePos();
		GetComponent<PlayMakerFSM>().Fsm.Event("next");
	}
	
	void GetMovePos() {
		float x;
		float y;
		Vector3 pos;
		x = UnityEngine.Random.Range(-300f, 300f);
		y = UnityEngine.Random.Range(-380f, 420f);
		pos = new Vector3(x,y, transform.localPosition.z);
		// The target keeps the bug's current local z, so only x and y change on screen.
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmVector3("pos_f").Value = pos;	
	}
	
	void SetMovePos() {
	
		GetMovePos();
		// Random.Range(1, 100) yields 1 to 99, so the roll passes 49 times in 99, about 49.5%, and
		// only the big bug can leave this way. Leaving sets an off-screen target and fires hide.
		// Otherwise a fresh random target is followed with next.
		if(UnityEngine.Random.Range(1, 100) < 50 && BugType == 1){
			MoveOutPos();
			GetComponent<PlayMakerFSM>().Fsm.Event("hide");
		}else {
			GetComponent<PlayMakerFSM>().Fsm.Event("next");
		}
	}
	
	void MoveOutPos() {
		Vector3 pos;
		// The exit point is x 0 and y 650, above the 420 top of the wander range.
		pos = new Vector3(0,650, transform.localPosition.z);
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmVector3("pos_f").Value = pos;	
	}
	void Touched() {
		// The flag is cleared before anything else, so touches that arrive while the request is
		// pending do nothing.
		if(bug_active) {
			bug_active = false;
			// The small bug plays sound 17 and the big bug plays sound 18.
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(17 + BugType);
			Fx_Kill.particleEmitter.Emit();
			GetComponent<PlayMakerFSM>().Fsm.Event("kill");
			if( BugType == 0) {
				// The small bug always asks for coins, using id 10 and an endtime of 30. The coin
				// amount comes from settings.
				Veltalor.NetworksUtility.QueryToServer<GainMoneyForCoolTimeResult> (
					"ajax_GainMoneyForCoolTime.aspx",
					new HttpRequester_ForStructure.Response_Success_Function<GainMoneyForCoolTimeResult>(SaveCoinCompleteCoin),
					new HttpRequester_ForStructure.Response_Error_Function(Fail_SaveCoin),
					new string[] {
						"user_key", Memory.Instance.userkey,
						"uuid", Memory.Instance.uuid,
						"id", "10",
						"item_id", "1",
						"gain_money", msystem.SettingLoad("ladybug_small_get_coin"),
						"endtime", "30"
					}
				);
			}else if( UnityEngine.Random.Range(1, 10000) < msystem.SettingLoad("ladybug_big_get_star_prob").ToInt() * 100) {
				// A value of 1 marks a star payout. SaveCoinCompleteStar passes it to Fx_Money to
				// choose the effect.
				get_coin_type = 1;
				Veltalor.NetworksUtility.QueryToServer<GainStarForCoolTimeResult> (
					"ajax_GainStarForCoolTime.aspx",
					new HttpRequester_ForStructure.Response_Success_Function<GainStarForCoolTimeResult>(SaveCoinCompleteStar),
					new HttpRequester_ForStructure.Response_Error_Function(Fail_SaveCoin),
					new string[] {
						"user_key", Memory.Instance.userkey,
						"uuid", Memory.Instance.uuid,
						"id", "11",
						"item_id", "1",
						"gain_money", "0",
						"gain_star", msystem.SettingLoad("ladybug_big_get_star"),
						"endtime", "300"
					}
				);
			}else{
				// A value of 0 marks a coin payout from the big bug. The request goes to the same
				// star endpoint with gain_star set to "0".
				get_coin_type = 0;
				Veltalor.NetworksUtility.QueryToServer<GainStarForCoolTimeResult> (
					"ajax_GainStarForCoolTime.aspx",
					new HttpRequester_ForStructure.Response_Success_Function<GainStarForCoolTimeResult>(SaveCoinCompleteStar),
					new HttpRequester_ForStructure.Response_Error_Function(Fail_SaveCoin),
					new string[] {
						"user_key", Memory.Instance.userkey,
						"uuid", Memory.Instance.uuid,
						"id", "11",
						"item_id", "1",
						"gain_money", msystem.SettingLoad("ladybug_big_get_coin"),
						"gain_star", "0",
						"endtime", "300"
					}
				);
			}
		}
	}
	/// <summary>
	/// On failure the bug shows an alert and shrinks to zero scale instead of being destroyed.
	/// bug_active stays false until SetPos makes the bug active again.
	/// </summary>
	void Fail_SaveCoin(int result, string msg) {
		GameObject.Find ("mainControl").GetComponent<Main_Control>().Alert(
			msystem.TextLoad(38),
			msystem.TextLoad(3),
			0);
		transform.localScale = new Vector3(0, 0, 0);
	}
	/// <summary>
	/// A result of 0 counts as success, and any other code is handled by Fail_SaveCoin. On success
	/// the record the server returns, including its endtime, is stored as this bug's new cooldown.
	/// </summary>
	void SaveCoinCompleteCoin(GainMoneyForCoolTimeResult result) {
		if(result.result == 0) {
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.gain_money, true);
			msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(16);
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Money(new Vector3(transform.position.x, transform.position.y, 95), 0);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			HideSpider();
		} else {
			Fail_SaveCoin(0, "error");
		}
	}	
	void SaveCoinCompleteStar(GainStarForCoolTimeResult result) {
		if(result.result == 0) {
			// The money and star amounts the server returns are both applied. The amount that was
			// not requested comes back as whatever the server sends for it.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.gain_money, true);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.gain_star, true);
			msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(16);
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Money(new Vector3(transform.position.x, transform.position.y, 95), get_coin_type);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			HideSpider();
		} else {
			Fail_SaveCoin(0, "error");
		}
	}
}
