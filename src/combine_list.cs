/*
 * Lists the db_combine_mand_list recipes whose get column is "1" in a fixed grid and sets each
 * slot's combine_list_slot flags. An owned result gets have_check and mand_id and no state icon.
 * Otherwise CheckComineListState decides the slot: a missing required mandrake shows an empty
 * sprite and disables touch, short materials show UI_mate_icon_1, and enough materials show
 * UI_mate_icon_2.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class combine_list : MonoBehaviour {
	public UIGrid List_Grid;
	public SysFontText List_Count;
	private Dictionary<int, Dictionary<string, string>> getDB = new Dictionary<int, Dictionary<string, string>>();
	
	public void ShowCombineList()
	{
		getDB = OwlDataAssetManager.Instance.FindData("db_combine_mand_list", "get", "1");
		List_Count.Text = string.Format(msystem.TextLoad(376), msystem.GetMixMandrakeHaveCount(), msystem.GetMixMandrakeTotalCount());
		
		for (int i = 0; i < List_Grid.transform.childCount; i++)
		{
			GameObject tSlot = List_Grid.transform.GetChild(i).gameObject;
			if (i < getDB.Count) {
				tSlot.SetActive(true);
				tk2dBaseSprite tSprite = tSlot.transform.FindChild("0_icon").GetComponent<tk2dBaseSprite>();
				tSprite.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, OwlDataAssetManager.Instance.GetDataById("db_mand_list_mix", "sprite", getDB[i]["result_id"]));
	
				tSlot.GetComponent<combine_list_slot>().item_id = getDB[i]["id"];
				// touched and have_check are set on every pass so a reused slot does not keep
				// flags from an earlier call.
				tSlot.GetComponent<combine_list_slot>().touched = true;

				if (msystem.GetMandCount(2, getDB[i]["result_id"].ToInt()) > 0) {
					tSlot.GetComponent<combine_list_slot>().have_check = true;	
					tSlot.GetComponent<combine_list_slot>().mand_id = getDB[i]["result_id"].ToInt();
					tSlot.transform.FindChild("state").gameObject.SetActive(false);
				}
				else {
					tSlot.GetComponent<combine_list_slot>().have_check = false;							
					switch(CheckComineListState(getDB[i]))
					{
					case "mandrake_nai": //만드라고어 없음
						tSlot.transform.FindChild("state").gameObject.SetActive(false); //상태표시 삭제
						tSlot.GetComponent<combine_list_slot>().touched = false;
						// When the result's attribute is "-" the empty sprite is mandrake_n_empty;
						// otherwise it is mandrake_r_empty.
						if (msystem.GetMandrakeData("2",getDB[i]["result_id"])["attribute"] == "-") 
						{
							tSprite.SetSprite("mandrake_n_empty");
						}
						else {
							tSprite.SetSprite("mandrake_r_empty");
						}
						break;
					case "material_boojok": //재료 부족
						tSlot.transform.FindChild("state").gameObject.SetActive(true); //상태표시 추가
						tSlot.GetComponent<combine_list_slot>().touched = true;
						tSlot.transform.FindChild("state").GetComponent<tk2dBaseSprite>().SetSprite("UI_mate_icon_1"); //?표
						break;
					case "combine_dekiru": //조합가능
						tSlot.transform.FindChild("state").gameObject.SetActive(true); //상태표시 추가
						tSlot.GetComponent<combine_list_slot>().touched = true;
						tSlot.transform.FindChild("state").GetComponent<tk2dBaseSprite>().SetSprite("UI_mate_icon_2"); //UI 재료확인
						break;
					}
				}
			}
			else {
				tSlot.SetActive(false);
			}
		}
		List_Grid.repositionNow = true;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	//만드레이크 조합 가능 여부
	private string CheckComineListState(Dictionary<string, string> a_data)
	{
		//수집상태 및 등급별 레지스터티비값 확인
		//조합 재료 보유 상태
		if (msystem.GetMandCount(a_data["mand_type"].ToInt(), a_data["mand_id"].ToInt()) < 1) {
			return "mandrake_nai"; //만드라고어 없음
		}
		else {
			if (a_data["mate1_id"] != "-" && Memory.Instance.MaterialData.Get(a_data["mate1_id"].ToInt()) < a_data["mate1_cnt"].ToInt()) 
			{						
				return "material_boojok"; //재료 부족
			} else if (a_data["mate2_id"] != "-" && Memory.Instance.MaterialData.Get(a_data["mate2_id"].ToInt()) < a_data["mate2_cnt"].ToInt()) 
			{
				return "material_boojok"; //재료 부족
			} else if (a_data["mate3_id"] != "-" && Memory.Instance.MaterialData.Get(a_data["mate3_id"].ToInt()) < a_data["mate3_cnt"].ToInt()) 
			{
				return "material_boojok"; //재료 부족
			}
			else {
				return "combine_dekiru";
			}
		}
	}
}
