/*
 * Shows a popup for combining one material into a randomly picked result. ShowMaterialCombine
 * loads the material's row from db_combine_mate_list, fills in the name, icon, price and possible
 * results, and opens the window through the PlayMakerFSM. Confirming checks the owned count and
 * funds, picks the reward into setRewardMate, and sends the spend and the reward to the server. On
 * success the local material, money and star values are updated, the new item popup and the
 * combine inventory are refreshed, and the window closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class combine_mate_combine : MonoBehaviour
{
	public tk2dBaseSprite Sprite_Icon;
	public tk2dBaseSprite Sprite_Price_Type;
	
	public SysFontText Text_Info;
	public SysFontText Text_Info2;
	public SysFontText Text_Name;
	public tk2dTextMesh Text_Price;
	public tk2dTextMesh Text_Have_Count;

	public UIGrid Grid_Result;
	
	/// <summary>
	/// Row of the material being combined. Every later method reads it, so ShowMaterialCombine must
	/// run first.
	/// </summary>
	public Dictionary<string,string> getDB;
	
	/// <summary>
	/// Reward picked by GetRewardMaterial: index 0 holds the material id and index 1 the count,
	/// both as text.
	/// </summary>
	public string[] setRewardMate = new string[2];

	//============================================================================================================

	public void ShowMaterialCombine(string material_id)
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		
		// Takes the first matching row, so the lookup must return a row at key 0.
		getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list","id",material_id)[0];
		Text_Name.Text = getDB["name"];
		Sprite_Icon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["icon"]);
		Sprite_Price_Type.SetSprite(msystem.GetIconFromPriceType(getDB["price_type"]));
		Text_Price.text = getDB["price_value"];
		Text_Info.Text = string.Format(msystem.TextLoad(372),getDB["combine_cnt"]);
		
		// A result_text of "-" hides the second info line.
		if(getDB["result_text"] == "-")
			Text_Info2.gameObject.SetActive(false);
		else
			Text_Info2.Text = getDB["result_text"];

		UpdateContent();
		
		// The window opens only after its contents are filled.
		GetComponent<PlayMakerFSM> ().Fsm.Event("show_win");
	}

	void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);

		GetComponent<PlayMakerFSM> ().Fsm.Event("close_win");
	}

	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}

	//===========================================================================================================
	
	void UpdateContent()
	{
		Dictionary<int,Dictionary<string,string>> mateDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_result","key",getDB["result_random_key"]);
		
		int icon_count = 0;
		// Fills one grid child per result row, in order. Children beyond the row count are
		// destroyed rather than hidden.
		for (int i = 0; i < Grid_Result.transform.childCount; i++) 
		{
			GameObject t_obj = Grid_Result.transform.GetChild(i).gameObject;
			
			if(i < mateDB.Count)
			{
				// 갯수
				t_obj.transform.FindChild("count").GetComponent<tk2dTextMesh>().text = mateDB[i]["mate_count"];
				
				// 아이콘
				tk2dBaseSprite temp_Sprite = t_obj.transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
				temp_Sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_list","icon",mateDB[i]["mate_id"]));
				
				icon_count++;
			}
			else
				Destroy(t_obj);
		}
		
		// Shifts the grid left by 40 for each icon after the first: 3 icons give -80 and 1 icon
		// gives 0.
		float reset_pos = (icon_count - 1) * -40;
		Grid_Result.transform.localPosition = new Vector3(reset_pos,-90,-1);
		
		
		
		Text_Have_Count.text = string.Format("{0} / {1}",Memory.Instance.MaterialData.Get(getDB["id"].ToInt()),getDB["combine_cnt"]);
		// An owned count below combine_cnt turns the text red, as with 2 / 5.
		if(Memory.Instance.MaterialData.Get(getDB["id"].ToInt()) < getDB["combine_cnt"].ToInt())
			Text_Have_Count.color = msystem.SetColor(255, 30, 35);


		Text_Price.text = getDB["price_value"];
	}
	
	// 재료 합성
	void ConfirmCombineItem()
	{
		// The owned count is checked before funds, so a player short of both sees the material
		// alert. Funds are read at the price_type index of the user data.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		
		// 지금합성을 할수 있는지 체크
		if(Memory.Instance.MaterialData.Get(getDB["id"].ToInt()) < getDB["combine_cnt"].ToInt())
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(375),msystem.TextLoad(3),0,string.Empty);
		else if(msystem.LoadUserData()[getDB["price_type"].ToInt()] >= getDB["price_value"].ToInt())
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			
			// The reward must be picked before AcquireMaterialForMaterial, which sends
			// setRewardMate.
			GetRewardMaterial(getDB["result_random_key"]);
			
			AcquireMaterialForMaterial();
		}
		else
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(getDB["price_type"].ToInt() + 30),msystem.TextLoad(3),getDB["price_type"].ToInt());
	}
	
	//========================================================================================================

	void GetRewardMaterial(string keyValue)
	{
		// Copies each result row's id and prob into parallel arrays in row order. The id from
		// ProbCalc2.GetNext selects the row whose mate_id and mate_count go into setRewardMate.
		Dictionary<int,Dictionary<string,string>> mateDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_result","key",keyValue);
		string[] id_list = new string[mateDB.Count];
		int[] prob_list = new int[mateDB.Count];

		for (int i = 0; i < mateDB.Count; i++)
		{
			id_list[i] = mateDB[i]["id"];
			prob_list[i] = mateDB[i]["prob"].ToInt();
		}
		ProbCalc2 t_pb = new ProbCalc2(id_list, prob_list);

		string calc_id = t_pb.GetNext();
		setRewardMate[0] = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_result","mate_id",calc_id);
		setRewardMate[1] = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_result","mate_count",calc_id);
	}

	void Fail_Connect(int result, string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38),msystem.TextLoad(3),0,string.Empty);
	}
	
	void AcquireMaterialForMaterial()
	{
		var url = Memory.Instance.serverUrl + "/ajax_AcquireMaterialForMaterial.aspx";
		var form = new Dictionary<string, string>();
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("current_use_material_count", Memory.Instance.MaterialData.Get(getDB["id"].ToInt()).ToString());
		form.Add("use_material_table_key", Memory.Instance.MaterialData.GetTableKey(getDB["id"].ToInt()).ToString());
		form.Add("use_material_id", getDB["id"]);
		form.Add("use_material_count", getDB["combine_cnt"]);
		form.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(setRewardMate[0].ToInt()).ToString());
		form.Add("material_id", setRewardMate[0]);
		form.Add("material_count", setRewardMate[1]);
		form.Add("current_money", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString());
		form.Add("current_star", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString());

		// price_type "1" charges money, and any other type charges stars.
		if(getDB["price_type"] == "1")
		{
			form.Add("money", getDB["price_value"]);
			form.Add("star", 0.ToString());
		}
		else
		{
			form.Add("money", 0.ToString());
			form.Add("star", getDB["price_value"]);
		}
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AcquireMaterialForMaterialResult>(url, form, this.AcquireMaterialForMaterial_complete, Fail_Connect); 
	}
	
	void AcquireMaterialForMaterial_complete(AcquireMaterialForMaterialResult result)
	{
		// A result of 0 is success. Anything else closes the loading and shows the connection
		// alert.
		if (result.result == 0)
		{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			// 사용한 재료 갯수 변경
			Memory.Instance.MaterialData.Inc(result.use_material_id,result.use_material_count * -1);

			// 획득한 재료 갯수 변경
			Memory.Instance.MaterialData.Inc(result.material_id, result.material_count);

			// Money and star are set to the server's returned values.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money,false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star,false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();

			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("material",result.material_id.ToString(),result.material_count.ToString());
			// The inventory is found by its instance name, Combine_Inven(Clone), so that object
			// must exist in the scene.
			GameObject.Find("Combine_Inven(Clone)").GetComponent<combine_inven>().ShowMaterialInven();

			CloseWin();
		}
		else
		{
			// Fail
			Fail_Connect(0,"0");
		}
	}
}
