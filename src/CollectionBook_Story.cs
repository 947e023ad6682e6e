/*
 * Builds the rows of a story collection screen from db_dogam_story_list_v3 and passes them to a
 * dynamic list that asks for each row's content by index. ShowCollectionList_Story must store the
 * category before the list raises its initialised event, because MyListInitialisedHandler reads it
 * to choose records. Each included record becomes an icon row of eight slot ids. A title row comes
 * before it whenever its group differs from the last included record. Both the first fill in
 * ShowStoryCollection and the list's item-updated event draw rows through UpdateContentStory.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.OwlNGUIExtensions;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class CollectionBook_Story : MonoBehaviour {

	public OwlNGUIDynamicList ListController;
	public GameObject Object_Grid;
	public SysFontText Object_Title_Label;
	public tk2dTextMesh Object_Count_Label;
	public GameObject CategoriMenu;

	private string set_cate;
	/// <summary>
	/// Rows are keyed 0, 1, 2... in display order. Each is either "type" = "title" with a "title"
	/// text, or "type" = "icon" with "show_type" and slot ids under "1" to "8", where "-" marks an
	/// empty slot.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> getDB;
	private Dictionary<int, List<string>> set_getDB = new Dictionary<int, List<string>>();

	void Start()
	{
		ListController.OnListItemUpdated += SlotUpdateHandler;
		ListController.OnListInitialised += MyListInitialisedHandler;
	}
	void OnDestroy()
	{
		ListController.OnListItemUpdated -= SlotUpdateHandler;
		ListController.OnListInitialised -= MyListInitialisedHandler;
	}

	public void ShowCollectionList_Story(string a_cate)
	{
		set_cate = a_cate;
	}
	private void MyListInitialisedHandler()
	{
		// This is rebuilt on every initialisation because keys restart at 0 and Dictionary.Add
		// throws on a key that already exists.
		getDB = new Dictionary<int, Dictionary<string, string>>();

		Dictionary<int, Dictionary<string, string>> hDB = new Dictionary<int, Dictionary<string, string>>();
		// Category "0" takes every record whose get column is "1"; other categories filter on the
		// cate column.
		if (set_cate == "0") {
			hDB = OwlDataAssetManager.Instance.FindData("db_dogam_story_list_v3", "get", "1");
		}
		else {
			hDB = OwlDataAssetManager.Instance.FindData("db_dogam_story_list_v3", "cate", set_cate);
		}
		// Holds the group of the last included record, so a title row is added each time the group
		// changes.
		string tmp_group = string.Empty;
		int i = 0;
		Dictionary<string, string> hdata = null;

		for (int h = 0; h < hDB.Count; h++) 
		{
			// A show_type "1" record is included only if at least one of its eight ids passes the
			// check below; other show_types are always included. Example: ids "5", "-", ..., "-"
			// with entry 5 failing leaves the record out.
			bool insert_data = false;
			if (hDB[h]["show_type"] == "1") 
			{
				for (int j = 1; j <= 8; j++)
				{
					if (hDB[h][j.ToString()] != "-") 
					{
						// Takes the first db_story_list row with that id. The check passes when
						// LoadTamhumData of its check_tamhurm value is above zero, or when the
						// Content_Free dev setting is "0".
						Dictionary<string, string> t_DB = OwlDataAssetManager.Instance.FindData("db_story_list", "id", hDB[h][j.ToString()])[0];
						if (msystem.LoadTamhumData(t_DB["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0") {
							insert_data = true;
						}
					}
				}
			}
			else {
				insert_data = true;
			}

			if (insert_data) 
			{
				// Trace: included records A and B in group g1 and C in group g2 give row 0 title
				// (A's name), 1 icons A, 2 icons B, 3 title (C's name), 4 icons C, so Capacity
				// becomes 5.
				if (tmp_group != hDB[h]["group"]) {
					//title_data
					hdata = new Dictionary<string, string>();
					hdata.Add("type", "title");
					hdata.Add("title", hDB[h]["name"]);
					getDB.Add(i, hdata);
					i++;

					//0
					hdata = new Dictionary<string, string>();		
					hdata.Add("type", "icon");
					hdata.Add("show_type", hDB[h]["show_type"]);
					// For show_type "1", ids that fail the check are written as "-" so their slots
					// are hidden later. Other show_types copy all eight ids, so failing entries
					// stay visible with the _0 sprite.
					for (int j = 1; j <= 8; j++)
					{
						if (hDB[h]["show_type"] == "1") 
						{
							if (hDB[h][j.ToString()] != "-") {
								Dictionary<string, string> t_DB = OwlDataAssetManager.Instance.FindData("db_story_list", "id", hDB[h][j.ToString()])[0];
								if (msystem.LoadTamhumData(t_DB["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0") {
									hdata.Add(j.ToString(), hDB[h][j.ToString()]);
								}
								else {
									hdata.Add(j.ToString(), "-");
								}
							}
							else {
								hdata.Add(j.ToString(), hDB[h][j.ToString()]);
							}
						}
						else {
							hdata.Add(j.ToString(), hDB[h][j.ToString()]);
						}	
					}
					
					getDB.Add(i, hdata);					
					i++;
				}
				else {
					//0
					hdata = new Dictionary<string, string>();		
					hdata.Add("type", "icon");
					hdata.Add("show_type", hDB[h]["show_type"]);
					for (int j = 1; j <= 8; j++)
					{
						if (hDB[h]["show_type"] == "1") 
						{
							if (hDB[h][j.ToString()] != "-") {
								Dictionary<string, string> t_DB = OwlDataAssetManager.Instance.FindData("db_story_list", "id", hDB[h][j.ToString()])[0];
								if (msystem.LoadTamhumData(t_DB["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0") {
									hdata.Add(j.ToString(), hDB[h][j.ToString()]);
								}
								else {
									hdata.Add(j.ToString(), "-");
								}
							}
							else {
								hdata.Add(j.ToString(), hDB[h][j.ToString()]);
							}
						}
						else {
							hdata.Add(j.ToString(), hDB[h][j.ToString()]);
						}	
					}

					getDB.Add(i, hdata);					
					i++;
				}
				// Set only for included records, so a skipped record between two of the same group
				// does not add another title.
				tmp_group = hDB[h]["group"];
			}
		}

		//이미지, 제목,숫자 변경
		Object_Title_Label.Text = msystem.TextLoad(57); //스토리
		Object_Count_Label.text = string.Format("{0}/{1}", msystem.GetStoryCount(), msystem.GetFullStoryCount());
		// Capacity must equal the row count before refreshing, because every index the list asks
		// for is looked up in getDB.
		ListController.Capacity = getDB.Count;
		ListController.RefreshListItems();
		ShowStoryCollection();
	}

	//단순 창닫기
	public void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win"); //(화면 내려가기)
	}
	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}

	void ViewCate(GameObject btn)
	{
		// Button_0 to Button_4 map to categories "0" to "4", and Button_5 maps to "event". Tapping
		// the current category does nothing; otherwise this panel is destroyed and sceneControl
		// opens a new one for that category.
		switch(btn.name)
		{
		case "Button_0":
			if (set_cate != "0") {
				Destroy (this.gameObject);
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Story ("0");
			}
			break;
		case "Button_1":
			if (set_cate != "1") {
				Destroy (this.gameObject);
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Story ("1");
			}
			break;
		case "Button_2":
			if (set_cate != "2") {
				Destroy (this.gameObject);
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Story ("2");
			}
			break;
		case "Button_3":
			if (set_cate != "3") {
				Destroy (this.gameObject);
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Story ("3");
			}
			break;
		case "Button_4":
			if (set_cate != "4") {
				Destroy (this.gameObject);
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Story ("4");
			}
			break;
		case "Button_5":
			if (set_cate != "event") {
				Destroy (this.gameObject);
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Story ("event");
			}
			break;
		}
	}


	private void ShowStoryCollection()
	{
		// Fills only the items the list currently shows; other indices are left to
		// SlotUpdateHandler, which OnListItemUpdated calls.
		for (int i = 0; i < ListController.Capacity; ++i) {            
			if (ListController.IsListItemVisible (i)) {
				UpdateContentStory (ListController.GetListItemAt (i), i);
			}
		}
		SetCategoriMenu();
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win"); //(화면 내려가기)
	}

	void SetCategoriMenu(){
		switch(set_cate)
		{
		case "0":
			CategoriMenu.transform.FindChild("Button_0").GetComponent<UIToggle>().value = true;
			break;
		case "1":
			CategoriMenu.transform.FindChild("Button_1").GetComponent<UIToggle>().value = true;
			break;
		case "2":
			CategoriMenu.transform.FindChild("Button_2").GetComponent<UIToggle>().value = true;
			break;
		case "3":
			CategoriMenu.transform.FindChild("Button_3").GetComponent<UIToggle>().value = true;
			break;
		case "4":
			CategoriMenu.transform.FindChild("Button_4").GetComponent<UIToggle>().value = true;
			break;
		case "event":
			CategoriMenu.transform.FindChild("Button_5").GetComponent<UIToggle>().value = true;
			break;
		}
	}

	//싱글 콘텐츠 업데이트 이벤트
	public void SlotUpdateHandler(GameObject target, int index)
	{
		UpdateContentStory(target, index);
	}
	//스토리 아이템 업데이트
	private void UpdateContentStory(GameObject get_list, int i)
	{
		// A title row shows only the title label and turns all eight slots off, while an icon row
		// does the reverse, so an item ends up the same whatever it showed before.
		if (getDB[i]["type"] == "title") {
			get_list.transform.FindChild ("title").gameObject.SetActive (true);
			get_list.transform.FindChild ("title").GetComponent<SysFontText> ().Text = getDB [i] ["title"];
			for (int j = 1; j <= 8; j++) {
				get_list.transform.FindChild("grid").transform.FindChild(j.ToString()).gameObject.SetActive(false);
			}
		}
		else if (getDB[i]["type"] == "icon") {
			get_list.transform.FindChild ("title").gameObject.SetActive (false);
			for (int j = 1; j <= 8; j++) {
				GameObject tmp_slot = get_list.transform.FindChild("grid").transform.FindChild(j.ToString()).gameObject;
				if (getDB[i][j.ToString()] != "-") 
				{
					//DB 정보
					Dictionary<string, string> icon_info = OwlDataAssetManager.Instance.FindData ("db_story_list", "id", getDB[i][j.ToString()]) [0];
					//슬롯 데이터 넣음
					CollectionBook_Icon tmp_col = tmp_slot.GetComponent<CollectionBook_Icon>();
					tk2dBaseSprite tmp_sprite = tmp_slot.GetComponent<tk2dBaseSprite>();
					// The collection and the touched flag are reset first so nothing carries over
					// from an earlier entry. A type outside "0" to "4" leaves frame 0 of that
					// collection showing.
					tmp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0 );
					tmp_col.touched = false;
					
					tmp_col.item_id = icon_info["id"].ToInt();
					tmp_col.item_type = "story";
		
					// This is the same check used when building rows. Passing marks the slot
					// touched, picks the _1 sprite and shows icon_title in cnt; failing picks the
					// _0 sprite and hides cnt.
					if ( msystem.LoadTamhumData(icon_info["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0") {	//검색한경우
							tmp_col.touched = true;
							switch(icon_info["type"])
							{
							case "0":
								tmp_sprite.SetSprite("story_n_1");
								break;
							case "1":
								tmp_sprite.SetSprite("story_r_1");
								break;
							case "2":
								tmp_sprite.SetSprite("story_a_1");
								break;
							case "3":
								tmp_sprite.SetSprite("story_b_1");
								break;
							case "4":
								tmp_sprite.SetSprite("story_c_1");
								break;
							}
	
						tmp_slot.transform.FindChild ("cnt").gameObject.SetActive(true);
						tmp_slot.transform.FindChild("cnt").GetComponent<tk2dTextMesh>().text = icon_info["icon_title"];
						
					}
					else {
							switch(icon_info["type"])
							{
							case "0":
								tmp_sprite.SetSprite("story_n_0");
								break;
							case "1":
								tmp_sprite.SetSprite("story_r_0");
								break;
							case "2":
								tmp_sprite.SetSprite("story_a_0");
								break;
							case "3":
								tmp_sprite.SetSprite("story_b_0");
								break;
							case "4":
								tmp_sprite.SetSprite("story_c_0");
								break;
							}

						tmp_slot.transform.FindChild ("cnt").gameObject.SetActive(false);
					}
					tmp_slot.SetActive(true);
				}
				else {
					tmp_slot.SetActive(false);
				}
			}
			get_list.transform.FindChild("grid").GetComponent<UIGrid>().repositionNow = true;
		}
	}
}
