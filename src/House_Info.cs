/*
 * Fills the house info window for one group, with three icon grids for mandrakes, illustrations
 * and stories. Each grid child i is shown only when the matching list has an entry at i, so the
 * number of grid children caps what is displayed. Each shown icon first gets the blank frame 0. It
 * is then swapped for the unlocked art, with its CollectionBook_Icon made touchable, or for an
 * empty sprite. The toggle passed in is kept so CloseWin can hide it, and ShowHouseInfo must run
 * before CloseWin.
 */
using UnityEngine;
using System.Collections.Generic;

using AppFrame;
using OwlCodeExtensions;
using OwlDataAssetComponent;

public class House_Info : MonoBehaviour
{
	public SysFontText Object_titleTxt;
	public UIGrid Object_Mand_Grid;
	public UIGrid Object_Illust_Grid;
	public UIGrid Object_Story_Grid;
	
	GameObject get_Toggle;

	public void ShowHouseInfo (GameObject a_toggle,string a_id)
	{
		get_Toggle = a_toggle;
		
		var group_data = OwlDataAssetManager.Instance.FindData("db_seed_list","item_id",a_id);
		Object_titleTxt.Text = group_data[0]["discript_1"];
		
		// 만드라고라
		Dictionary<int,Dictionary<string,string>> mand_data = msystem.MandrakeListCreate(a_id);
		for(int i=0;i<Object_Mand_Grid.transform.childCount;i++) {
			GameObject icon_obj = Object_Mand_Grid.transform.GetChild(i).gameObject;
			
			if(i < mand_data.Count) {
				icon_obj.SetActive(true);
				
				tk2dBaseSprite icon_sprite = icon_obj.GetComponent<tk2dBaseSprite>();
				// 빈칸 일러스트
				icon_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
				
				int _check = msystem.GetMandCount(mand_data[i]["type"].ToInt(), mand_data[i]["id"].ToInt());
				if(_check > 0) {
					// 그린거로 교체
					icon_sprite.SetSprite( msystem.LoadMandrakeSpriteName(mand_data[i]["type"].ToInt(), mand_data[i]["id"].ToInt()));
					// item_id and mandrake_id both take the mandrake id; mandrake_type tells the
					// kinds apart.
					icon_obj.GetComponent<CollectionBook_Icon>().item_id = mand_data[i]["id"].ToInt();
					icon_obj.GetComponent<CollectionBook_Icon>().mandrake_id = mand_data[i]["id"].ToInt();
					icon_obj.GetComponent<CollectionBook_Icon>().mandrake_type = mand_data[i]["type"].ToInt();
					icon_obj.GetComponent<CollectionBook_Icon>().item_type = "mand";
					icon_obj.GetComponent<CollectionBook_Icon>().touched = true;
				}
				else {
					icon_obj.GetComponent<CollectionBook_Icon>().touched = false;
					// Type "0" gets the normal empty sprite and any other type gets the rare one.
					if(mand_data[i]["type"] == "0") {
						icon_sprite.SetSprite("mandrake_n_empty");
					}
					else {
						icon_sprite.SetSprite("mandrake_r_empty");
					}
				}
			}
			else {
				icon_obj.SetActive(false);
			}
		}
		// Only the mandrake grid is repositioned; the illustration and story grids keep their
		// layout.
		Object_Mand_Grid.GetComponent<UIGrid>().repositionNow = true;
		
		// 일러스트
		Dictionary<int,Dictionary<string,string>> ill_list = OwlDataAssetManager.Instance.FindData("db_illust_list_v2","group",a_id);
		for(int i=0;i<Object_Illust_Grid.transform.childCount;i++) {
			GameObject icon_obj = Object_Illust_Grid.transform.GetChild(i).gameObject;
			
			if(i < ill_list.Count) {
				icon_obj.SetActive(true);
				
				tk2dBaseSprite icon_sprite = icon_obj.GetComponent<tk2dBaseSprite>();
				// 빈칸 일러스트
				icon_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
				
				// Illustrations and stories are unlocked by a check_tamhurm flag rather than by a
				// mandrake count.
				int _check = msystem.LoadTamhumData( ill_list[i]["check_tamhurm"].ToInt() );
				if(_check > 0) {
					icon_obj.GetComponent<CollectionBook_Icon>().item_id = ill_list[i]["id"].ToInt();
					icon_obj.GetComponent<CollectionBook_Icon>().item_type = "illust";
					icon_obj.GetComponent<CollectionBook_Icon>().touched = true;
					// 그린거로 교체
					icon_sprite.SetSprite(ill_list[i]["file_name"]);
				}
				else {
					icon_obj.GetComponent<CollectionBook_Icon>().touched = false;
					// info2 "1" and "3" both use the normal empty sprite and "2" the rare one; any
					// other value leaves the blank frame 0 from above.
					if(ill_list[i]["info2"] == "1") {
						icon_sprite.SetSprite("mandrake_n_empty");
					}
					else if(ill_list[i]["info2"] == "2") {
						icon_sprite.SetSprite("mandrake_r_empty");
					}
					else if(ill_list[i]["info2"] == "3") {
						icon_sprite.SetSprite("mandrake_n_empty");
					}
				}
			}
			else {
				icon_obj.SetActive(false);
			}
		}
		
		// 사연
		Dictionary<int,Dictionary<string,string>> story_list = OwlDataAssetManager.Instance.FindData("db_story_list","group",a_id);
		for(int i=0;i<Object_Story_Grid.transform.childCount;i++) {
			GameObject icon_obj = Object_Story_Grid.transform.GetChild(i).gameObject;
			
			if(i < story_list.Count) {
				icon_obj.SetActive(true);
				
				tk2dBaseSprite icon_sprite = icon_obj.GetComponent<tk2dBaseSprite>();
				// 빈칸 일러스트
				icon_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
				
				int _check = msystem.LoadTamhumData( story_list[i]["check_tamhurm"].ToInt() );
				if(_check > 0) {
					// The title child is shown only for unlocked stories and hidden otherwise, so
					// a reused icon does not keep an old title.
					icon_obj.transform.FindChild("title").gameObject.SetActive(true);
					icon_obj.GetComponent<CollectionBook_Icon>().item_id = story_list[i]["id"].ToInt();
					icon_obj.GetComponent<CollectionBook_Icon>().item_type = "story";
					icon_obj.GetComponent<CollectionBook_Icon>().touched = true;
					icon_obj.transform.FindChild("title").
						GetComponent<tk2dTextMesh>().text = story_list[i]["icon_title"];
					// 그린거로 교체
					if(story_list[i]["type"] == "0") {
						icon_sprite.SetSprite("story_n_1");
					}
					else {
						icon_sprite.SetSprite("story_r_1");
					}
				}
				else {
					icon_obj.transform.FindChild("title").gameObject.SetActive(false);
					icon_obj.GetComponent<CollectionBook_Icon>().touched = false;
					if(story_list[i]["type"] == "0") {
						icon_sprite.SetSprite("story_n_0");
					}
					else {
						icon_sprite.SetSprite("story_r_0");
					}
				}
			}
			else {
				icon_obj.SetActive(false);
			}
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	private void CloseWin ()
	{
		// Hides the focus marker handed in by ShowHouseInfo, ending the house's highlight.
		get_Toggle.SetActive(false);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
