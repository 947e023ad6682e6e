/*
 * Runs the sell dialog for one combine material: it reads the material's row from
 * db_combine_mate_list, lets the player step a sell count between zero and the number owned, and
 * shows the count and total price. Confirming with a positive count posts the sale to the server;
 * on success the owned count, money, top bar and material inventory are refreshed and the dialog
 * closes through its PlayMaker close_win event. ShowMaterialSell has to run first, since every
 * other method reads getDB.
 */
using System.Collections.Generic;
using UnityEngine;
using OwlCodeExtensions;

public class combine_mate_sell : MonoBehaviour
{
	public tk2dBaseSprite Sprite_Icon;
	public SysFontText Text_Name;
	public tk2dTextMesh Text_Price;
	public tk2dTextMesh Text_Have_Count;
	
	private string set_mate_id;
	private int set_sell_count;
	
	/// <summary>
	/// Row of the material being sold; set by ShowMaterialSell and read by every later step.
	/// </summary>
	private Dictionary<string, string> getDB;
	
	public void ShowMaterialSell(string material_id){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);		
		getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "id", material_id)[0];
		
		// The count restarts at zero each time the dialog opens.
		set_sell_count = 0;
		// 기본 기판 적용
		Text_Name.Text = getDB["name"];
		Sprite_Icon.SetSprite((Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData), getDB["icon"]);
		// 적용
		UpdateContent();
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	private void CloseWin(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	private void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
	
	private void ITEM_SELL_ADD(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		set_sell_count++;
		// The owned count is read from MaterialData on every tap, so with 4 owned a fifth tap
		// leaves the count at 4.
		if(set_sell_count >= Memory.Instance.MaterialData.Get(getDB["id"].ToInt())){
			set_sell_count = Memory.Instance.MaterialData.Get(getDB["id"].ToInt());
		}
		UpdateContent();
	}

	private void ITEM_SELL_REMOVE(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		set_sell_count--;
		// Floored at zero, so the count never goes negative.
		if(set_sell_count < 0){
			set_sell_count = 0;
		}
		UpdateContent();
	}
	
	private void UpdateContent(){
		// The price is count times sell_price: 3 pieces at 50 give 150.
		Text_Have_Count.text = string.Format("{0} / {1}",set_sell_count, Memory.Instance.MaterialData.Get(getDB["id"].ToInt()));
		Text_Price.text = (set_sell_count * getDB["sell_price"].ToInt()).ToString();
	}
	
	private void ConfirmSellItem(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		// A zero count never reaches the server; an alert is shown instead.
		if(set_sell_count > 0){
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			SellMaterialConnect();
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(370), msystem.TextLoad(3), 0 , "");	
		}
	}
	
	/// <summary>
	/// Also used for a rejected sale, where result and message are ignored.
	/// </summary>
	private void Fail_Connect(int result, string message){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0 , "");
	}
		
	private void SellMaterialConnect(){
		string connectUrl = Memory.Instance.serverUrl + "/ajax_SellMaterial.aspx";	
		Dictionary<string,string> connectValue = new Dictionary<string, string>();
		
		connectValue.Add("user_key",Memory.Instance.userkey);
		connectValue.Add("uuid",Memory.Instance.uuid);
		// Besides the id and sell count, the request carries the owned count, the table key and
		// the total money computed the same way as the shown price.
		connectValue.Add("current_use_material_count",Memory.Instance.MaterialData.Get(getDB["id"].ToInt()).ToString());
		connectValue.Add("use_material_table_key",Memory.Instance.MaterialData.GetTableKey(getDB["id"].ToInt()).ToString());
		connectValue.Add("use_material_id",getDB["id"]);
		connectValue.Add("use_material_count",set_sell_count.ToString());
		connectValue.Add("money",((set_sell_count * getDB["sell_price"].ToInt())).ToString());
	
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured <SellMaterialResult> (connectUrl, connectValue, SellMaterialConnect_complete, Fail_Connect);
		
	}
	
	private void SellMaterialConnect_complete(SellMaterialResult result){
		if (result.result == 0)
		{
			
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

			// The owned count drops by the server's material_count rather than by the local count.
			Memory.Instance.MaterialData.Inc (result.material_id, result.material_count * -1);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money,result.money,true);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(373), result.material_count), msystem.TextLoad(3), 0 , "");
			// The inventory is found by its instantiated name, so it has to exist as
			// Combine_Inven(Clone) for this refresh.
			GameObject.Find("Combine_Inven(Clone)").GetComponent<combine_inven>().ShowMaterialInven();
			CloseWin ();
		}else{
			Fail_Connect (0, "0");
		}
	}
}
