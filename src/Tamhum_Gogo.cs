/*
 * Shows one running exploration: its title, its reward text, a live countdown, the characters
 * taking part, and buttons to cancel, finish early for a price, or collect when the time is up.
 * ShowWindow is the entry point. It builds setUserList, with the player at key 0 and helper
 * friends after, then loads the background bundle. LoadBGAssetComplete resets the load state and
 * starts a callback chain: LoadGroupAsset loads one animation bundle per character, advancing
 * now_load_index in SetAniGroupAsset or SetMixAniGroupAsset, then hands off to the voice bundles,
 * which end in ShowRestTime. Cancel, complete and friend requests go through server calls whose
 * callbacks update shared singleton state and close the loading overlay.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using OwlCodeExtensions;
using OwlDataAssetComponent;

public class Tamhum_Gogo : MonoBehaviour {
	/// <summary>
	/// Background sprite; its sprite collection arrives only after the background bundle finishes
	/// loading.
	/// </summary>
	public tk2dBaseSprite Main_Sprite_BG;
	/// <summary>
	/// Character slots indexed like setUserList, so slot 0 is the player and each helper friend
	/// takes the next slot.
	/// </summary>
	public GameObject[] CharaList = new GameObject[5];
	public GameObject[] CharaFocus = new GameObject[5];

	/// <summary>
	/// Friend detail widgets, filled by TouchedChara from the touched entry of setUserList.
	/// </summary>
	public tk2dBaseSprite FriendInfo_AvataIcon;
	public tk2dTextMesh FriendInfo_MandCount;
	public tk2dTextMesh FriendInfo_IllustCount;
	public SysFontText FriendInfo_UserName;
	public SysFontText FriendInfo_UserComment;
	public GameObject FriendInfo_RequestButton;
	public tk2dBaseSprite FriendInfo_InfoIcon; // 0: CHooChun 1: me

	public tk2dTextMesh Main_Label_RestTime;
	public SysFontText Main_Label_TitleText;
	public SysFontText Main_Label_RewardText;
	public SysFontText Main_Label_DisableCanceling;
	public GameObject Main_Button_Cancel;
	public GameObject Main_Button_Instance;
	public GameObject Main_Button_Complete;

	/// <summary>
	/// Reward and run values copied from the running-exploration result so that TamhumComplete can
	/// send them back unchanged.
	/// </summary>
	private int get_reward_item_type;
	private int get_reward_item_id;
	private int get_reward_item_count;
	private int get_explored_count;
	/// <summary>
	/// Holds 1 when the result's is_unlimited_type is true and 0 otherwise, sent as text in the
	/// complete request.
	/// </summary>
	private int get_is_unlimited_type;
	/// <summary>
	/// Row 0 of the db_tamhum_list lookup for the explore id; every later read uses only that row.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> getTamhumDB;
	/// <summary>
	/// Keyed 0..n: key 0 is the player and keys 1..n are the helper friends in server order, each a
	/// map of user_* fields.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> setUserList;

	/// <summary>
	/// Set once a completion succeeds. After that ShowRestTime does nothing and UnloadAsset opens
	/// the reward story or illustration.
	/// </summary>
	private bool tamhum_process_end = false;
	private DateTime Finish_Time;
	private TimeSpan Check_Time;
	/// <summary>
	/// True while the countdown should tick in Update; cleared when the time reaches zero.
	/// </summary>
	private bool ShowTamhumTime = false;
	/// <summary>
	/// Seconds component last written to the label, so Update redraws only when the displayed
	/// second changes.
	/// </summary>
	private int PrevTamhumTime;

	//Load AssetBundle 
	private int now_load_index;
	/// <summary>
	/// Group or asset name of the character now loading; the bundle callbacks use it as the
	/// dictionary key.
	/// </summary>
	private string now_load_group;
	/// <summary>
	/// Group names already requested, so characters sharing a group reuse one loaded bundle instead
	/// of fetching it twice.
	/// </summary>
	private List<string> Tamhum_Load_Check;
	private Dictionary<string, object> Asset_Tamhum_Group_col;
	private Dictionary<string, object> Asset_Tamhum_Group_clip;


	/// <summary>
	/// Reads the saved notification id so a later cancel or completion can withdraw that
	/// notification, and starts with every action button and the no-cancel label hidden until
	/// ShowRestTime picks the right ones.
	/// </summary>
	void Start () {	
		Memory.Instance.Push_ID = (int)Storage.Load("PUSHID", 0);
		// Calls SetVolume on the main BGM channel with a near-zero value before this window plays
		// its own BGM in LoadBGAssetComplete.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().SetVolume(Memory.Instance.MainBGM_Chanel,0.0001f,0f);
		CharaFocusOff();
		Main_Button_Cancel.SetActive(false);
		Main_Button_Instance.SetActive(false);
		Main_Button_Complete.SetActive(false);
		Main_Label_DisableCanceling.gameObject.SetActive(false);
	}
	
	// 창닫기 
	private void CloseWin () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	/// <summary>
	/// Releases the background and group bundles only when a background bundle is recorded, because
	/// the group dictionaries and the load-check list exist only after LoadBGAssetComplete has run.
	/// Voice bundles are released on their own count, and clearing the VoiceDot map drops clips
	/// from the unloaded bundles.
	/// </summary>
	private void UnloadAsset () {
		if(Memory.Instance.get_AssetBundle_TamhumBG != null) {
			Memory.Instance.get_AssetBundle_TamhumBG.Unload(true);
			for(int i=0; i<Memory.Instance.get_AssetBundle_Tamhum.Count; i++) {
				Memory.Instance.get_AssetBundle_Tamhum[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_Tamhum.Clear();
			Asset_Tamhum_Group_col.Clear();
			Asset_Tamhum_Group_clip.Clear();
			Tamhum_Load_Check.Clear();
		}
		
		// unload previous voice dat atlas
		if(Memory.Instance.get_AssetBundle_VoiceDot.Count > 0) {
			for(int i=0; i<Memory.Instance.get_AssetBundle_VoiceDot.Count; i++) {
				Memory.Instance.get_AssetBundle_VoiceDot[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_VoiceDot.Clear();
			Memory.Instance.VoiceDot.Clear();
		}
		
		// After a completed run, "-" in reward_story or reward_illust means no such reward. With a
		// story it opens the story panel, passing the illustration id and true when one exists, or
		// 0 and false when not; with only an illustration it opens the illustration panel.
		if (tamhum_process_end == true) {
			if(getTamhumDB[0]["reward_story"]!="-") {
				if(getTamhumDB[0]["reward_illust"]!="-") {
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_StoryPanel(getTamhumDB[0]["reward_story"].ToInt(),getTamhumDB[0]["reward_illust"].ToInt(),true);
				} else {
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_StoryPanel(getTamhumDB[0]["reward_story"].ToInt(),0,false);
				}
			} else if(getTamhumDB[0]["reward_illust"]!="-") {
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailIllustPanel(getTamhumDB[0]["reward_illust"],true);
			}
		}
	}

	//============================================================================
	// Load AssetBundle
	//============================================================================
	private void CharaFocusOff() {
		for (int i = 0; i < CharaFocus.Length; i++) {
			CharaFocus[i].SetActive(false);
		}
	}

	// Show Window
	public void ShowWindow(GetRunningExploreResult result) {
		getTamhumDB = OwlDataAssetManager.Instance.FindData("db_tamhum_list","id",result.explore_id.ToString());
		
		Main_Label_TitleText.Text = getTamhumDB[0]["name"];
		
		string setAreaName = OwlDataAssetManager.Instance.GetDataById("db_tamhum_map","area_name",getTamhumDB[0]["area_id"]);
		// "avata" as go_mand_id means the player's own avatar went exploring, so the text uses the
		// unescaped nickname; any other value is a character id whose title and name are shown.
		if(getTamhumDB[0]["go_mand_id"] == "avata") {
			Main_Label_RewardText.Text = string.Format(msystem.TextLoad(266),@WWW.UnEscapeURL(Memory.Instance.user_nick),setAreaName);
		} else {
			Dictionary<string,string> getData = msystem.GetMandrakeData("0",getTamhumDB[0]["go_mand_id"]);
			string setCharaName = string.Format("{0} {1}",getData["character_title"],getData["character_name"]);
			Main_Label_RewardText.Text = string.Format(msystem.TextLoad(266),setCharaName,setAreaName);
		}

		// The end time comes from the local clock plus the server's seconds left, so the countdown
		// follows the device clock from here on.
		Finish_Time = DateTime.Now.AddSeconds(result.left_complete_in_second);
		ShowTamhumTime = true;

		get_reward_item_type = result.reward_item_type;
		get_reward_item_id = result.reward_item_id;
		get_reward_item_count = result.reward_item_count;
		get_explored_count = result.explred_count;
		// Converts the flag to 0 or 1 for the is_unlimited_type form field.
		if(result.is_unlimited_type == false) {
			get_is_unlimited_type = 0;
		} else {
			get_is_unlimited_type = 1;
		}

		setUserList = new Dictionary<int, Dictionary<string, string>>();
		// Uses <= on purpose: index 0 is the player and index i holds friend i-1. With 2 helpers,
		// i runs 0, 1 and 2, giving three entries. Each index also picks a CharaList and
		// CharaFocus slot, so there must be one slot for each entry.
		for(int i=0; i<=result.helper_friend_list.Count; i++) {
			Dictionary<string,string> setData = new Dictionary<string, string>();
			if(i==0) {
				setData.Add("user_type" , "player");
				setData.Add("user_key" , Memory.Instance.userkey);
				setData.Add("user_nick" , Memory.Instance.user_nick);
				// When the player's avatar went, the character comes from the avatar record: a
				// "mix" avatar uses its character data id, and any other type maps to a normal
				// character through GetNormalMandIDfromAvata.
				if(getTamhumDB[0]["go_mand_id"] == "avata") {
					setData.Add("user_avata" , Memory.Instance.user_avataid);
					
					Dictionary<int,Dictionary<string,string>> getAvataDB = OwlDataAssetManager.Instance.FindData("db_avata_icon_list","id",Memory.Instance.user_avataid);
					Dictionary<string,string> getMandrakeData = msystem.GetMandrakeData(getAvataDB[0]["m_type"],getAvataDB[0]["m_id"]);
					if(getAvataDB[0]["type"] == "mix") {
						setData.Add("user_chara" , getMandrakeData["id"]);
						setData.Add("user_avata_type" , "mix");
					} else {
						setData.Add("user_chara" , msystem.GetNormalMandIDfromAvata(Memory.Instance.user_avataid));
						setData.Add("user_avata_type" , "normal");
					}
				} else {
					// When a character went instead, its avatar is found by search: the last
					// "mand" row of m_type "0" for that character wins, and "1" is kept if none
					// match.
					Dictionary<int,Dictionary<string,string>> getAvataDBList = OwlDataAssetManager.Instance.FindData("db_avata_icon_list","m_id",getTamhumDB[0]["go_mand_id"]);
					string setAvataToMand = "1";
					for(int ii=0; ii<getAvataDBList.Count; ii++) {
						if(getAvataDBList[ii]["type"]=="mand" && getAvataDBList[ii]["m_type"]=="0") {
							setAvataToMand = getAvataDBList[ii]["id"];
						}
					}
					setData.Add("user_avata" , setAvataToMand);
					setData.Add("user_chara" , getTamhumDB[0]["go_mand_id"]);
					setData.Add("user_avata_type" , "normal");
				}
				setData.Add("user_mand_count" , msystem.GetAllMandrakeCount().ToString() );
				setData.Add("user_illust_count" , msystem.GetIllustHaveCount().ToString() );
				setData.Add("user_comment" , Memory.Instance.user_comment );
				// The player is stored as "0". This never equals "False", so TouchedChara sends
				// the player to the branch that shows the "me" icon.
				setData.Add("user_is_friend" , "0" );
			} else {
				setData.Add("user_type" , "friend");
				setData.Add("user_key" , result.helper_friend_list[i-1].user_key.ToString() );
				setData.Add("user_nick" , result.helper_friend_list[i-1].nick );
				setData.Add("user_avata" , result.helper_friend_list[i-1].avata.ToString() );

				int getAvataNo = result.helper_friend_list[i-1].avata;
				// Avatar 0 is treated as avatar 1 for the icon lookup, but user_avata keeps the
				// raw value; TouchedChara makes the same substitution.
				if(getAvataNo == 0) { getAvataNo = 1; }
				Dictionary<int,Dictionary<string,string>> getAvataDB = OwlDataAssetManager.Instance.FindData("db_avata_icon_list","id",getAvataNo.ToString());					
				Dictionary<string,string> getMandrakeData = msystem.GetMandrakeData(getAvataDB[0]["m_type"],getAvataDB[0]["m_id"]);
				if(getAvataDB[0]["type"] == "mix") {
					setData.Add("user_chara" , getMandrakeData["id"]);
					setData.Add("user_avata_type" , "mix");
				} else {
					setData.Add("user_chara" , msystem.GetNormalMandIDfromAvata(getAvataNo.ToString()));
					setData.Add("user_avata_type" , "normal");
				}
				setData.Add("user_mand_count" , result.helper_friend_list[i-1].cnt_mandrake.ToString() );
				setData.Add("user_illust_count" , result.helper_friend_list[i-1].cnt_illust.ToString() );
				setData.Add("user_comment" , result.helper_friend_list[i-1].comment );
				setData.Add("user_is_friend" , result.helper_friend_list[i-1].is_my_friend.ToString() );
			}
			setUserList.Add(i,setData);
		}
		
		// Requests the background bundle. For tamhum_bg_no "3" the name is "story_bg_3.unity3d",
		// and LoadBGAssetComplete runs when it arrives.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
			string.Format("story_bg_{0}.unity3d",getTamhumDB[0]["tamhum_bg_no"]),
			new AssetBundleLoader.dlg_LoadAB(LoadBGAssetComplete)
		);
	}

	// Load BG Asset
	private void LoadBGAssetComplete(AssetBundle tmp_AssetBundle) {
		tk2dSpriteCollectionData tmpAssetBGCol = tmp_AssetBundle.Load(string.Format("atlas_story_bg_{0}",getTamhumDB[0]["tamhum_bg_no"]),typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		List<object> tmpAssetBGTexture = new List<object>();
		List<object> tmpAssetBGMaterial = new List<object>();
		
		for(int i=0; i<tmpAssetBGCol.textures.Length; i++) {
			tmpAssetBGTexture.Add(
				tmp_AssetBundle.Load(string.Format("atlas{0}",i))
			);
			tmpAssetBGMaterial.Add(
				tmp_AssetBundle.Load(string.Format("atlas{0} material",i))
			);
		}	
		
		// The sprite name follows the same number pattern as the bundle, e.g. "story_bg_3".
		Main_Sprite_BG.SetSprite(tmpAssetBGCol,string.Format("story_bg_{0}",getTamhumDB[0]["tamhum_bg_no"]));
		Main_Sprite_BG.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		Memory.Instance.get_AssetBundle_TamhumBG = tmp_AssetBundle;

		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ID(4);

		// These must be fresh before LoadGroupAsset, because it indexes setUserList from
		// now_load_index and adds to both dictionaries with Add, which throws on a repeated key.
		now_load_index=0;
		Tamhum_Load_Check = new List<string>();
		Asset_Tamhum_Group_col = new Dictionary<string,object>();
		Asset_Tamhum_Group_clip = new Dictionary<string,object>();
		
		Memory.Instance.get_AssetBundle_Tamhum = new List<AssetBundle>();
		LoadGroupAsset();
	}

	/// <summary>
	/// One step of the character loading loop. It resolves the group to load for
	/// setUserList[now_load_index], then fetches a bundle or reuses one already loaded. The
	/// Set*AniGroupAsset methods advance the index and call back here, and once the index reaches
	/// the list count it moves on to voice bundles.
	/// </summary>
	private void LoadGroupAsset() {
		if(now_load_index<setUserList.Count) {
			string nowType = "normal";

			// A "normal" entry uses the group of its normal character record; normal groups load
			// as "ani_group_{group}.unity3d".
			if(setUserList[now_load_index]["user_avata_type"] == "normal") {
				now_load_group = msystem.GetMandrakeData("0",setUserList[now_load_index]["user_chara"])["group"];
			} else if(setUserList[now_load_index]["user_avata_type"] == "mix") {
				Dictionary<string,string> getParent = msystem.GetMandrakeData("2",setUserList[now_load_index]["user_chara"]);
				// For a mix avatar, attribute "1" means the record has its own animation asset and
				// loads as a mix bundle named after that asset.
				if(getParent["attribute"] == "1") {
					now_load_group = getParent["anime_asset"];
					nowType = "mix";					
				} else if(getParent["attribute"] != "1") {
					//get Mix Parent
					Dictionary<string,string> getMixParent = msystem.GetMandrakeData(getParent["parent_type"],getParent["parent_id"]);
					
					// Otherwise the record defers to its parent. A parent of type "2" supplies a
					// mix animation asset, and any other parent supplies a normal group. Both
					// rewrite user_chara to the parent id so the Set*AniGroupAsset lookup finds
					// the parent's animation clip.
					if(getParent["parent_type"] == "2") {
						//Mix Resource Shrink : Child(normal*2) -> Parent(mix)
						now_load_group = getMixParent["anime_asset"];
						setUserList[now_load_index]["user_chara"] = getMixParent["id"];
						nowType = "mix";
					} else {
						//General Restrict : Child(mix) -> Parent(normal1+2)
						now_load_group = getMixParent["group"];
						setUserList[now_load_index]["user_chara"] = getMixParent["id"];
					}
				}
			}
			
			if(nowType == "normal") {
				// Only the first character of a group downloads it; later ones go straight to
				// SetAniGroupAsset, which reads the clip already stored under the same key.
				if(!Tamhum_Load_Check.Contains(now_load_group)) {
					Tamhum_Load_Check.Add(now_load_group);
					GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
						string.Format("ani_group_{0}.unity3d",now_load_group),
						new AssetBundleLoader.dlg_LoadAB(LoadAssetAnimation)
					);
				} else {
					SetAniGroupAsset();
				}
			} else if(nowType == "mix") {
				if(!Tamhum_Load_Check.Contains(now_load_group)) {
					Tamhum_Load_Check.Add(now_load_group);
					GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
						string.Format("{0}.unity3d",now_load_group),
						new AssetBundleLoader.dlg_LoadAB(LoadMixMandAssetEnd)
					);
				} else {
					SetMixAniGroupAsset();
				}
			}
		} else {
			// load voicedot
			LoadVoiceDotAsset();
		}
	}
	
	/// <summary>
	/// Stores the group's sprite collection and "clip" animation under now_load_group. It loads the
	/// collection's atlas textures and materials from the bundle and keeps the bundle in Memory for
	/// UnloadAsset before assigning it to the current slot.
	/// </summary>
	private void LoadAssetAnimation(AssetBundle tmp_AssetBundle) {
		Asset_Tamhum_Group_col.Add(now_load_group, tmp_AssetBundle.Load(string.Format("ani_group_{0}",now_load_group),typeof(tk2dSpriteCollectionData)));
		Asset_Tamhum_Group_clip.Add(now_load_group, tmp_AssetBundle.Load("clip",typeof(tk2dSpriteAnimation)));
		
		tk2dSpriteCollectionData tmpAssetAniCol = Asset_Tamhum_Group_col[now_load_group] as tk2dSpriteCollectionData;
		List<object> tmpAsset = new List<object>();
		List<object> tmpAssetMaterial = new List<object>();
		for(int i=0; i<tmpAssetAniCol.textures.Length; i++) {
			tmpAsset.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			tmpAssetMaterial.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		
		Memory.Instance.get_AssetBundle_Tamhum.Add(tmp_AssetBundle);
		SetAniGroupAsset();
	}
	/// <summary>
	/// Same steps as LoadAssetAnimation for a mix bundle, except the sprite collection asset is
	/// named by the group name itself, with no "ani_group_" prefix.
	/// </summary>
	private void LoadMixMandAssetEnd(AssetBundle tmp_AssetBundle) {
		Asset_Tamhum_Group_col.Add(now_load_group, tmp_AssetBundle.Load(now_load_group,typeof(tk2dSpriteCollectionData)));
		Asset_Tamhum_Group_clip.Add(now_load_group, tmp_AssetBundle.Load("clip",typeof(tk2dSpriteAnimation)));
		
		tk2dSpriteCollectionData tmpAssetAniCol = Asset_Tamhum_Group_col[now_load_group] as tk2dSpriteCollectionData;
		List<object> tmpAsset = new List<object>();
		List<object> tmpAssetMaterial = new List<object>();
		for(int i=0; i<tmpAssetAniCol.textures.Length; i++) {
			tmpAsset.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			tmpAssetMaterial.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		
		Memory.Instance.get_AssetBundle_Tamhum.Add(tmp_AssetBundle);
		SetMixAniGroupAsset();
	}

	private void LoadVoiceDotAsset() {
		// Loads voice bundles one at a time. The count of loaded bundles is also the index of the
		// next name in VoiceDotAssets, so LoadVoiceDot must add its bundle only after reading that
		// index. When every bundle is loaded, the loading overlay closes and the buttons are set.
		if(Memory.Instance.get_AssetBundle_VoiceDot.Count  < Memory.Instance.VoiceDotAssets.Count) {
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
				string.Format("{0}.unity3d",Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]),
				new AssetBundleLoader.dlg_LoadAB(LoadVoiceDot));
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			ShowRestTime();
		}	
	}
	/// <summary>
	/// Searches the normal, rare and mix character tables for rows naming the current voice bundle,
	/// and loads each listed clip that is not already in VoiceDot. The ContainsKey check skips
	/// names already loaded from an earlier table or bundle, since Add would throw on them. A null
	/// result from a table adds nothing.
	/// </summary>
	private void LoadVoiceDot(AssetBundle tmp_AssetBundle) {
		Dictionary<int,Dictionary<string,string>> nowDB;
		
		nowDB = OwlDataAssetManager.Instance.FindData("db_mand_list_normal","voice_dot_asset",Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]);
		if(nowDB != null) {
			for(int i=0; i<nowDB.Count; i++) {
				if(!Memory.Instance.VoiceDot.ContainsKey(nowDB[i]["voice_dot"])) {
					Memory.Instance.VoiceDot.Add(nowDB[i]["voice_dot"], tmp_AssetBundle.Load(nowDB[i]["voice_dot"]) as AudioClip);
				}
			}
		}
		
		nowDB = OwlDataAssetManager.Instance.FindData("db_mand_list_rare","voice_dot_asset",Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]);
		if(nowDB != null) {
			for(int i=0; i<nowDB.Count; i++) {
				if(!Memory.Instance.VoiceDot.ContainsKey(nowDB[i]["voice_dot"])) {
					Memory.Instance.VoiceDot.Add(nowDB[i]["voice_dot"], tmp_AssetBundle.Load(nowDB[i]["voice_dot"]) as AudioClip);
				}
			}
		}
		
		nowDB = OwlDataAssetManager.Instance.FindData("db_mand_list_mix","voice_dot_asset",Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]);
		if(nowDB != null) {
			for(int i=0; i<nowDB.Count; i++) {
				if(!Memory.Instance.VoiceDot.ContainsKey(nowDB[i]["voice_dot"])) {
					Memory.Instance.VoiceDot.Add(nowDB[i]["voice_dot"], tmp_AssetBundle.Load(nowDB[i]["voice_dot"]) as AudioClip);
				}
			}
		}
		
		// Added last, because the lookups above index VoiceDotAssets by the current count. Adding
		// it first would read the next bundle's name.
		Memory.Instance.get_AssetBundle_VoiceDot.Add(tmp_AssetBundle);
		LoadVoiceDotAsset();
	}
	
	// load asset end
	//--------------------------------------------------------------------------------- 
	
	private void SetAniGroupAsset() {
		CharaList[now_load_index].GetComponent<tk2dSpriteAnimator>().Library = Asset_Tamhum_Group_clip[now_load_group] as tk2dSpriteAnimation;
		Dictionary<string,string> getMandrake = msystem.GetMandrakeData("0",setUserList[now_load_index]["user_chara"]);
		string setAniClip = getMandrake["anime_clip"];
		
		PlayMakerFSM tmpGetFSM = CharaList[now_load_index].GetComponent<PlayMakerFSM>();
		// Normal libraries are named "ani_group_{group}", matching the collection name that
		// LoadAssetAnimation reads.
		tmpGetFSM.Fsm.Variables.GetFsmString("ani_lib").Value = string.Format("ani_group_{0}",now_load_group);
		tmpGetFSM.Fsm.Variables.GetFsmString("ani_move").Value = string.Format("{0}_2",setAniClip);
		tmpGetFSM.Fsm.Variables.GetFsmString("ani_touch").Value = string.Format("{0}_3",setAniClip);
		tmpGetFSM.Fsm.Event("asset_load");

		now_load_index++;
		LoadGroupAsset();
	}
	/// <summary>
	/// Same as SetAniGroupAsset, but it reads type "2" character data and uses the group name
	/// itself as the library name, as the mix bundle stores it.
	/// </summary>
	private void SetMixAniGroupAsset() {
		CharaList[now_load_index].GetComponent<tk2dSpriteAnimator>().Library = Asset_Tamhum_Group_clip[now_load_group] as tk2dSpriteAnimation;
		Dictionary<string,string> getMandrake = msystem.GetMandrakeData("2",setUserList[now_load_index]["user_chara"]);
		string setAniClip = getMandrake["anime_clip"];
		
		PlayMakerFSM tmpGetFSM = CharaList[now_load_index].GetComponent<PlayMakerFSM>();
		tmpGetFSM.Fsm.Variables.GetFsmString("ani_lib").Value = now_load_group;
		tmpGetFSM.Fsm.Variables.GetFsmString("ani_move").Value = string.Format("{0}_2",setAniClip);
		tmpGetFSM.Fsm.Variables.GetFsmString("ani_touch").Value = string.Format("{0}_3",setAniClip);
		
		tmpGetFSM.Fsm.Event("asset_load");

		now_load_index++;
		LoadGroupAsset();
	}
	
	// 남은 시간
	private void ShowRestTime() {
		if(tamhum_process_end == false) {
			Check_Time = Finish_Time - DateTime.Now;
			if(Check_Time.TotalSeconds >= 0) {
				if(IsItEventExploring()) {
					EnableCancelButton(false);
					Main_Button_Instance.SetActive(true);
					Main_Button_Complete.SetActive(false);
				} else {
					EnableCancelButton(true);
					Main_Button_Instance.SetActive(true);
					Main_Button_Complete.SetActive(false);
				}
			} else {
				Main_Label_DisableCanceling.gameObject.SetActive(false);
				Main_Button_Cancel.SetActive(false);
				Main_Button_Instance.SetActive(false);
				Main_Button_Complete.SetActive(true);
			}
		}
	}
	/// <summary>
	/// True only when the exploration's area id equals the exploration-event area constant.
	/// </summary>
	protected bool IsItEventExploring() {
		if( getTamhumDB[0]["area_id"].ToInt() == msystem.AREA_ID_EXPLORATION ) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Shows either the cancel button or the label explaining that cancelling is disabled, never
	/// both.
	/// </summary>
	protected void EnableCancelButton(bool arg_Flag) {
		if(arg_Flag) {
			Main_Label_DisableCanceling.gameObject.SetActive(false);
			Main_Button_Cancel.SetActive(true);
		} else {
			Main_Label_DisableCanceling.gameObject.SetActive(true);
			Main_Button_Cancel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Ticks the countdown as HH:MM:SS from the Hours, Minutes and Seconds parts of the remaining
	/// time. When the time goes below zero it calls ShowRestTime once to show the complete button
	/// and stops ticking.
	/// </summary>
	void Update() {
		if(ShowTamhumTime == true) {
			Check_Time = Finish_Time - DateTime.Now;
			if(Check_Time.TotalSeconds < 0) {
				ShowRestTime();
				ShowTamhumTime = false;
			} else {
				if(PrevTamhumTime != Check_Time.Seconds) {
					Main_Label_RestTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}",Check_Time.Hours,Check_Time.Minutes,Check_Time.Seconds);	
					PrevTamhumTime = Check_Time.Seconds;
				}
			}
		}
	}

	// Error!
	private void Fail_Connect(int result, string message) {
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	// 헬퍼 취소 1
	private void ConfirmCancel() {
		Debug.Log("Confirm Cancel...");
	}
	private void TamhumCancel() {
		// The strings match this class's handler names for confirm and decline, and this
		// GameObject is passed with them; renaming either method would detach it from the dialog.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(239), msystem.TextLoad(3), gameObject , "TamhumCancelConfirm", "ConfirmCancel", 0f, null);
	}
	
	// 헬퍼 취소 2
	private void TamhumCancelConfirm() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		string target_url = Memory.Instance.serverUrl + "/ajax_CancelExplore.aspx";
		
		Dictionary<string,string> setParams = new Dictionary<string,string>();
		setParams.Add("user_key",Memory.Instance.userkey);
		setParams.Add("uuid", Memory.Instance.uuid);
		setParams.Add("explore_id",getTamhumDB[0]["id"]);
		setParams.Add("explored_count",get_explored_count.ToString());
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestCancelExploreResult>(target_url,setParams,TamhumCancelComplete,Fail_Connect);
	}
	
	// 헬퍼 취소 3
	private void TamhumCancelComplete(RequestCancelExploreResult result) {
		// On result 0 it withdraws and clears the stored notification id, shows the cancelled
		// message, refreshes the exploration list window, resumes the main BGM and closes this
		// window.
		if(result.result == 0) {
			if(Memory.Instance.Push_ID > 0) { 
				EtceteraAndroid.cancelNotification(Memory.Instance.Push_ID); 
				Memory.Instance.Push_ID = 0;
				Storage.Save("PUSHID",Memory.Instance.Push_ID);
			}
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(240), msystem.TextLoad(3), 0, string.Empty);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

			GameObject.Find("Tamhum_Main(Clone)").GetComponent<Tamhum_Main>().ShowWindow();
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
			CloseWin();
			
		} else {
			Fail_Connect(0,"error");
		}
	}
	
	// 와따시 코르!
	private void TamhumNowComplete() {
		Check_Time = Finish_Time - DateTime.Now;
		
		float now_rest_time_check = Convert.ToSingle(Check_Time.TotalSeconds);
		int setPrice = Mathf.CeilToInt(((now_rest_time_check/60)/30)) * msystem.SettingLoad("tamhum_complete_price").ToInt();
		
		List<string> setPriceList = new List<string>();
		// Entry 0 is the currency index and entry 1 the price. ConfirmMoney passes the list back
		// to TamhumNowCompleteConfirm.
		setPriceList.Add("2");
		setPriceList.Add(setPrice.ToString());
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(setPriceList, msystem.TextLoad(241), msystem.TextLoad(3), gameObject , "TamhumNowCompleteConfirm", "ConfirmCancel");
	}
	private void TamhumNowCompleteConfirm(List<string> setPriceList) {
		// Compares the user-data entry at that currency index with the price. If it is enough, it
		// completes with the price as use_star; otherwise it opens the shop with the text 30
		// entries past the currency index.
		if(msystem.LoadUserData()[setPriceList[0].ToInt()] >= setPriceList[1].ToInt()) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			TamhumComplete(setPriceList[1]);
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(setPriceList[0].ToInt()+30), msystem.TextLoad(3),setPriceList[0].ToInt());
		}
	}
	
	/// <summary>
	/// Handler for the normal complete button, shown only after the countdown ends; it completes
	/// with the default use_star of "0".
	/// </summary>
	private void TamhumCompleteTouched() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().ShowLoading();
		TamhumComplete();
	}
	
	// 나 돌아왔따!
	private void TamhumComplete(string use_star = "0") {
		string target_url = Memory.Instance.serverUrl + "/ajax_CompleteExplore.aspx";
		
		Dictionary<string,string> setParams = new Dictionary<string,string>();
		setParams.Add("user_key",Memory.Instance.userkey);
		setParams.Add("uuid", Memory.Instance.uuid);
		setParams.Add("explore_id",getTamhumDB[0]["id"]);
		setParams.Add("explored_count",get_explored_count.ToString());
		setParams.Add("is_unlimited_type",get_is_unlimited_type.ToString());
		setParams.Add("use_star",use_star);
		setParams.Add("reward_item_type",get_reward_item_type.ToString());
		setParams.Add("reward_item_id",get_reward_item_id.ToString());
		setParams.Add("reward_item_count",get_reward_item_count.ToString());
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestCompleteExploreResult>(target_url,setParams,GetRewardItem,Fail_Connect);
	}
	
	/// <summary>
	/// On result 0 it withdraws the notification and applies the server's reward by item type,
	/// adding a message line for each known case; an unmatched type or item id adds no line. It
	/// records the server's star spend and the finished exploration, then refreshes the top bar and
	/// the list window. Last it marks the run ended and hides every button.
	/// </summary>
	private void GetRewardItem(RequestCompleteExploreResult result) {
		if(result.result == 0) {
			if(Memory.Instance.Push_ID > 0) { 
				EtceteraAndroid.cancelNotification(Memory.Instance.Push_ID); 
				Memory.Instance.Push_ID = 0;
				Storage.Save("PUSHID",Memory.Instance.Push_ID);
			}
			
			string setMessage = "";
			
			Dictionary<string,string> getMandrakeName = new Dictionary<string,string>();
			switch(result.reward_item_type) {
			case (int)GlobalConsts.ItemType.UserData :
				msystem.ChangeUserData(result.reward_item_id,result.reward_item_count,true);
				if(result.reward_item_id==(int)GlobalConsts.ItemType_1_ItemNumber.Money) {
					setMessage = setMessage + System.Environment.NewLine + string.Format(msystem.TextLoad(246),result.reward_item_count);
				} else if (result.reward_item_id==(int)GlobalConsts.ItemType_1_ItemNumber.Star) {
					setMessage = setMessage + System.Environment.NewLine + string.Format(msystem.TextLoad(247),result.reward_item_count);
				}
				break;
			case (int)GlobalConsts.ItemType.Inventory :
				msystem.ChangeItemCount(result.reward_item_id,true,result.reward_item_count);
				if(result.reward_item_id==(int)GlobalConsts.ItemType_2_ItemNumber.Watering) {
					setMessage = setMessage + System.Environment.NewLine + string.Format(msystem.TextLoad(249),result.reward_item_count);
				}
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Normal :
				msystem.SaveMandrakeCount(0,result.reward_item_id,result.reward_item_count);
				getMandrakeName = msystem.GetMandrakeData("0",result.reward_item_id.ToString());
				setMessage = setMessage + System.Environment.NewLine + string.Format(msystem.TextLoad(248),getMandrakeName["character_title"],getMandrakeName["character_name"]);
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Rare :
				msystem.SaveMandrakeCount(1,result.reward_item_id,result.reward_item_count);
				getMandrakeName = msystem.GetMandrakeData("1",result.reward_item_id.ToString());
				setMessage = setMessage + System.Environment.NewLine + string.Format(msystem.TextLoad(248),getMandrakeName["character_title"],getMandrakeName["character_name"]);
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Composite :
				msystem.SaveMandrakeCount(2,result.reward_item_id,result.reward_item_count);
				getMandrakeName = msystem.GetMandrakeData("2",result.reward_item_id.ToString());
				setMessage = setMessage + System.Environment.NewLine + string.Format(msystem.TextLoad(248),getMandrakeName["character_title"],getMandrakeName["character_name"]);
				break;
			}
			// "-" means no story or illustration reward; any other value adds its notice line.
			if(getTamhumDB[0]["reward_story"] != "-") {
				setMessage = setMessage + System.Environment.NewLine + msystem.TextLoad(250);
			}
			if(getTamhumDB[0]["reward_illust"] != "-") {
				setMessage = setMessage + System.Environment.NewLine + msystem.TextLoad(251);
			}
			
			// Applies the server-reported use_star to the Star entry with the flag false, the
			// opposite of the flag the reward uses above.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star,result.use_star,false);
			msystem.SaveTamhumData(result.explore_id);
			
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("Tamhum_Main(Clone)").GetComponent<Tamhum_Main>().ShowWindow();
			// Both buttons of the completion dialog go to TamhumCompleteConfirm, so either one
			// closes the window.
			GameObject.Find("mainControl").GetComponent<Main_Control>().CompConfirm(
				string.Format(msystem.TextLoad(245),setMessage), msystem.TextLoad(3), gameObject , "TamhumCompleteConfirm", "TamhumCompleteConfirm", 0f);
			
			// Deletes a locally stored key whose name depends on the platform; other platforms
			// delete nothing.
			switch(Veltalor.ConstructingUtility.GetPlatform()) {
				case RuntimePlatform.Android :
					PlayerPrefs.DeleteKey("LFDFL");
					break;
				
				case RuntimePlatform.IPhonePlayer :
					Veltalor.DebuggingUtility.Log("Deleting Key : LOCAL_FRIENDDATA_KEY");
					PlayerPrefs.DeleteKey("LOCAL_FRIENDDATA_KEY");
					break;
			}
			
			// Set before the window closes, so UnloadAsset afterwards opens the reward story or
			// illustration.
			tamhum_process_end = true;
			Main_Button_Cancel.SetActive(false);
			Main_Button_Instance.SetActive(false);
			Main_Button_Complete.SetActive(false);
		} else {
			Fail_Connect(0,"error");
		}
	}
	/// <summary>
	/// Resumes the main BGM and closes the window.
	/// </summary>
	private void TamhumCompleteConfirm() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
		CloseWin();
	}

	// 프렌드 정보 닫기
	private void CloseFriend () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		CharaFocusOff();
		GetComponent<PlayMakerFSM>().Fsm.Event("close_friend");
	}
	
	// 프렌드 아바타 터치
	private void TouchedChara (GameObject chara_obj) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		CharaFocusOff();
		CharaFocus[chara_obj.name.ToInt()-1].SetActive(true);
		CharaList[chara_obj.name.ToInt()-1].GetComponent<PlayMakerFSM>().Fsm.Event("touched_anime");
		
		string setAvata;
		// Avatar "0" is shown as avatar "1"; the avatar record's type picks the mand or mix icon
		// collection.
		if(setUserList[chara_obj.name.ToInt()-1]["user_avata"] == "0") { setAvata = "1"; } else { setAvata = setUserList[chara_obj.name.ToInt()-1]["user_avata"]; }
		Dictionary<int,Dictionary<string,string>> getAvataDB = OwlDataAssetManager.Instance.FindData("db_avata_icon_list","id",setAvata);						
		if(getAvataDB[0]["type"] == "mand") {
			FriendInfo_AvataIcon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData,getAvataDB[0]["icon"]);
		} else if(getAvataDB[0]["type"] == "mix") {
			FriendInfo_AvataIcon.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData,getAvataDB[0]["icon"]);
		}
		FriendInfo_MandCount.text = setUserList[chara_obj.name.ToInt()-1]["user_mand_count"];
		FriendInfo_IllustCount.text = setUserList[chara_obj.name.ToInt()-1]["user_illust_count"];
		FriendInfo_UserName.Text = WWW.UnEscapeURL(setUserList[chara_obj.name.ToInt()-1]["user_nick"]);
		Dictionary<int,Dictionary<string,string>> getAvataDB2 = OwlDataAssetManager.Instance.FindData("db_avata_icon_list","id",setAvata);						
		Dictionary<string,string> getNowMandData = msystem.GetMandrakeData(getAvataDB2[0]["m_type"],getAvataDB2[0]["m_id"]);
		// The comment field shows the avatar character's title and name, not the stored
		// user_comment.
		FriendInfo_UserComment.Text = getNowMandData["character_title"]+" "+getNowMandData["character_name"];
		
		// play voice dot
		if(getNowMandData["voice_dot"] != "-") {
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_VoiceDot(getNowMandData["voice_dot"]);
		}	
		
		// A helper who is not yet a friend gets the request button, which is told the slot name,
		// and the recommend icon. Anyone else gets neither, though the player, stored as "0", gets
		// the "me" icon.
		if(setUserList[chara_obj.name.ToInt()-1]["user_is_friend"] == "False") {
			FriendInfo_RequestButton.SetActive(true);
			FriendInfo_RequestButton.GetComponent<Tamhum_FriendYoChung>().select_chara_no = chara_obj.name;
			FriendInfo_InfoIcon.gameObject.SetActive(true);
			FriendInfo_InfoIcon.SetSprite("UI_tamhum_info_choochun");
		} else {
			FriendInfo_RequestButton.SetActive(false);
			FriendInfo_InfoIcon.gameObject.SetActive(false);
			if(setUserList[chara_obj.name.ToInt()-1]["user_type"] == "player") {
				FriendInfo_InfoIcon.gameObject.SetActive(true);
				FriendInfo_InfoIcon.SetSprite("UI_tamhum_info_me");
			}
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_friend");		
	}	
	
	// 프렌드 요청!
	public void RequestFriend(string chara_no) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		string target_url = Memory.Instance.serverUrl + "/ajax_RequestFriend.aspx";
		
		Dictionary<string,string> setParams = new Dictionary<string,string>();
		setParams.Add("user_key",Memory.Instance.userkey);
		setParams.Add("uuid_sender",Memory.Instance.uuid);
		setParams.Add("uuid_receiver",setUserList[chara_no.ToInt()-1]["user_key"]);

		GetComponent<HttpRequester>().Request_Form(target_url, setParams, FriendKudasaiCalled, Fail_FriendKudasai);
	}
	private void Fail_FriendKudasai() {
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}
	/// <summary>
	/// Reads the code attribute of the first error node: codes "0" to "3" each show their own
	/// message, any other code shows none, and the loading overlay closes either way.
	/// </summary>
	private void FriendKudasaiCalled(XmlDocument xmlData) {
		XmlNode nodeData = xmlData.SelectNodes("//error").Item(0);
		string result = nodeData.Attributes.GetNamedItem("code").Value;
		switch(result) {
		case "0":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(131),msystem.TextLoad(3), 0, string.Empty);					
			break;
		case "1":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(132),msystem.TextLoad(3), 0, string.Empty);
			break;
		case "2":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(159),msystem.TextLoad(3), 0, string.Empty);
			break;
		case "3":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(160),msystem.TextLoad(3), 0, string.Empty);
			break;
		}
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}	
}
