/*
 * Fills a fixed grid of material slots from the db_combine_mate_list rows whose get column is "1",
 * showing each one's icon, held count and name, and storing its id on the slot. It hides children
 * beyond the data and then raises show_win. CloseWin redraws the combine main panel before
 * closing.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlCodeExtensions;

public class combine_inven : MonoBehaviour {

	public UIGrid Object_Grid;

	public void ShowMaterialInven()
	{
		//1 이미지에 따른 처리
		Dictionary<int, Dictionary<string, string>> mDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_combine_mate_list", "get", "1");
		// The loop runs over grid children, not data rows, so rows beyond the child count are
		// never shown.
		for (int i = 0; i < Object_Grid.transform.childCount; i++) 
		{
			GameObject tmp_object = Object_Grid.transform.GetChild(i).gameObject;
			if (i < mDB.Count) {					
				tmp_object.SetActive(true);
				tk2dBaseSprite tmpSprite = tmp_object.transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
				tmpSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, mDB[i]["icon"]);
				
				tmp_object.transform.FindChild("count").GetComponent<tk2dTextMesh>().text = Memory.Instance.MaterialData.Get(mDB[i]["id"].ToInt()).ToString();
				//조합제한인 경우 붉은색으로 출력
				if (Memory.Instance.MaterialData.Get(mDB[i]["id"].ToInt()) >= msystem.SettingLoad("combine_getmate_limit").ToInt()) {
					tmp_object.transform.FindChild("count").GetComponent<tk2dTextMesh>().color = msystem.SetColor (255, 0, 0);
				}
				else {
					tmp_object.transform.FindChild("count").GetComponent<tk2dTextMesh>().color = msystem.SetColor (255, 255, 255);
				}

				tmp_object.transform.FindChild("title").GetComponent<SysFontText>().Text = mDB[i]["name"];
				
				//슬롯 데이터 넣기
				tmp_object.GetComponent<combine_inven_slot>().material_id = mDB[i]["id"];				
			}					
			else {
				tmp_object.SetActive(false);
			}
		}        

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	//창 닫기
	void CloseWin() 
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("Combine_Panel(Clone)").GetComponent<combine_main>().ShowCombineMain();
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win"); //(화면 내려가기)
	}
	//물리버튼 무력화
	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}
}
