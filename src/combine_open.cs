/*
 * Checks whether the combine system may be unlocked and, when the player asks, unlocks it through
 * the server. CheckOpenCondition shows the price from settings and shows the open button only once
 * enough illustrations are owned. The unlock is posted as a new cool-time entry with id 4; on
 * success the cool time is saved, money and star are updated, and combine_main on the same
 * GameObject shows the combine screen.
 */
using System.Collections.Generic;
using UnityEngine;
using OwlCodeExtensions;

public class combine_open : MonoBehaviour {

	public GameObject Btn_OpenBtn;
	public tk2dBaseSprite Open_Price_Type;
	public tk2dTextMesh Open_Price_Value;
	
	public void CheckOpenCondition(){
		Open_Price_Type.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("combine_open_price_type")));
		Open_Price_Value.text = msystem.SettingLoad("combine_open_price_value");
		// Example: with combine_open_illust at 10, owning 10 or more shows the button and owning 9
		// hides it.
		if(msystem.GetIllustHaveCount() >= msystem.SettingLoad("combine_open_illust").ToInt()){
			Btn_OpenBtn.SetActive(true);
		}else{
			Btn_OpenBtn.SetActive(false);
		}
	}
	
	private void OpenCombineSystem(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		List<string> combineSetPrice = new List<string>();
		combineSetPrice.Add(msystem.SettingLoad("combine_open_price_type"));
		combineSetPrice.Add(msystem.SettingLoad("combine_open_price_value"));
		ConfirmCombineSystemOpen(combineSetPrice);
	}
	
	private void CancelCombineSystemOpen(){
		Debug.Log("Confirm Cancel...");
	}
	
	private void ConfirmCombineSystemOpen(List<string> setPriceList){
		Debug.Log("ConfirmCombineSystemOpen");
		// The loading indicator is closed by the success path.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		SetCombineCooltime();
	}
	
	// Set Cooltime
	private void SetCombineCooltime(){
		string connectUrl = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";	
		
		Dictionary<string,string> connectValue = new Dictionary<string, string>();
		
		connectValue.Add("user_key",Memory.Instance.userkey);
		connectValue.Add("uuid",Memory.Instance.uuid);
		connectValue.Add("id","4");
		connectValue.Add("item_id", "0");
		// Price type "1" charges money and any other type charges star; the currency not used is
		// sent as 0.
		if(msystem.SettingLoad("combine_open_price_type") == "1"){
			connectValue.Add("star", "0");
			connectValue.Add("money", msystem.SettingLoad("combine_open_price_value"));
		}else{
			connectValue.Add("star", msystem.SettingLoad("combine_open_price_value"));
			connectValue.Add("money", "0");
		}

		connectValue.Add("endtime","0"); // ENDTIME이 0이면 바로

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured <AddNewCoolTimeResult> (connectUrl , connectValue, SetCombineCoolTimeAccept, Fail_SetCoolTime);
	}
	
	private void Fail_SetCoolTime(int result, string msg){
		// A failure hands control back to combine_main, which rechecks the cool time.
		GetComponent<combine_main>().CheckCoolTime();
	}
	
	private void SetCombineCoolTimeAccept(AddNewCoolTimeResult result){
		Debug.Log(string.Format("result:{0}", result.is_success));

		if (result.is_success)
		{
			// The cool time is stored with both time fields as "0" and the item id from the
			// server.
			msystem.SaveCoolTimeFromServer(result.id,"0","0",result.item_id.ToString());

			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money,result.money,false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star,result.star,false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(11);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(354), msystem.TextLoad(3), 0, "");
			GetComponent<combine_main>().ShowCombineMain();
		}else{
			Fail_SetCoolTime (0, "error");
		}
	}
}
