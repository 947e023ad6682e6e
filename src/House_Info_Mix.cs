/*
 * Fills the mix-block info window from one db_house_block row with up to four mix_id columns.
 * Slots set to "-" are hidden. Other slots show the type-2 mandrake's art when owned or an empty
 * sprite otherwise. The window tallies shown and owned slots for a count label and shifts the grid
 * by the number of shown slots.
 */
using UnityEngine;
using System.Collections.Generic;

using AppFrame;
using OwlCodeExtensions;
using OwlDataAssetComponent;

public class House_Info_Mix : MonoBehaviour
{
	public SysFontText Object_titleTxt;
	public SysFontText Object_CountTxt;
	public UIGrid Object_Mand_Grid;
	
	GameObject get_Toggle;

	public void ShowHouseInfoMix (GameObject a_toggle,string a_id)
	{
		get_Toggle = a_toggle;
		
		var block_data = OwlDataAssetManager.Instance.FindData("db_house_block","id",a_id);
		Object_titleTxt.Text = block_data[0]["name"];
		
		// 만드라고라
		Dictionary<int,Dictionary<string,string>> mand_data = msystem.MandrakeListCreate(a_id);
		int count = 0;
		int has_count = 0;
		
		// Exactly four grid children are read, one per mix_id_1..mix_id_4 column, so the grid
		// needs at least four.
		for(int i=0;i<4;i++) {
			GameObject icon_obj = Object_Mand_Grid.transform.GetChild(i).gameObject;
			var _mix_id = block_data[0][string.Format("mix_id_{0}",i+1)];
			
			if(_mix_id != "-") {
				icon_obj.SetActive(true);
				
				tk2dBaseSprite icon_sprite = icon_obj.GetComponent<tk2dBaseSprite>();
				// 빈칸 일러스트
				icon_sprite.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, 0);
				
				
				int _check = msystem.GetMandCount(2, _mix_id.ToInt());
				if(_check > 0) {
					// 그린거로 교체
					icon_sprite.SetSprite( msystem.LoadMandrakeSpriteName(2, _mix_id.ToInt()));
					icon_obj.GetComponent<CollectionBook_Icon>().item_id = _mix_id.ToInt();
					icon_obj.GetComponent<CollectionBook_Icon>().mandrake_id = _mix_id.ToInt();
					icon_obj.GetComponent<CollectionBook_Icon>().mandrake_type = 2;
					icon_obj.GetComponent<CollectionBook_Icon>().item_type = "mand";
					icon_obj.GetComponent<CollectionBook_Icon>().touched = true;
					has_count++;
				}
				else {
					icon_obj.GetComponent<CollectionBook_Icon>().touched = false;
					icon_sprite.SetSprite("mandrake_n_empty");
				}
				// count holds the non-"-" slots and has_count the owned ones, e.g. three listed
				// with two owned gives 2 and 3 for text 376.
				count++;
			}
			else {
				icon_obj.SetActive(false);
			}
		}
		Object_Mand_Grid.GetComponent<UIGrid>().repositionNow = true;
		// Offset grows with the slot count: 1 slot gives 0, 3 slots give -100.
		Object_Mand_Grid.transform.localPosition = new Vector3((count-1) * -50f,0,0);
		Object_CountTxt.Text = string.Format(msystem.TextLoad(376),has_count,count);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	private void CloseWin ()
	{
		get_Toggle.SetActive(false);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
