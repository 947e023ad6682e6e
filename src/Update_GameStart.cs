/*
 * Drives startup from asset download through server checks to the title scene as a chain of
 * callbacks, each step starting the next. Start resets shared Memory state and asks the version
 * checker about the agreed asset version. Dialog answers then lead to UpdateStart or a forced
 * reload, and Update polls the AssetBundleLoader each frame until the main list, and optionally
 * the voice list, is fully loaded. Update_Complete then runs numbered stages in order: database
 * tables, voice asset lists, app version, account, server time, two icon atlases and the title
 * scene. Progress is shown through the Label_State and DownLoad_ fields, and most results land in
 * Memory.Instance for later scenes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OwlCodeExtensions;

public class Update_GameStart : MonoBehaviour {
	public SysFontText Label_State;
	public SysFontText DownLoad_PrograssText;
	public SysFontText DownLoad_PrograssCountText;
	public tk2dSlicedSprite DownLoad_PrograssBar;
	public GameObject ReDownLoad_Btn;
	public GameObject GRB_Icon;
	/// <summary>
	/// patchStart, check, download_voice_file and voice_check together choose what Update polls:
	/// the main list while patchStart is set and check is not, the voice list once
	/// download_voice_file and check are set, and nothing after voice_check.
	/// </summary>
	bool patchStart = false;
	bool download_voice_file = false;
	bool check = false;
	bool voice_check = false;
	/// <summary>
	/// Both loader fields are filled by GetComponent on this object, so they hold the same
	/// AssetBundleLoader component; only the list file it is pointed at differs.
	/// </summary>
	AssetBundleLoader AB_loader = null;
	AssetBundleLoader AB_loader_voice = null;
	string set_versionStr = null;
	/// <summary>
	/// ShowVersionChigauAlert treats 0 as needing a confirm before updating and any other value as
	/// starting the update directly.
	/// </summary>
	public int set_versionStat;
	/// <summary>
	/// Denominator of the "n / 8" stage counter shown from Update_Complete through LoadTitle.
	/// </summary>
	int process_max_count = 8;

	/// <summary>
	/// Matched by position to the detail rows of the first story in DefaultSettingLoad, so it needs
	/// at least as many clips as those rows.
	/// </summary>
	public AudioClip[] voice_story_01_01 = new AudioClip[]{};

	private ConnectInfo connectInfo;

	void Awake(){
		// Reuses a ConnectInfo already on this object and adds one only when none is found, so one
		// is always present after Awake.
		connectInfo = this.gameObject.GetComponent<ConnectInfo>();
		if( connectInfo == null ) {
			connectInfo = this.gameObject.AddComponent<ConnectInfo>();
		}

		Application.targetFrameRate = 60;

		IgaworksUnityPluginAOS.InitPlugin();
		DontDestroyOnLoad(GameObject.Find("IgaworksUnityPluginAOS"));

		//IGAWorks 체류시간
		IgaworksUnityPluginAOS.Common.startApplication();
		// IGAWorks 아담팝콘 오퍼월 리스너 등록
		IgaworksUnityPluginAOS.OnClosedOfferwallPage -= OnOfferwallClosed;
		// Removing before adding keeps this static handler subscribed once, even if Awake runs
		// again on another instance.
		IgaworksUnityPluginAOS.OnClosedOfferwallPage += OnOfferwallClosed;
		IgaworksUnityPluginAOS.Adpopcorn.setAdpopcornOfferwallEventListener();
		// IGAWorks 체류시간
		IgaworksUnityPluginAOS.Common.startSession();
		
		script_bridge_Util.Initialize();
		script_bridge_DeviceInfo.Initialize();
		script_bridge_IAP.Initialize("db_dev_setting");		// iap 생성 및 함수 지정
		script_bridge_Push.Initialize("db_dev_setting");		// push 생성 및 함수 지정
		script_bridge_Facebook.Initialize();		// facebook 함수 지정
		

		// 첫 설치일 경우 세이브 파일 초기 설정
		if(!msystem.CheckUUID())
		{
			//bgm, se, push 설정값
			Save.SaveBool("SET_BGM", true);
			Save.SaveBool("SET_SE", true);
			Save.SaveBool("SET_PUSH", true);
			//보이스 on / off 설정
			Storage.Save("SET_VOICE", true);
			// On a fresh install these are set directly in memory; VolumeBGM is then overwritten a
			// few lines below from SET_BGM_VOLUME, which is 0.5 at that point.
			Memory.Instance.VolumeBGM = 1f;
			Memory.Instance.VolumeSE = 1f;
			//bgm 볼륨 설정
			Storage.Save("SET_BGM_VOLUME", 0.5f);
			//도움말 확인 여부
			Save.SaveBoolArray("HELPCHECKED", new bool[50]);
		}
		//////////////////////////////////////////////////////////////
		//구버전에서 변경 - 보이스 on / off 설정
		if((bool)Storage.Load("SET_VOICE", true)){
			// Runs on every launch: SET_VOICE reads as true when absent, so such a save is written
			// as true and voice volume set to 1; when it is false, VolumeVOICE keeps its current
			// value.
			Storage.Save("SET_VOICE", true);
			Memory.Instance.VolumeVOICE = 1f;
		}
		Memory.Instance.VolumeBGM = (float)Storage.Load("SET_BGM_VOLUME", 0.5f);
		//////////////////////////////////////////////////////////////
		//최신화면에서 변경 - 사운드 on / off 설정
		if(Load.LoadBool("SET_SE")){
			// When SET_SE is off, VolumeSE keeps whatever value Memory already holds.
			Memory.Instance.VolumeSE = 1f;
		}
	}

	// Use this for initialization
	void Start () {
		Memory.Instance.UI_Layer_1 = null;
		Memory.Instance.UI_Layer_2 = null;
		Memory.Instance.UI_Layer_3 = null;

		SoundManager.GetSingleton().StopOthers();

		// 번들 에 자산 할당 해제
		if(Memory.Instance.get_AssetBundle_MandIcon != null)Memory.Instance.get_AssetBundle_MandIcon.Unload(true);
		// Unload(true) also destroys objects already loaded from each bundle, so anything Memory
		// took from them, such as the icon atlases loaded near the end of this file, is invalid
		// until those bundles are loaded again.
		if(Memory.Instance.get_AssetBundle_MixIcon != null)Memory.Instance.get_AssetBundle_MixIcon.Unload(true);
		if(Memory.Instance.get_AssetBundle_HouseBG != null)Memory.Instance.get_AssetBundle_HouseBG.Unload(true);
		if(Memory.Instance.get_AssetBundle_HouseBlock != null)Memory.Instance.get_AssetBundle_HouseBlock.Unload(true);
		if(Memory.Instance.get_AssetBundle_MandrakeFX != null)Memory.Instance.get_AssetBundle_MandrakeFX.Unload(true);
		if(Memory.Instance.get_AssetBundle_IllustFriend != null)Memory.Instance.get_AssetBundle_IllustFriend.Unload(true);
		if(Memory.Instance.get_AssetBundle_MandrakeDetail != null)Memory.Instance.get_AssetBundle_MandrakeDetail.Unload(true);
		if(Memory.Instance.get_AssetBundle_StoryBG != null)Memory.Instance.get_AssetBundle_StoryBG.Unload(true);
		if(Memory.Instance.get_AssetBundle_StoryMand != null)Memory.Instance.get_AssetBundle_StoryMand.Unload(true);
		if(Memory.Instance.get_AssetBundle_StoryVoice != null)Memory.Instance.get_AssetBundle_StoryVoice.Unload(true);
		if(Memory.Instance.get_AssetBundle_TamhumBG != null)Memory.Instance.get_AssetBundle_TamhumBG.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_1 != null)Memory.Instance.get_AssetBundle_AniGroup_1.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_2 != null)Memory.Instance.get_AssetBundle_AniGroup_2.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_3 != null)Memory.Instance.get_AssetBundle_AniGroup_3.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_4 != null)Memory.Instance.get_AssetBundle_AniGroup_4.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_5 != null)Memory.Instance.get_AssetBundle_AniGroup_5.Unload(true);
		if(Memory.Instance.get_AssetBundle_TutoVoice_1 != null)Memory.Instance.get_AssetBundle_TutoVoice_1.Unload(true);
		if(Memory.Instance.get_AssetBundle_TutoVoice_2 != null)Memory.Instance.get_AssetBundle_TutoVoice_2.Unload(true);
		if(Memory.Instance.get_AssetBundle_TutoVoice_3 != null)Memory.Instance.get_AssetBundle_TutoVoice_3.Unload(true);
		// These lists are cleared after unloading so their bundles are not unloaded a second time
		// later.
		if(Memory.Instance.get_AssetBundle_VoiceDot.Count>0){
			for(int i=0;i<Memory.Instance.get_AssetBundle_VoiceDot.Count;i++){
				Memory.Instance.get_AssetBundle_VoiceDot[i].Unload(true);
				
			}
			Memory.Instance.get_AssetBundle_VoiceDot.Clear();
		}
		if(Memory.Instance.get_AssetBundle_VoiceHarvest.Count>0){
			for(int i=0;i<Memory.Instance.get_AssetBundle_VoiceHarvest.Count;i++){
				Memory.Instance.get_AssetBundle_VoiceHarvest[i].Unload(true);
			}	
			Memory.Instance.get_AssetBundle_VoiceHarvest.Clear();
		}
		if(Memory.Instance.get_AssetBundle_VoiceDetail != null)Memory.Instance.get_AssetBundle_VoiceDetail.Unload(true);
		if(Memory.Instance.get_AssetBundle_Tamhum != null){
			for(int i=0;i<Memory.Instance.get_AssetBundle_Tamhum.Count;i++){
				Memory.Instance.get_AssetBundle_Tamhum[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_Tamhum.Clear();
		}

		Memory.Instance.VoiceHarvest.Clear();
		Memory.Instance.VoiceDot.Clear();

		string releaseState = msystem.SettingDevLoad("release_state");
		// release_state 0, 1 and 2 each pick a matching pair of game and resource URLs; any other
		// value leaves both URLs as Memory already had them.
		if(releaseState.ToInt() == 0){
			Memory.Instance.serverUrl = msystem.SettingDevLoad("GameServerUrl_t");
			Memory.Instance.serverUrl_Resource = msystem.SettingDevLoad("ResourceServerUrl_t");
		}else if(releaseState.ToInt() == 1){
			Memory.Instance.serverUrl = msystem.SettingDevLoad("GameServerUrl_r");
			Memory.Instance.serverUrl_Resource = msystem.SettingDevLoad("ResourceServerUrl_r");
		}else if(releaseState.ToInt() == 2){
			Memory.Instance.serverUrl = msystem.SettingDevLoad("GameServerUrl_d");
			Memory.Instance.serverUrl_Resource = msystem.SettingDevLoad("ResourceServerUrl_d");
		}
		Memory.Instance.AssetBundlesFolder = msystem.SettingDevLoad("AssetBundlesFolder");
		Memory.Instance.AssetBundlesUpdateList = msystem.SettingDevLoad("AssetBundlesUpdateList");
		Memory.Instance.AssetBundlesVoiceList = msystem.SettingDevLoad("AssetBundlesVoiceList");
		Memory.Instance.WateringPotItemID = msystem.SettingDevLoad("WaterItemId").ToInt();
		Memory.Instance.Check_Version = msystem.SettingDevLoad("Version_check");
		Memory.Instance.Check_Version_folder = msystem.SettingDevLoad("Version_folder");

		// Checks the Android folder, e.g. <resource url>/<bundles folder>/Android/, against the
		// version the user last agreed to; CheckDownloadAgree gets a status and the version string
		// that a later dialog answer saves as the agreed version.
		GetComponent<VersionChecker>().IsAvailableConVersion(string.Format("{0}/{1}/{2}/", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, "Android"), Load.LoadString("AgreeAssetDownloadVersion"), CheckDownloadAgree);
	}

	void CheckDownloadAgree(int versionStat, string versionStr){
		// Both values are kept in fields because the dialog answer methods take no parameters; the
		// flag resets put Update back to idle before any download starts.
		set_versionStat = versionStat;
		set_versionStr = versionStr;
		Label_State.Text = "Update Starts";
		patchStart = false;
		check = false;
		download_voice_file = false;
		voice_check = false;
		// A forced re-download is asked before the first-install and version prompts; Confirm gets
		// the answer methods as name strings, so those names must stay in step with the methods
		// below.
		if(Load.LoadBool("ReDownloadAssetForce")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "AgreeReDownLoad", "QuitGame");
		}else{
			if(!Load.LoadBool("AgreeAssetDownload")){
				GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "AgreeFirstDownLoad", "QuitGame");
			}	else {
				// Already agreed once, so only the version status decides whether to ask again.
				ShowVersionChigauAlert();
			}
		}
	}

	void ShowVersionChigauAlert(){
		// Status 0 asks again and, on agreement, saves the new agreed version; any other status
		// starts the update without a dialog and without saving the version.
		if(set_versionStat == 0){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "AgreeFirstDownLoad_v2", "QuitGame");
		}else{
			UpdateStart();
		}
	}

	void AgreeReDownLoad(){
		// Unlike UpdateStart, this also clears check and forces every bundle in the list to load
		// again, so Update tracks the forced download from its first file.
		Save.SaveString("AgreeAssetDownloadVersion",  set_versionStr);
		AB_loader = GetComponent<AssetBundleLoader>();
		AB_loader.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, Memory.Instance.AssetBundlesUpdateList);
		AB_loader.LoadAssetBundles(AgreeReDownLoad);
		patchStart = true;
		check = false;
		AB_loader.ForceLoadAssetBundles();
	}
	
	void AgreeFirstDownLoad(){
		Save.SaveString("AgreeAssetDownloadVersion",  set_versionStr);
		// AgreeAssetDownload stops the first-install prompt on later launches; this path saves
		// VOICE_PLAY_STATE as false before the download starts.
		Save.SaveBool("AgreeAssetDownload", true);
		StoryVoiceDownloadNoAgree();
	}
	void AgreeFirstDownLoad_v2(){
		// Saves the newly agreed version but leaves VOICE_PLAY_STATE as it was stored.
		Save.SaveString("AgreeAssetDownloadVersion",  set_versionStr);
		UpdateStart();
	}

	void DownloadVoiceCheck(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(304), msystem.TextLoad(3), this.gameObject, "StoryVoiceDownloadAgree", "StoryVoiceDownloadNoAgree");
	}
	void StoryVoiceDownloadAgree(){
		// Update_Complete reads VOICE_PLAY_STATE into Memory once the downloads finish.
		Storage.Save("VOICE_PLAY_STATE", true);
		UpdateStart();
	}
	void StoryVoiceDownloadNoAgree(){
		Storage.Save("VOICE_PLAY_STATE", false);
		UpdateStart();
	}
	
	void UpdateStart(){
		AB_loader = GetComponent<AssetBundleLoader>();
		AB_loader.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, Memory.Instance.AssetBundlesUpdateList);
		// Setting patchStart arms the main-list branch of Update, which polls this loader every
		// frame until the loaded count reaches the total.
		AB_loader.LoadAssetBundles(UpdateStart);
		patchStart = true;
	}
	
	void UpdateStart_VoiceFiles(){
		// VOICE_FILE_FULL_DOWN selects a second pass over the voice list; when false the flow goes
		// straight to Update_Complete, which also resets the flag, so the pass runs only while the
		// flag is stored as true.
		if((bool)Storage.Load("VOICE_FILE_FULL_DOWN", false)){
			AB_loader_voice = GetComponent<AssetBundleLoader>();
			// Same loader component as AB_loader, now pointed at the voice list; setting
			// download_voice_file switches Update to its voice branch.
			AB_loader_voice.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, Memory.Instance.AssetBundlesVoiceList);
			AB_loader_voice.LoadAssetBundles(UpdateStart_VoiceFiles);
			download_voice_file = true;
		}else{
			Update_Complete();
		}
	}
	
	void Redownload(){
		ReDownLoad_Btn.SetActive(false);
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "ReDownLoadAsset", "ReDownLoadAssetCancel");
	}
	
	void ReDownLoadAssetCancel(){
	}
	
	/// <summary>
	/// Resets the flags so Update returns to the main-list branch; AB_loader must already be
	/// assigned by UpdateStart or AgreeReDownLoad before this runs.
	/// </summary>
	void ReDownLoadAsset(){
		download_voice_file = false;
		patchStart = true;
		check = false;
		AB_loader.ForceLoadAssetBundles();
	}

	void Update () {
		if(!download_voice_file){
			if(patchStart && !check){
				if(AB_loader.GetCurrentLoadingFile_Name() != null){
					// Bar width grows from 20 to 400 with file progress: at 0.5 it is 0.5 * 380 +
					// 20 = 210, so a full file reaches the same 400 width used as the final stage.
					DownLoad_PrograssBar.dimensions = new Vector2(AB_loader.GetCurrentLoadingFile_Progress()*380.0f + 20.0f, 20.0f);
					// CeilToInt rounds up, so a progress of 0.431 shows as 44 %.
					DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(AB_loader.GetCurrentLoadingFile_Progress()*100) );
					DownLoad_PrograssCountText.Text = string.Format("no.{0} download", AB_loader.GetLoadedFileNumber() );
					// Shows the file name up to its first dot, e.g. icon_mand.unity3d is shown as
					// icon_mand.
					Label_State.Text = AB_loader.GetCurrentLoadingFile_Name().Split('.')[0];
				}
				// UpdateStart_VoiceFiles may set download_voice_file, so the next frame takes the
				// voice branch, which requires check to be true; setting check here covers both of
				// its paths and stops this call from repeating.
				if(AB_loader.GetLoadedFileNumber() == AB_loader.GetTotalFileNumberToLoad() && !check){
					UpdateStart_VoiceFiles();
					check = true;
				}
			}
		}else{
			if(!voice_check && check){
				// Mirrors the main-list branch with AB_loader_voice; voice_check stops
				// Update_Complete from being called on every later frame.
				if(AB_loader_voice.GetCurrentLoadingFile_Name() != null){
					DownLoad_PrograssBar.dimensions = new Vector2(AB_loader_voice.GetCurrentLoadingFile_Progress()*380.0f + 20.0f, 20.0f);
					DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(AB_loader_voice.GetCurrentLoadingFile_Progress()*100) );
					DownLoad_PrograssCountText.Text = string.Format("no.{0} download", AB_loader_voice.GetLoadedFileNumber() );
					Label_State.Text = AB_loader_voice.GetCurrentLoadingFile_Name().Split('.')[0];
				}
				// VOICE_PLAY_STATE is saved as true before Update_Complete reads it into
				// VoicePlayState.
				if(AB_loader_voice.GetLoadedFileNumber() == AB_loader_voice.GetTotalFileNumberToLoad() && !voice_check){
					Storage.Save("VOICE_PLAY_STATE", true);
					Update_Complete();
					voice_check = true;
				}
			}
		}
	}
	
	public void Update_Complete(){
		// With the flag reset, the voice-list pass does not repeat on the next launch unless the
		// flag is stored as true again.
		Storage.Save("VOICE_FILE_FULL_DOWN", false);
		// When only the main list was loaded, this takes VOICE_PLAY_STATE as the dialog path left
		// it, e.g. false after a first-install agreement; a missing value reads as false.
		Memory.Instance.VoicePlayState = (bool)Storage.Load("VOICE_PLAY_STATE", false);
		GetComponent<AssetBundleLoader>().MarkingBackupSkipAttr();
		Label_State.Text = msystem.TextLoad(255);
		float progress = 20;
		// Stages use a 400-wide scale: 20 / 400 * 100 = 5 %, and the bar width of 20 matches the
		// minimum width used during downloads.
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
		DownLoad_PrograssCountText.Text = "1 / "+ process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);
        LoadCopyDatabase();
	}
    void LoadCopyDatabase()
    {
        // SetDatabase receives the bundle; stage 2 and everything after it run only once this
        // callback fires.
        GetComponent<AssetBundleLoader>().GetSingleAssetBundle("Database.unity3d", SetDatabase);
    }
    void SetDatabase(AssetBundle databaseBundle)
    {
        OwlDataAssetComponent.OwlDataAssetManager tmpMng = OwlDataAssetComponent.OwlDataAssetManager.Instance;
        // db_list is loaded first because the names of the other tables are read from its db_name
        // column.
        tmpMng.UpdateDB(databaseBundle, "db_list");
        List<string> tmpDbList = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetStringDataAll("db_list", "db_name");
        foreach (string val in tmpDbList)
        {
            tmpMng.UpdateDB(databaseBundle, val);
        }
        // Unload(false) releases the bundle but keeps the objects already loaded from it, unlike
        // the Unload(true) calls in Start.
        databaseBundle.Unload(false);
        DefaultSettingLoad();
    }

	// IGAWorks 아담팝콘
	static void OnOfferwallClosed(){
		Debug.Log("DevUser - OnOfferwallClosed");
		// Static so it can stay subscribed to the plugin's static event; having no instance, it
		// finds its targets by scene object name: a Menu_Panel clone if one exists, otherwise the
		// Menu_Top on main_top.
		if(GameObject.Find("Menu_Panel(Clone)")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().MainCheckMail();
		}else{
			//ingame menu 및 mission menu
			GameObject.Find("main_top").gameObject.GetComponent<Menu_Top>().MainCheckMail();
		}
	}

	void DefaultSettingLoad(){
		Label_State.Text = msystem.TextLoad(255);
		float progress = 50;
		// 50 / 400 * 100 = 12.5, which CeilToInt shows as 13 %.
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
		DownLoad_PrograssCountText.Text = "2 / "+ process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);

		/////////////////////////////////////////////////////////////////////////////////////////////////
		// 스토리 기본 보이스
		/////////////////////////////////////////////////////////////////////////////////////////////////
		Dictionary<int, Dictionary<string,string>> tmp_value = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_story_detail", "key", OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_story_list", "id", "1")[0]["key"]);
		Memory.Instance.VoiceStory01 = new Dictionary<string, AudioClip>();
		for(int i=0;i<tmp_value.Count;i++){
			if(!Memory.Instance.VoiceStory01.ContainsKey(tmp_value[i]["voice"])) Memory.Instance.VoiceStory01.Add (tmp_value[i]["voice"], voice_story_01_01[i]);
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////
		// 보이스 끝 체크
		/////////////////////////////////////////////////////////////////////////////////////////////////
		string voiceAsset;
		// Both lists are rebuilt from scratch on each run, then filled from the normal, rare and
		// mix tables; "-" marks a row with no such asset.
		Memory.Instance.VoiceHarvestAssets = new List<string>();
		Memory.Instance.VoiceDotAssets = new List<string>();

		List<string> mandIdList = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetStringDataAll("db_mand_list_normal","id");
		foreach(string val in mandIdList){
			Dictionary<string, string> tmpData = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataRow("db_mand_list_normal",val);
			if(tmpData["voice_asset"]!="-"){
				voiceAsset = tmpData["voice_asset"];
				// The Contains check keeps each name once across all three tables, in order of
				// first appearance, so a name shared by a normal and a rare row is listed once.
				if(!Memory.Instance.VoiceHarvestAssets.Contains(voiceAsset)) Memory.Instance.VoiceHarvestAssets.Add (voiceAsset);
			}
			if(tmpData["voice_dot_asset"]!="-"){
				voiceAsset = tmpData["voice_dot_asset"];
				if(!Memory.Instance.VoiceDotAssets.Contains(voiceAsset)) Memory.Instance.VoiceDotAssets.Add (voiceAsset);
			}
		}
		mandIdList = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetStringDataAll("db_mand_list_rare","id");
		foreach(string val in mandIdList){
			Dictionary<string, string> tmpData = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataRow("db_mand_list_rare",val);
			if(tmpData["voice_asset"]!="-"){
				voiceAsset = tmpData["voice_asset"];
				if(!Memory.Instance.VoiceHarvestAssets.Contains(voiceAsset)) Memory.Instance.VoiceHarvestAssets.Add (voiceAsset);
			}
			if(tmpData["voice_dot_asset"]!="-"){
				voiceAsset = tmpData["voice_dot_asset"];
				if(!Memory.Instance.VoiceDotAssets.Contains(voiceAsset)) Memory.Instance.VoiceDotAssets.Add (voiceAsset);
			}
		}
		mandIdList = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetStringDataAll("db_mand_list_mix","id");
		foreach(string val in mandIdList){
			Dictionary<string, string> tmpData = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataRow("db_mand_list_mix",val);
			if(tmpData["voice_asset"]!="-"){
				voiceAsset = tmpData["voice_asset"];
				if(!Memory.Instance.VoiceHarvestAssets.Contains(voiceAsset)) Memory.Instance.VoiceHarvestAssets.Add (voiceAsset);
			}
			if(tmpData["voice_dot_asset"]!="-"){
				voiceAsset = tmpData["voice_dot_asset"];
				if(!Memory.Instance.VoiceDotAssets.Contains(voiceAsset)) Memory.Instance.VoiceDotAssets.Add (voiceAsset);
			}
		}
		// Stage 3 starts only after the table data and voice lists above are in place.
		CheckVersionStart();
	}

	void CheckVersionStart(){
		// Checks a subfolder of the Android path, e.g. <resource url>/<bundles
		// folder>/Android/<Version_folder>/, against Check_Version from the dev settings.
		string each_folder = string.Format("Android/{0}", Memory.Instance.Check_Version_folder);
		
		GetComponent<VersionChecker>().IsAvailableVersion(string.Format("{0}/{1}/{2}/", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, each_folder), Memory.Instance.Check_Version, CheckVersionEnd);
	}

	void CheckVersionEnd(int versionStat){
		// Only status 1 continues the chain; 0 shows an update alert, 2 and 3 show server state
		// images, and any other value ends the sequence with no message.
		if(versionStat == 1) {
			Label_State.Text = msystem.TextLoad(255);
			float progress = 100;
			DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
			DownLoad_PrograssCountText.Text = "3 / "+ process_max_count;
			DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);
			CheckUserAccount();
		}else if(versionStat == 0){
			string updateLink = string.Empty;
			// The store name setting picks which update link key is read; a name not listed here
			// leaves the link empty.
			switch(msystem.SettingDevLoad("Store_Name"))
			{
				case "G":
					updateLink = msystem.SettingLoad("UpdateLink_ANDROID");
					break;
				case "T":
					updateLink = msystem.SettingLoad("UpdateLink_TSTORE");
					break;
				case "N":
					updateLink = msystem.SettingLoad("UpdateLink_NSTORE");
					break;
			}
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(1
			), msystem.TextLoad(2), 2, updateLink);
		}else if(versionStat == 2){
			//점검
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowServerState(string.Format("{0}/{1}/check_1.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder")));
		}else if(versionStat == 3){
			//긴급점검
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowServerState(string.Format("{0}/{1}/check_2.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder")));
		}
	}
	
	void CheckUserAccount(){	// 기존 사용자 인지 체크
		// Only a device with a saved UUID is checked against the server; without one, stage 4 is
		// skipped and the counter goes from 3 / 8 straight to 5 / 8 in SetDayNight.
		if(msystem.CheckUUID()){
			msystem.LoadUUID();
			
			//---------------------------여기서부터 서버에 디바이스 uuid 로 체크---------------------------
			string tmpPostUrl = Memory.Instance.serverUrl + "/ajax_GetAccountInfo_v2.aspx";

			Dictionary<string, string> tmpDics = new Dictionary<string, string>();
			tmpDics.Add("uuid", Memory.Instance.uuid);
			tmpDics.Add("user_key", Memory.Instance.userkey);
			// A response goes to CheckedAccount as AccountInfo_v2; a failed request goes to
			// Fail_Connect.
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AccountInfo_v2>(tmpPostUrl, tmpDics, CheckedAccount, Fail_Connect);
		}else{
			CheckDayNight();
		}
	}

	void Fail_Connect(int result, string message) {
		// Any connection failure asks whether to retry the account check; the server time request
		// shares this handler, so its failures also restart from the account check.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(278), msystem.TextLoad(279), this.gameObject, "CheckUserAccount", "QuitGame");
	}

	void CheckedAccount(AccountInfo_v2 accountInfo){
		///////////////////////
		Label_State.Text = msystem.TextLoad(255);
		float progress = 150;
		// 150 / 400 * 100 = 37.5, which CeilToInt shows as 38 %.
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
		DownLoad_PrograssCountText.Text = "4 / "+ process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);
		///////////////////////
		//정상적인 연결
		if(accountInfo.result == 0){
			// Types 1 and 2 both keep the returned ID and set Account to the same number; any
			// other type clears the ID and sets Account to 0.
			if(accountInfo.accountType == 1){
			//닉네임 유저
				Memory.Instance.userid = accountInfo.accountID;
				Memory.Instance.Account = 1;
			}else if(accountInfo.accountType == 2){
			//Fb 유저
				Memory.Instance.userid = accountInfo.accountID;
				Memory.Instance.Account = 2;
			}else{
			//계정 없음
				Memory.Instance.userid = null;
				Memory.Instance.Account = 0;
			}
			// Only a result of 0 continues to the server time request; the account-missing result
			// offers NewStart or quitting, and other results stop at an alert.
			CheckDayNight();
		}else if(accountInfo.result==(int)GlobalConsts.ErrorNumber.NotExistAccountFromUUID){
			//기기 변경 체크
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(268), msystem.TextLoad(320), this.gameObject, "NewStart", "QuitGame");
		}else{
			//통신에러
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(269), msystem.TextLoad(4), 4, "");
		}
	}
	
	void NewStart(){
		// Wipes saved data and resets the user fields in Memory, then loads the 0_logo scene
		// asynchronously.
		Save.DeleteAll();

		Memory.Instance.userid = null ;
		Memory.Instance.userkey = null;
		Memory.Instance.user_nick = null;
		Memory.Instance.Account = 0;
		Save.SaveInt("TITLEILLUST", 0);
		Memory.Instance.LoadUserData = null;
		Memory.Instance.LoadCoolTime = new string[20];
		Memory.Instance.LoadFlowerData = new string[20];
		Memory.Instance.LoadBookDataNormal = new DataSlotList();
		Memory.Instance.LoadBookDataRare = new DataSlotList();
		Memory.Instance.LoadShopItem = new DataSlotList();
		Memory.Instance.LoadTutoData = new DataSlotList();
		Memory.Instance.MaterialData = new DataSlotList();
		Memory.Instance.LoadIllustData = null;
		Memory.Instance.LoadMandrake3 = null;
		Memory.Instance.LoadTamhumData = null;
		Application.LoadLevelAsync("0_logo");
	}
	
	void QuitGame(){
		Application.Quit();
	}


	public void CheckDayNight(){
		// Reached after a successful account check and directly for a device with no saved UUID.
		string tmpPostUrl = Memory.Instance.serverUrl + "/ajax_GetServerTime.aspx";
		Dictionary<string, string> tmpDics = new Dictionary<string, string>();

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetServerTimeResult>(tmpPostUrl, tmpDics, SetDayNight, Fail_Connect);
	}

	void SetDayNight(GetServerTimeResult result){
		Label_State.Text = msystem.TextLoad(255);
		float progress = 200;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
		DownLoad_PrograssCountText.Text = "5 / "+ process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);
		// Only the hour of the server time is kept.
		Memory.Instance.SeverTimeHour = result.server_datetime.Hour;
		SetAssetBundleIconMandrake_GameStart();
	}
	
	void SetAssetBundleIconMandrake_GameStart(){
		// The two icon bundles load one after the other; each callback starts the next step.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mand.unity3d", GetAssetBundleIconMandrake);
	}
	void GetAssetBundleIconMandrake(AssetBundle tmp_AssetBundle){
		Label_State.Text = msystem.TextLoad(255);
		float progress = 250;
		// 250 / 400 * 100 = 62.5, which CeilToInt shows as 63 %.
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
		DownLoad_PrograssCountText.Text = "6 / "+ process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);
		// Loads the sprite collection first, then one texture and one material for each texture it
		// lists, e.g. three textures load atlas0 to atlas2 and "atlas0 material" to "atlas2
		// material".
		Memory.Instance.Asset_icon_mand_asset_col = tmp_AssetBundle.Load("atlas_bookicon_mand", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmp_asset_atlas = Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData;
		Memory.Instance.Asset_icon_mand_asset_atlas = new List<object>();
		Memory.Instance.Asset_icon_mand_asset_mat = new List<object>();
		for(int i=0;i<tmp_asset_atlas.textures.Length;i++){
			Memory.Instance.Asset_icon_mand_asset_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			Memory.Instance.Asset_icon_mand_asset_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		// The bundle stays open in Memory so the loaded atlases remain valid; the next time Start
		// runs it is unloaded with Unload(true).
		Memory.Instance.get_AssetBundle_MandIcon = tmp_AssetBundle;
		SetAssetBundleIconMix_GameStart();
	}
	
	void SetAssetBundleIconMix_GameStart(){
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", GetAssetBundleIconMix);
	}
	
	void GetAssetBundleIconMix(AssetBundle tmp_AssetBundle){
		Label_State.Text = msystem.TextLoad(255);
		float progress = 300;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
		DownLoad_PrograssCountText.Text = "7 / "+ process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);
		// Same pattern as the icon_mand bundle, using the atlas_icon_mix collection.
		Memory.Instance.Asset_icon_mix_asset_col = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmp_asset_atlas = Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData;
		Memory.Instance.Asset_icon_mix_asset_atlas = new List<object>();
		Memory.Instance.Asset_icon_mix_asset_mat = new List<object>();
		for(int i=0;i<tmp_asset_atlas.textures.Length;i++){
			Memory.Instance.Asset_icon_mix_asset_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			Memory.Instance.Asset_icon_mix_asset_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		// Kept open in Memory for the same reason as the icon_mand bundle and unloaded by Start in
		// the same way.
		Memory.Instance.get_AssetBundle_MixIcon = tmp_AssetBundle;
		LoadTitle();
	}

	void LoadTitle(){
		// Cleared only at this last step, so if any earlier step stops the sequence, the forced
		// re-download prompt appears again on the next launch.
		Save.SaveBool("ReDownloadAssetForce", false);
		Label_State.Text = msystem.TextLoad(255);
		float progress = 400;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt( progress / 400.0f * 100 ));
		DownLoad_PrograssCountText.Text = "8 / "+ process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2( progress, 20);
		// Replaces the stage label set just above before the title scene starts loading
		// asynchronously.
		Label_State.Text = "Now Loading Game";
		Application.LoadLevelAsync("2_title");
	}
}
