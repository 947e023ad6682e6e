/*
 * Fills a fixed grid of prebuilt icon children with illustration rows marked for display, then
 * shows the window. ShowCollectionList_Illust loads the rows into getDB and sets the title and the
 * owned/total counter. ShowIllustCollection then walks the grid children by index and wires each
 * CollectionBook_Icon, so a tap can open that illustration or return its id.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlCodeExtensions;
using OwlDataAssetComponent;

public class CollectionBook_Illust : MonoBehaviour {

	public GameObject Object_Grid;
	public SysFontText Object_Title_Label;
	public tk2dTextMesh Object_Count_Label;

	Dictionary<int,Dictionary<string, string>>	getDB;

	public void ShowCollectionList_Illust(GameObject return_obj = null, string send_msg = null){
		getDB = OwlDataAssetManager.Instance.FindData ("db_illust_list_v2","show","1");
		Object_Title_Label.Text = msystem.TextLoad (56);
		
		Object_Count_Label.text = string.Format("{0}/{1}", msystem.GetIllustHaveCount (), msystem.GetFullIllustCount ());
		ShowIllustCollection (return_obj, send_msg);
	}

	public void CloseWin(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID(2);
		GetComponent<PlayMakerFSM> ().Fsm.Event ("close_win");
	}

	void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}

	void ShowIllustCollection(GameObject return_obj = null, string send_msg = null){
		for (int i = 0; i < Object_Grid.transform.childCount; i++) {
			GameObject 		getGameObject = Object_Grid.transform.GetChild (i).gameObject;
			
			// Child i pairs with row i, and children beyond the row count are destroyed.
			if (i < getDB.Count) {
				getGameObject.SetActive(true);
				CollectionBook_Icon	getScript	= getGameObject.GetComponent<CollectionBook_Icon>();
				tk2dBaseSprite		getSprite	= getGameObject.GetComponent<tk2dBaseSprite>();
				getSprite.SetSprite (Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);	
				
				//set auth number back
				getScript.item_id = getDB[i]["id"].ToInt();
				getScript.item_type = "illust";
				getScript.return_object = return_obj;
				getScript.return_sendmsg = send_msg;
				getScript.close_win = gameObject;
				
				//show/hide sprite
				if(msystem.LoadTamhumData(getDB[i]["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0"){
					getScript.touched = true;
					getSprite.SetSprite(getDB[i]["file_name"]);
				}else{
					getScript.touched = false;
					if(getDB[i]["show_type"] == "1"){
						Destroy(getGameObject);
					}else{
						if(getDB[i]["info2"] == "1"){
							getSprite.SetSprite("mandrake_n_empty");
						}else if(getDB[i]["info2"] == "2"){
							getSprite.SetSprite("mandrake_r_empty");
						}else if(getDB[i]["info2"] == "3"){
							getSprite.SetSprite("mandrake_n_empty");
						}
					}
				}
			}else{
				Destroy(getGameObject);
			}
		}
		// Repositioning closes the gaps left by destroyed children.
		Object_Grid.GetComponent<UIGrid>().repositionNow = true;
		GetComponent<PlayMakerFSM> ().Fsm.Event ("show_win");
	}
}
