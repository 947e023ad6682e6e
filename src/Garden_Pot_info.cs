/*
 * Shows one pot's info window. ShowWindow loads the pot's cooldown record and finds the seed row
 * whose item_id matches element 3. It fills the title, seed icon, grade stars and the grid of
 * mandrakes that seed can produce. Element 1 of the record is the start time and element 2 the end
 * time. If the flag in element 4 is not "0", ShowTimeValue draws the first countdown frame and
 * arms UpdateTime, and Update then refreshes the time text and bar every frame until the end time
 * passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OwlCodeExtensions;
using OwlDataAssetComponent;


public class Garden_Pot_info : MonoBehaviour {
	public GameObject Object_titleTxt;
	public GameObject Object_Sinsundo_nai;
	public GameObject Object_Sinsundo_aru;
	public GameObject Object_timebar;
	public GameObject Object_timeTxt;
	public GameObject Object_timeState;
	public GameObject Object_Mand_Grid;
	public tk2dBaseSprite Object_SeedIcon;
	public tk2dBaseSprite Object_SeedGrade;
	public tk2dSlicedSprite Object_OpenSeedButton;
	public BoxCollider Object_OpenSeedButtonCollider;

	/// <summary>
	/// Index 0 is the enabled button image and index 1 the disabled one.
	/// </summary>
	private static readonly string[] kOpenSeedListButtonImage = new string[]{"UI_Btn_normal", "UI_Btn_normal_off"};

	/// <summary>
	/// The setter keeps the button sprite and its collider in step, and the getter reads only the
	/// collider.
	/// </summary>
	public bool EnableOpenSeedList{
		get{
			return Object_OpenSeedButtonCollider.enabled;
		}
		set{
			Object_OpenSeedButton.SetSprite(kOpenSeedListButtonImage[value? 0: 1]);
			Object_OpenSeedButtonCollider.enabled = value;
		}
	}
	
	private SysFontText _timeTxt;
	private SysFontText _timeState;
	private tk2dSlicedSprite _timebar;		
	private int Pot_id;
	private System.DateTime coolTime;
	private System.TimeSpan cTime;
	private System.TimeSpan totalT;
	private int timebarWidth;
	private bool UpdateTime = false;

	public void ShowWindow(GameObject get_obj, int a_id) {  //정원 화분정보창 띄우기
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		Pot_id = a_id;
		string[] get_pot_data;
		get_pot_data = msystem.LoadCoolTime(Memory.Instance.pot_id[Pot_id]);
		coolTime = System.DateTime.Parse(get_pot_data[2]);
		// totalT is the full cooldown length from start to end and is the denominator of the bar's
		// fill ratio.
		totalT = coolTime - System.DateTime.Parse(get_pot_data[1]);
		_timeTxt = Object_timeTxt.GetComponent<SysFontText>();
		_timeState = Object_timeState.GetComponent<SysFontText>();
		_timebar = Object_timebar.GetComponent<tk2dSlicedSprite>();	
		Dictionary<string, string> seed_info;
		// Only the first row that matches the seed's item_id is used.
		seed_info = OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", get_pot_data[3])[0];
		Object_titleTxt.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(83),seed_info["name"]);
		Object_SeedIcon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, seed_info["sprite"]);
		// A random_set of "-" or "0" hides the grade icon. Any other value names a sprite such as
		// UI_grade_star_3.
		if(seed_info["random_set"]=="-" || seed_info["random_set"]=="0"){
			Object_SeedGrade.gameObject.SetActive(false);
		}else{
			Object_SeedGrade.gameObject.SetActive(true);
			Object_SeedGrade.SetSprite(string.Format("UI_grade_star_{0}", seed_info["random_set"]));
		}
		Dictionary<int, Dictionary<string, string>> list_mand;
		list_mand = msystem.MandrakeListCreate(get_pot_data[3]);
		// Grid children beyond the number of listed mandrakes are hidden.
		for(int i=0; i<Object_Mand_Grid.transform.childCount; i++) {
			GameObject _obj = Object_Mand_Grid.transform.GetChild(i).gameObject;
			if(i < list_mand.Count) {
				int _type = list_mand[i]["type"].ToInt();
				int _id = list_mand[i]["id"].ToInt();
				tk2dBaseSprite sprite = _obj.GetComponent<tk2dBaseSprite>();
				// Setting a sprite by collection and index switches the sprite to the mandrake
				// icon collection, so the name-based SetSprite calls below resolve there.
				sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
				int get_have = msystem.GetMandCount(_type, _id);
				// An owned mandrake shows its real sprite and fills the CollectionBook_Icon
				// fields. An unowned one shows an empty silhouette, normal for type "0" and rare
				// otherwise.
				if(get_have > 0) {
					sprite.SetSprite(msystem.LoadMandrakeSpriteName(_type, _id));
					_obj.GetComponent<CollectionBook_Icon>().item_id = _id;
					_obj.GetComponent<CollectionBook_Icon>().mandrake_id = _id;
					_obj.GetComponent<CollectionBook_Icon>().mandrake_type = _type;
					_obj.GetComponent<CollectionBook_Icon>().item_type = "mand";
					_obj.GetComponent<CollectionBook_Icon>().touched = true;
				} else {
					if(list_mand[i]["type"] == "0"){
						sprite.SetSprite("mandrake_n_empty");
					}else{
						sprite.SetSprite("mandrake_r_empty");
					}
				}
			} else {
				_obj.SetActive(false);
			}
		}
		Object_Mand_Grid.GetComponent<UIGrid>().repositionNow = true;
		// The seed list button is enabled in both branches. Only a flag other than "0" shows the
		// countdown.
		if(get_pot_data[4] == "0") {
			Object_Sinsundo_aru.SetActive(false);
			Object_Sinsundo_nai.SetActive(true);
			EnableOpenSeedList = true;
		}else{
			Object_Sinsundo_aru.SetActive(true);
			Object_Sinsundo_nai.SetActive(false);
			ShowTimeValue();
			EnableOpenSeedList = true;
		}
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void ShowTimeValue() {
			cTime = coolTime - System.DateTime.Now;
			if(cTime.TotalSeconds <= 0) {
				UpdateTime = false;
				Object_timebar.SetActive(false);
				Object_timeTxt.SetActive(false);
				_timeState.Text = msystem.TextLoad(82);
			}else{
				// Hours is the 0 to 23 component of the TimeSpan, so whole days are not part of
				// the text.
				_timeTxt.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", cTime.Hours, cTime.Minutes, cTime.Seconds);
				// The width is the fraction of time left times 450. With 1800 of 3600 seconds
				// left, 0.5 times 450 gives 225, and any width under 20 is raised to 20 so the bar
				// stays visible.
				timebarWidth = Mathf.FloorToInt(Convert.ToSingle(cTime.TotalSeconds / totalT.TotalSeconds) * 450);
				if(timebarWidth <=20){
					timebarWidth = 20;
				}
				_timeState.Text = msystem.TextLoad(80);
				_timebar.dimensions = new Vector2(timebarWidth,20);
				UpdateTime = true;
			}
	}
	
	/// <summary>
	/// This repeats ShowTimeValue's drawing each frame. Once time runs out, it hides the bar and
	/// text and stops itself.
	/// </summary>
	void Update() {
		if(UpdateTime) {
			cTime = coolTime - System.DateTime.Now;
			if(cTime.TotalSeconds <= 0) {
				Object_timebar.SetActive(false);
				Object_timeTxt.SetActive(false);
				_timeState.Text = msystem.TextLoad(82);
				UpdateTime = false;
			}else{
				_timeTxt.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", cTime.Hours, cTime.Minutes, cTime.Seconds);
				timebarWidth = Mathf.FloorToInt(Convert.ToSingle(cTime.TotalSeconds / totalT.TotalSeconds) * 450);
				if(timebarWidth <=20){
					timebarWidth = 20;
				}
				_timeState.Text = msystem.TextLoad(80);
				_timebar.dimensions = new Vector2(timebarWidth,20);
			}		
		}
	}
	
	public void CloseWin() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseEventFocus();
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");	
	}

	/// <summary>
	/// The window closes straight through its state machine without the close sound or CloseWin,
	/// after handing off to the shop's seed list for this pot.
	/// </summary>
	public void OpenSeedList()
	{
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Shop_PotList(Pot_id);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseEventFocus();
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");	
	}
}
