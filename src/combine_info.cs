/*
 * Shows one combine recipe from db_combine_mand_list: the result mandrake, the required mandrake's
 * icon, the description, and up to three materials with held and needed counts. It then submits
 * the combine to the server. ShowCombineInfo must run first because it fills getDB and the price
 * fields that CombineMandrake and CombineMandrakeProcess read. On result 0, CombineMandrakeResult
 * applies the returned money, star and material use, refreshes other panels and closes. Any other
 * result, and a connection failure, go to Fail_Connect.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class combine_info : MonoBehaviour {

	public GameObject[] Slot_Mate = new GameObject[3];
	public GameObject Button_Combine;

	public tk2dBaseSprite Price_Icon;
	public tk2dTextMesh Price_Value;
	public SysFontText Result_Mand_title;
	public SysFontText Result_Mand_name;
	public tk2dBaseSprite Condition_Mand_icon;
	public SysFontText Result_text;

	private Dictionary<string, string> getDB;
	/// <summary>
	/// Becomes false when any material's held count is below its needed count, and then the combine
	/// button is hidden.
	/// </summary>
	private bool process_ok;
	/// <summary>
	/// Used as an index into LoadUserData, and with 30 added as a TextLoad id for the shop prompt.
	/// </summary>
	private int set_price_type;
	private int set_price_value;

	public void ShowCombineInfo(string item_id)
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);		
		
		getDB = OwlDataAssetManager.Instance.FindData("db_combine_mand_list", "id", item_id)[0];
		
		set_price_type = getDB["price_type"].ToInt();
		set_price_value = getDB["price_value"].ToInt();
		
		Dictionary<string, string> resultDB = OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "id", getDB["result_id"])[0];

		Result_Mand_title.Text = resultDB["category_name"];
		Result_Mand_name.Text = string.Format("{0} {1}", resultDB["character_title"], resultDB["character_name"]);

		// A required mandrake of mand_type "2" takes its sprite from the mix icon collection;
		// every other type uses the mand collection.
		if (getDB["mand_type"] == "2")
		{
			Condition_Mand_icon.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData ,msystem.GetMandrakeData(getDB["mand_type"], getDB["mand_id"])["sprite"]);
		}
		else {
			Condition_Mand_icon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData ,msystem.GetMandrakeData(getDB["mand_type"], getDB["mand_id"])["sprite"]);
		}

		// "/n" in the description text becomes a real line break.
		Result_text.Text = getDB["dis"].Replace("/n", System.Environment.NewLine);

		process_ok = true;
		// Slot i reads the mate{i+1}_id and mate{i+1}_cnt columns, and an id of "-" hides the
		// slot. Example: 2 held against 3 needed shows "2 / 3" in red and clears process_ok.
		for (int i = 0; i < 3; i++) 
		{
			if (getDB[string.Format("mate{0}_id", i + 1)] == "-")
			{
				Slot_Mate[i].SetActive(false);
			}
			else {
				int tCount = Memory.Instance.MaterialData.Get(getDB[string.Format("mate{0}_id", i + 1)].ToInt());
				int nCount = getDB[string.Format("mate{0}_cnt", i + 1)].ToInt();
				
				Slot_Mate[i].transform.FindChild ("need_cnt").GetComponent<tk2dTextMesh>().text = string.Format("{0} / {1}", tCount, nCount);							
				Slot_Mate[i].transform.FindChild ("need_item_name").GetComponent<SysFontText>().Text = OwlDataAssetManager.Instance.GetDataById("db_combine_mate_list", "name", getDB[string.Format("mate{0}_id", i + 1)]);				
				Slot_Mate[i].GetComponent<tk2dBaseSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, OwlDataAssetManager.Instance.GetDataById("db_combine_mate_list", "icon", getDB[string.Format("mate{0}_id", i + 1)]));
				
				if (tCount < nCount) {
					Slot_Mate[i].transform.FindChild ("need_cnt").GetComponent<tk2dTextMesh>().color = msystem.SetColor(255, 30, 35);
					process_ok = false;
				}
			}
		}

		//재료 부족 버튼 비활성화
		if (process_ok == false)
		{
			// The price is filled in only when every material is sufficient.
			Button_Combine.SetActive(false);
		}
		else {
			Price_Icon.SetSprite(msystem.GetIconFromPriceType(getDB["price_type"]));
			Price_Value.text = getDB["price_value"];			
		}

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win"); //(화면 내려가기)
	}
	//창 닫기
	void CloseWin() 
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win"); //(화면 내려가기)
	}
	//물리버튼 무력화
	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}

	//만드레이크 조합
	void CombineMandrake()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		// If the user's amount for the price type covers the price, the loading screen is shown
		// and the request is sent. Otherwise GoShop is opened for that type.
		if (msystem.LoadUserData () [set_price_type] >= set_price_value) {
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().ShowLoading ();
			CombineMandrakeProcess();
		}
		else {
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().GoShop (msystem.TextLoad (set_price_type + 30), msystem.TextLoad (3), set_price_type);
		}
	}
	//완성한 만드라고어
	private void CombineMandrakeProcess()
	{
		Debug.Log("CombineMandrakeProcess");
		string url = Memory.Instance.serverUrl + "/ajax_CompositeMandrake.aspx";
		
		Dictionary<string, string> values = new Dictionary<string, string>();
		values.Add("user_key", Memory.Instance.userkey); 
		values.Add("uuid", Memory.Instance.uuid); 
		// Each of the three slots sends a table key, the id, the needed count and the currently
		// held count; a "-" slot sends "0" for all four.
		for (int i = 1; i <= 3; i++)
		{
			if (getDB[string.Format("mate{0}_id", i)] != "-") 
			{	
				values.Add(string.Format("use{0}_material_table_key", i), Memory.Instance.MaterialData.GetTableKey(getDB[string.Format("mate{0}_id", i)].ToInt()).ToString());
				values.Add(string.Format("use{0}_material_id", i), getDB[string.Format("mate{0}_id", i)]); 
				values.Add(string.Format("use{0}_material_count", i), getDB[string.Format("mate{0}_cnt", i)]); 
				values.Add(string.Format("current_use{0}_material_count", i), Memory.Instance.MaterialData.Get(getDB[string.Format("mate{0}_id", i)].ToInt()).ToString()); 				
			}
			else {
				values.Add(string.Format("use{0}_material_table_key", i), "0"); 
				values.Add(string.Format("use{0}_material_id", i), "0"); 
				values.Add(string.Format("use{0}_material_count", i), "0");
				values.Add(string.Format("current_use{0}_material_count", i), "0"); 
			}
		}
			
		values.Add("current_star", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString());
		values.Add("current_money", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString());

		// Price type "1" sends the price as money with star "0"; any other type sends it as star
		// with money "0".
		if (getDB["price_type"] == "1")
		{
			values.Add("star", "0");
			values.Add("money", getDB["price_value"]);
		}
		else {
			values.Add("star", getDB["price_value"]);
			values.Add("money", "0");
		}
		values.Add("mandrake_composite_id", getDB["result_id"]);
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<CompositeMandrakeResult>(url, values, CombineMandrakeResult, Fail_Connect);
	}
	void Fail_Connect (int result, string message)
	{
		// result and message are not used; every failure closes the loading screen and shows the
		// same alert.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();		
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty); //연결 실패
	}
	void CombineMandrakeResult(CompositeMandrakeResult result)
	{
		// Only result 0 counts as success; any other value is handled like a connection failure.
		if (result.result == 0) 
		{
			msystem.SaveMandrake3(result.mandrake_composite_id, 1); //최초 수집 처리
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);   //불변
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);  //스타
			
			// Materials are reduced by the counts the server returns, and only for ids above 0,
			// which skips the "0" placeholders sent for empty slots.
			if (result.use1_material_id > 0) {
				Memory.Instance.MaterialData.Inc(result.use1_material_id, result.use1_material_count * -1);		
			}
			if (result.use2_material_id > 0) {
				Memory.Instance.MaterialData.Inc(result.use2_material_id, result.use2_material_count * -1);		
			}
			if (result.use3_material_id > 0) {
				Memory.Instance.MaterialData.Inc(result.use3_material_id, result.use3_material_count * -1);		
			}
			
			// After the local data is updated, the top bar is refreshed, the new-find panel is
			// opened, the combine main panel is redrawn and this window closes.
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading(); //로딩제거			
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(); //상단정보갱신
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFind(2, result.mandrake_composite_id , 0);
			GameObject.Find("Combine_Panel(Clone)").GetComponent<combine_main>().ShowCombineMain();
			CloseWin();
		}
		else {
			Fail_Connect(0, "error");
		}
	}	
}
