/*
 * Holds the session's state in one shared object with public fields: server addresses, account
 * keys, screen flags, garden ids, daily reward and friend counts, sound settings and clips, loaded
 * asset bundles with their sprite collections, and cached player data. Any code may read or write
 * these fields directly, and nothing here checks the values. Sprite collections are stored as
 * object and cast where they are used; for example, Friend_Request casts with "as
 * tk2dSpriteCollectionData".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running game's state, kept across scenes. The player's saved data (LoadUserData ...
/// LoadTamhumData) is null until msystem first reads it from PlayerPrefs.
/// </summary>
public class Memory
{
	/// <summary>
	/// Created on the first read of Instance and kept from then on; nothing here replaces or clears
	/// it.
	/// </summary>
	static Memory instance;

	public static Memory Instance {
		get {
			if(instance == null) instance = new Memory();
			return instance;
		}
	}

	// Servers and resources
	public string serverUrl;
	public string serverUrl_Resource;
	public string AssetBundlesFolder;
	public string AssetBundlesUpdateList;
	public string AssetBundlesVoiceList;
	public string Check_Version;
	public string Check_Version_folder;

	// Account and profile
	public string uuid;
	/// <summary>
	/// The key sent as user_key or UserKey in the server requests of the other classes.
	/// Shop_Store_Main sets it to null before reloading the update scene.
	/// </summary>
	public string userkey;
	public string userid;
	public string svkey;
	public int Account;
	public string user_nick;
	public string user_comment;
	/// <summary>
	/// Starts as "1". Friend_Request likewise shows a server avatar of "0" as avatar 1.
	/// </summary>
	public string user_avataid = "1";
	public string user_illustid = "0";
	public string user_badge_id;

	// Screens
	public string SetMenu;
	/// <summary>
	/// Windows clear this flag through their ResetBackbutton methods.
	/// </summary>
	public bool BackButton;
	public GameObject UI_Layer_1;
	public GameObject UI_Layer_2;
	public GameObject UI_Layer_3;

	// Garden: cool time ids of pots 1..4 (index 0 unused), the watering can's item id
	public int[] pot_id = new int[] { 0, (int)GlobalConsts.CoolDownType.Pot_1_Seed, (int)GlobalConsts.CoolDownType.Pot_2_Seed, (int)GlobalConsts.CoolDownType.Pot_3_Seed, (int)GlobalConsts.CoolDownType.Pot_4_Seed };
	/// <summary>
	/// Used as the item id for counting, spending and buying watering cans in the garden and shop
	/// code.
	/// </summary>
	public int WateringPotItemID;
	public int SeverTimeHour;
	public int Push_ID;

	// Daily reward and friends
	public int DDayCount;
	public int DRewardRecv;
	public DateTime DRestTime;
	/// <summary>
	/// Starts empty, keyed by an int.
	/// </summary>
	public Dictionary<int, Dictionary<string, string>> DailyRewardResult = new Dictionary<int, Dictionary<string, string>>();
	public int friendcount;
	public int friendMax;
	public int WaterGetCount;
	public int SetMandrakeCountTemp = -1;
	public int SetIllustCountTemp = -1;

	// Sound
	public float VolumeBGM;
	/// <summary>
	/// Menu_Config sets VolumeSE and VolumeVOICE only to 1 or 0, while VolumeBGM takes any value
	/// from the volume bar.
	/// </summary>
	public float VolumeSE;
	public float VolumeVOICE;
	public bool VoicePlayState;
	/// <summary>
	/// The channel whose volume Menu_Config changes when BGM is set.
	/// </summary>
	public int MainBGM_Chanel;
	public int MainBGM_Play_ID;
	public int MainBGM_Prev = -1;
	/// <summary>
	/// The voice clip dictionaries start empty and are keyed by string.
	/// </summary>
	public Dictionary<string, AudioClip> VoiceDot = new Dictionary<string, AudioClip>();
	public Dictionary<string, AudioClip> VoiceHarvest = new Dictionary<string, AudioClip>();
	public Dictionary<string, AudioClip> VoiceStory = new Dictionary<string, AudioClip>();
	public Dictionary<string, AudioClip> VoiceStory01 = new Dictionary<string, AudioClip>();
	public List<string> VoiceDotAssets = new List<string>();
	public List<string> VoiceHarvestAssets = new List<string>();

	// Asset bundles held, and the sprite collections (tk2dSpriteCollectionData) with their atlases
	public AssetBundle get_AssetBundle_MandIcon;
	public AssetBundle get_AssetBundle_MixIcon;
	public AssetBundle get_AssetBundle_HouseBG;
	public AssetBundle get_AssetBundle_HouseBlock;
	public AssetBundle get_AssetBundle_MandrakeFX;
	public AssetBundle get_AssetBundle_IllustFriend;
	public AssetBundle get_AssetBundle_MandrakeDetail;
	public AssetBundle get_AssetBundle_VoiceDetail;
	public AssetBundle get_AssetBundle_StoryBG;
	public AssetBundle get_AssetBundle_StoryMand;
	public AssetBundle get_AssetBundle_StoryVoice;
	public AssetBundle get_AssetBundle_TamhumBG;
	public AssetBundle get_AssetBundle_AniGroup_1;
	public AssetBundle get_AssetBundle_AniGroup_2;
	public AssetBundle get_AssetBundle_AniGroup_3;
	public AssetBundle get_AssetBundle_AniGroup_4;
	public AssetBundle get_AssetBundle_AniGroup_5;
	public AssetBundle get_AssetBundle_TutoVoice_1;
	public AssetBundle get_AssetBundle_TutoVoice_2;
	public AssetBundle get_AssetBundle_TutoVoice_3;
	public List<AssetBundle> get_AssetBundle_VoiceDot = new List<AssetBundle>();
	public List<AssetBundle> get_AssetBundle_VoiceHarvest = new List<AssetBundle>();
	public List<AssetBundle> get_AssetBundle_Tamhum = new List<AssetBundle>();
	/// <summary>
	/// Cast with "as tk2dSpriteCollectionData" where it is used, which gives null if it holds
	/// anything else.
	/// </summary>
	public object Asset_icon_mand_asset_col;
	public List<object> Asset_icon_mand_asset_atlas = new List<object>();
	public List<object> Asset_icon_mand_asset_mat = new List<object>();
	public object Asset_icon_mix_asset_col;
	public List<object> Asset_icon_mix_asset_atlas = new List<object>();
	public List<object> Asset_icon_mix_asset_mat = new List<object>();
	public object Asset_mand_fx_asset_col;
	public List<object> Asset_mand_fx_asset_atlas = new List<object>();
	public List<object> Asset_mand_fx_asset_mat = new List<object>();
	public object Asset_illust_friend_asset_col;
	public List<object> Asset_illust_friend_asset_atlas = new List<object>();
	public List<object> Asset_illust_friend_asset_mat = new List<object>();

	// The player's data: money and stars by index, cool time and flower records by id, illusts
	// bought ("0" or "1" by item id), mandrakes by kind, items, trips, materials
	public int[] LoadUserData;
	public string[] LoadCoolTime;
	public string[] LoadFlowerData;
	public string[] LoadIllustData;
	public DataSlotList LoadBookDataNormal;
	public DataSlotList LoadBookDataRare;
	public DataSlotList LoadMandrake3;
	public DataSlotList LoadShopItem;
	public DataSlotList LoadTamhumData;
	/// <summary>
	/// LoadTutoData and MaterialData start as empty lists; the other DataSlotList fields stay null
	/// until they are loaded.
	/// </summary>
	public DataSlotList LoadTutoData = new DataSlotList();
	public DataSlotList MaterialData = new DataSlotList();
}
