/*
 * Runs a popup that shows a found mandrake, a mixed mandrake, a mandrake from mail, or a received
 * item. Each Show method stores a data row in getDB. The mandrake paths then load an asset bundle,
 * and their load callbacks read getDB to fill the sprite and texts, play sound effect 11 and fire
 * "show_win". ShowGetItem fills the view at once from the already loaded icon collection.
 * load_asset decides whether SetVoiceAsset may fetch a voice clip. set_type records which path
 * ran, and AcceptRain reads it. A later Show call made before a bundle arrives replaces the getDB
 * that the callback will read.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewFind_Mandrake : MonoBehaviour {
	
	public tk2dBaseSprite Object_type_title;
	
	public GameObject Object_background2;
	public GameObject Object_mandrake;
	public GameObject Object_info_no;
	public GameObject Object_info_title;
	public GameObject Object_info_name;
	
	private string mandrake_type;
	private string mandrake_id;
	/// <summary>
	/// The row read by the load callbacks and SetVoiceAsset. It has mandrake columns on the
	/// mandrake paths and item columns after ShowGetItem.
	/// </summary>
	private Dictionary<string, string> getDB;
	/// <summary>
	/// Holds the voice bundle so UnloadAsset can release it.
	/// </summary>
	private AssetBundle voice_asset;
	/// <summary>
	/// True only after a mandrake bundle has loaded. It lets SetVoiceAsset read voice_detail, a
	/// column that item rows may not have.
	/// </summary>
	private bool load_asset;
	
	/// <summary>
	/// Holds "mandrake", "mix_mandrake" or "mail_mandrake", or the raw item_type from ShowGetItem.
	/// AcceptRain runs its extra steps only for "mandrake".
	/// </summary>
	private string set_type;
	
	/// <summary>
	/// A show_type of 0 sets the new-find title and 1 sets the master title. Any other value keeps
	/// the current title sprite. The bundle name comes from the group column; for example group "3"
	/// loads "mand_group_3.unity3d".
	/// </summary>
	public void ShowMandrake(int item_type, int item_id, int show_type) {
		set_type = "mandrake";
		Object_background2.SetActive(false);
		if (show_type == 0) {
			Object_type_title.SetSprite("UI_NewFind_Title_Mand");
		} else if (show_type == 1) {
			Object_type_title.SetSprite("UI_Master_Title_Mand");
		}
		mandrake_type = item_type.ToString();
		mandrake_id = item_id.ToString();
		getDB = msystem.GetMandrakeData(mandrake_type, mandrake_id);
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("mand_group_{0}.unity3d", getDB["group"]), AssetLoadMandrake);
	}

	/// <summary>
	/// Load callback for group bundles. The atlas inside is named "atlas_mand_group" plus the
	/// group. For each texture index from 0 to textures.Length − 1 it loads "atlas{i}" and
	/// "atlas{i} material".
	/// </summary>
	void AssetLoadMandrake (AssetBundle tmp_AssetBundle)
	{
		tk2dSpriteCollectionData atlas_data = tmp_AssetBundle.Load(string.Format("atlas_mand_group{0}", getDB["group"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		
		List<object> set_atlas_asset = new List<object>();
		List<object> set_mat_atlas_asset = new List<object>();
		
		for(int i = 0; i < atlas_data.textures.Length; i++) {
			set_atlas_asset.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			set_mat_atlas_asset.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		
		// The bundle stays loaded in Memory so that UnloadAsset can release it when the window is
		// done.
		Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle; 
		
		tk2dBaseSprite mand_sprite = Object_mandrake.GetComponent<tk2dBaseSprite>();
		mand_sprite.SetSprite(atlas_data, getDB["sprite"]);
		// Resets the scale because ShowGetItem sets this same sprite to 1.5.
		mand_sprite.scale = new Vector3(1f, 1f, 1f);
		
		Object_info_no.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(107), getDB["no"], getDB["category_name"]);
		Object_info_title.GetComponent<SysFontText>().Text = getDB["character_title"];
		Object_info_name.GetComponent<SysFontText>().Text = getDB["character_name"];
		
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
		// Allows SetVoiceAsset to load this mandrake's voice.
		load_asset = true;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	/// <summary>
	/// Mixed mandrakes take their bundle name from the asset column. Unlike ShowMandrake, this path
	/// does not hide Object_background2.
	/// </summary>
	public void ShowMandrakeMix(int item_type, int item_id, int show_type) {
		set_type = "mix_mandrake";
		if (show_type == 0) {
			Object_type_title.SetSprite("UI_NewFind_Title_Mand");
		} else if (show_type == 1) {
			Object_type_title.SetSprite("UI_Master_Title_Mand");
		}
		mandrake_type = item_type.ToString();
		mandrake_id = item_id.ToString();
		getDB = msystem.GetMandrakeData(mandrake_type, mandrake_id);
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["asset"]), AssetLoadMandrakeMix);
	}
	
	/// <summary>
	/// A mand_type of "2" goes down the mixed path and anything else goes down the group path. The
	/// title is always the new-find one. Because set_type is "mail_mandrake", AcceptRain only
	/// unloads assets.
	/// </summary>
	public void ShowMandrakeMail(string item_type, string item_id, string mand_type) {
		set_type = "mail_mandrake";
		Object_type_title.SetSprite("UI_NewFind_Title_Mand");
		getDB = msystem.GetMandrakeData(mand_type, item_id);
		if (mand_type == "2") {
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["asset"]), AssetLoadMandrakeMix);
		} else {
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("mand_group_{0}.unity3d", getDB["group"]), AssetLoadMandrake);
		}
	}

	/// <summary>
	/// Same as AssetLoadMandrake, except that the atlas inside the bundle is named after the asset
	/// column itself.
	/// </summary>
	void AssetLoadMandrakeMix (AssetBundle tmp_AssetBundle)
	{
		tk2dSpriteCollectionData atlas_data = tmp_AssetBundle.Load(getDB["asset"], typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		
		List<object> set_atlas_asset = new List<object>();
		List<object> set_mat_atlas_asset = new List<object>();
		
		for(int i = 0; i < atlas_data.textures.Length; i++) {
			set_atlas_asset.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			set_mat_atlas_asset.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		
		Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle; 
		
		tk2dBaseSprite mand_sprite = Object_mandrake.GetComponent<tk2dBaseSprite>();
		mand_sprite.SetSprite(atlas_data, getDB["sprite"]);
		mand_sprite.scale = new Vector3(1f, 1f, 1f);
		
		Object_info_no.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(107), getDB["no"], getDB["category_name"]);
		Object_info_title.GetComponent<SysFontText>().Text = getDB["character_title"];
		Object_info_name.GetComponent<SysFontText>().Text = getDB["character_name"];
		
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
		load_asset = true;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	/// <summary>
	/// Fills the view at once with no bundle load. Scaling the title to zero hides it. Nothing
	/// shown here sets that scale back.
	/// </summary>
	public void ShowGetItem(string item_type, string item_id, string get_count) {
		Object_type_title.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
		
		tk2dBaseSprite item_sprite = Object_mandrake.GetComponent<tk2dBaseSprite>();
		// Any value other than "mandrake" keeps AcceptRain from running its sprinkler and loading
		// steps.
		set_type = item_type;
		// The branches are "material" (combine list row), "1" (id 1 for coins, 2 for stars), "2"
		// (ids 140, 141 and 142), "9" (seed row), and a generic present icon for everything else.
		if (item_type == "material") {
			getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "id", item_id)[0];
			item_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData,  getDB["icon"]);
			item_sprite.scale = new Vector3(1.5f, 1.5f, 1f);
			
			Object_info_no.GetComponent<SysFontText>().Text = getDB["name"];
			Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
			Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
		} else if (item_type == "1") {
			// Ids other than "1" and "2" leave the sprite and name text as they were.
			if (item_id == "1") {
				item_sprite.SetSprite("icon_coin_04");
				Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(87);
			} else if (item_id == "2") {
				item_sprite.SetSprite("icon_star_05");
				Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(88);
			}
			Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
			Object_info_title.GetComponent<SysFontText>().Text = get_count;
		} else if (item_type == "2") {
			
			if (item_id == "140") {
				item_sprite.SetSprite("icon_water_01");
				Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
				Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
				Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(90);
			} else if (item_id == "141") {
				item_sprite.SetSprite("icon_ticket_141");
				Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
				Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
				Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(387);
			} else if (item_id == "142") {
				item_sprite.SetSprite("icon_ticket_142");
				Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
				Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
				Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(388);
			}
		} else if (item_type == "9") {
			getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", item_id)[0];
			item_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["sprite"]);
			item_sprite.scale = new Vector3(1.5f, 1.5f, 1f);
			
			Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
			Object_info_title.GetComponent<SysFontText>().Text = string.Empty;
			Object_info_name.GetComponent<SysFontText>().Text = getDB["name"];
		} else {
			item_sprite.SetSprite("UI_present_icon");
			Object_info_no.GetComponent<SysFontText>().Text = string.Empty; 
			Object_info_title.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
			Object_info_name.GetComponent<SysFontText>().Text = string.Empty;
		}
		
		
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
		// Because && short-circuits, SetVoiceAsset never reads voice_detail from an item row.
		load_asset = false;
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	/// <summary>
	/// Does nothing unless a mandrake bundle has loaded and voice_detail is not "-". Otherwise it
	/// loads "{voice_detail}.unity3d".
	/// </summary>
	void SetVoiceAsset() {
		if (load_asset && getDB["voice_detail"] != "-") {
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["voice_detail"]), LoadVoiceAsset);
		}
	}
	
	/// <summary>
	/// The clip is named after voice_detail. The bundle is stored even when the clip is missing, so
	/// it can still be unloaded. A clip that is found plays at Memory.Instance.VolumeSE.
	/// </summary>
	void LoadVoiceAsset(AssetBundle tmp_AssetBundle) {
		AudioClip tmp_Audio_Clip = tmp_AssetBundle.Load(getDB["voice_detail"]) as AudioClip;	
		voice_asset = tmp_AssetBundle;			
		if(tmp_Audio_Clip) {
			int playIndex = SoundManager.GetSingleton().PlayClip(tmp_Audio_Clip, false, 0);
			SoundManager.GetSingleton().SetVolume(playIndex, Memory.Instance.VolumeSE);
		}
	} 
	
	/// <summary>
	/// Plays sound effect 2, then asks the FSM to close the window.
	/// </summary>
	private void CloseWin() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	/// <summary>
	/// Unload(true) also destroys the objects loaded from each bundle, including the mandrake
	/// atlas.
	/// </summary>
	private void UnloadAsset() {
		if (voice_asset != null) {
			voice_asset.Unload(true);
		}
		if (Memory.Instance.get_AssetBundle_MandrakeDetail != null) {
			Memory.Instance.get_AssetBundle_MandrakeDetail.Unload(true);
		}
	}
	
	private void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
	
	/// <summary>
	/// Assets are released first for every type. Only the plain "mandrake" path then shows loading,
	/// asks the sprinkler for a new reduce time, and clears Show_New_Info.
	/// </summary>
	public void AcceptRain() {
		UnloadAsset();
		if(set_type == "mandrake") {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			GameObject.Find("0_Sprinkler").GetComponent<Garden_item_sprinker>().FindNewReduceTime();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Show_New_Info = false;
		}
	}
	
}
