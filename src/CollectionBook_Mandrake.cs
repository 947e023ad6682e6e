/*
 * Shows the mandrake collection as a dynamic list whose rows each hold up to six icons.
 * ShowCollectionList_Mandrake only stores the return target and message. The list's initialised
 * event then builds getDB from rows with at least one showable icon, sets the title, counter and
 * capacity, and fills the visible rows. The item-updated event refills single rows by index
 * through UpdateContentMand. Both handlers are attached in Start and detached in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlCodeExtensions;
using OwlDataAssetComponent;
using Syderex.OwlNGUIExtensions;
using Veltalor;

public class CollectionBook_Mandrake : MonoBehaviour {
	public OwlNGUIDynamicList 	ListController;
	
	public GameObject 		Object_Grid;
	public SysFontText 		Object_Title_Label;
	public tk2dTextMesh 	Object_Count_Label;

	/// <summary>
	/// Stored by ShowCollectionList_Mandrake and read when the list initialises or a row is
	/// refreshed.
	/// </summary>
	GameObject	set_return_obj;
	string		set_send_msg;

	Dictionary<int,Dictionary<string, string>>	getDB;
	Dictionary<int,List<string>>				set_getDB	= new Dictionary<int, List<string>>();

	void Start() {
		ListController.OnListItemUpdated += SlotUpdateHandler;
		ListController.OnListInitialised += MyListInitialisedHandler;
	}

	void OnDestroy() {
		ListController.OnListItemUpdated -= SlotUpdateHandler;
		ListController.OnListInitialised -= MyListInitialisedHandler;
	}

	public void ShowCollectionList_Mandrake(GameObject return_obj = null, string send_msg = null){
		set_return_obj = return_obj;
		set_send_msg = send_msg;
	}

	void MyListInitialisedHandler() {
		getDB = new Dictionary<int, Dictionary<string, string>>();

		Dictionary<int,Dictionary<string, string>>	dicAllAuth;
		// Without a return target, rows flagged "get" are used; in picker mode, rows flagged
		// "friend" are used.
		if(set_return_obj == null) {
			dicAllAuth = OwlDataAssetManager.Instance.FindData ("db_dogam_mand_list_v2","get","1");
		}else{
			dicAllAuth = OwlDataAssetManager.Instance.FindData ("db_dogam_mand_list_v2","friend","1");
		}

		// index counts only kept rows, so getDB keys run from zero without gaps even when source
		// rows are skipped.
		int index = 0;
		for(int i=0; i<dicAllAuth.Count; i++){		
			int		shown_count	= 0;
			for(int n=1; n<=6; n++){	// 1 ~ 6 / 콤마로 나눠지기 때문에 6개를 하드코딩으로 잡아 놓음
				if(dicAllAuth[i][string.Format("a_id_{0}", n)] != "-"){
					Dictionary<string, string> 	icon_info = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", dicAllAuth[i][string.Format("a_id_{0}", n)])[0];
					int		g_count	= msystem.GetMandCount( OwlStringExtensions.ToInt(icon_info["m_type"]), OwlStringExtensions.ToInt(icon_info["m_id"]) );

					// A slot counts when s_type is "-", or when s_type is "1" and the player owns
					// at least one. For example, a row whose only filled slot has s_type "1" and a
					// count of 0 is dropped.
					if(dicAllAuth[i][string.Format("s_type_{0}", n)] == "-") {
						shown_count++;
					} else if(dicAllAuth[i][string.Format("s_type_{0}", n)] == "1" && g_count > 0) {
						// s_type = 1 : 전작인 카테고리가 존재하는 탐허름
						// 전작은 가지고 있을 때만 표시
						// 획득 후 순위 변경에 의해 인덱스 새로 정렬
						shown_count++;
					}
				}
			}

			if(shown_count > 0) {
				getDB.Add(index, dicAllAuth[i]);
				index++;
			}
		}

		Object_Title_Label.Text = msystem.TextLoad (55);
		Object_Count_Label.text = string.Format ("{0}/{1}", msystem.GetAllMandrakeCount (), msystem.GetAllMandrakeTotalCount ());
		
		// The row count follows the filtered rows, so list index i maps to getDB[i].
		ListController.Capacity = getDB.Count;
		ListController.RefreshListItems();

		ShowMandrakeCollection (set_return_obj, set_send_msg);
	}

	public void CloseWin(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID(2);
		GetComponent<PlayMakerFSM> ().Fsm.Event ("close_win");
	}

	void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}

	void ShowMandrakeCollection(GameObject return_obj = null, string send_msg = null){
		// Only rows on screen are filled here; the others are filled by SlotUpdateHandler as they
		// appear.
		for (int i = 0; i < ListController.Capacity; i++) {
			if (ListController.IsListItemVisible (i)) {
				UpdateContentMand(ListController.GetListItemAt(i), i);
			}
		}

		GetComponent<PlayMakerFSM> ().Fsm.Event ("show_win");
	}

	public void SlotUpdateHandler(GameObject target, int index) {
		UpdateContentMand(target, index);
	}

	/// <summary>
	/// Slots are found by child names "1" to "6", which match the a_id_N and s_type_N columns.
	/// </summary>
	void UpdateContentMand(GameObject get_list, int i){
		for (int j = 1; j <= 6; j++) {
			GameObject 		getGameObject = get_list.transform.FindChild (j.ToString ()).gameObject;
			
			if (getDB[i][string.Format("a_id_{0}", j)] != "-") {
				getGameObject.SetActive (true);				
				Dictionary<string, string> 	icon_info = OwlDataAssetManager.Instance.FindData ("db_avata_icon_list", "id", getDB[i][string.Format ("a_id_{0}", j)])[0];
				
				CollectionBook_Icon	getScript	= getGameObject.GetComponent<CollectionBook_Icon>();
				tk2dBaseSprite		getSprite	= getGameObject.GetComponent<tk2dBaseSprite>();
				
				// m_type "2" uses the mix sprite collection and other types use the mandrake one;
				// the collection is switched before the named sprite is set.
				if (icon_info ["m_type"] == "2") {
					getSprite.SetSprite (Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, 0);
				} else {
					getSprite.SetSprite (Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
				}			
				
				//set auth number back
				getScript.item_id = getDB[i][string.Format("a_id_{0}", j)].ToInt();
				getScript.mandrake_id = icon_info ["m_id"].ToInt();
				getScript.mandrake_type = icon_info ["m_type"].ToInt();
				getScript.item_type = "mand";
				getScript.return_object = set_return_obj;
				getScript.return_sendmsg = set_send_msg;
				getScript.close_win = gameObject;
				
				//show/hide sprite
				int g_count = msystem.GetMandCount (icon_info ["m_type"].ToInt (), icon_info ["m_id"].ToInt ());
				if (g_count > 0 || msystem.SettingDevLoad ("Content_Free") == "0") {
					getScript.touched = true;
					getSprite.SetSprite (icon_info ["icon"]);
				} else {
					// Locked slots with s_type "1" are hidden, which matches the filter above;
					// other locked slots get a placeholder chosen by m_type.
					getScript.touched = false;
					if(getDB[i][string.Format("s_type_{0}", j)] == "1") {
						// s_type = 1 : 전작인 카테고리가 존재하는 탐허름
						// 전작은 가지고 있을 때만 표시
						// 획득 후 순위 변경에 의해 인덱스 새로 정렬
						getGameObject.SetActive (false);
					} else {
						if (icon_info ["m_type"] == "0") {
							getSprite.SetSprite ("mandrake_n_empty");
						} else if (icon_info ["m_type"] == "1") {
							getSprite.SetSprite ("mandrake_r_empty");
						} else if (icon_info ["m_type"] == "2") {
							getSprite.SetSprite ("mandrake_n_empty");
						}
					}
				}
			} else {
				getGameObject.SetActive (false);
			}
		}

		// Repositioning keeps hidden slots from leaving gaps in the row.
		get_list.GetComponent<UIGrid>().repositionNow = true;
	}
}
