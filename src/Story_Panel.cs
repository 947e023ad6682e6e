/*
 * Plays a scripted story scene: it reads the story's rows from db_story_list and db_story_detail,
 * then shows one detail row per page with cut-in sprites, speaker name, text and optional voice.
 * Loading is a chain of callbacks: an optional voice bundle whose progress Update tracks, then the
 * background bundle, then the character group bundle, then the PlayMaker event show_win.
 * Story_Page and story_end hold the page state, and next, skip and close all go through
 * ShowStoryDetail or CloseWin. Loaded bundles are kept in Memory.Instance so UnloadAsset can
 * release them and then notify the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OwlDataAssetComponent;

public class Story_Panel : MonoBehaviour
{

	public SysFontText Object_Title_title;
	public GameObject Object_Story_Panel;

	public tk2dBaseSprite Object_Story_BG;
	public tk2dBaseSprite Object_Story_Mandrake_1;
	public tk2dBaseSprite Object_Story_Mandrake_2;
	public tk2dBaseSprite Object_Story_Mandrake_3;
	public SysFontText Object_Story_Name;
	public SysFontText Object_Story_Talk;

	public SysFontText Object_Story_Title;

	public GameObject Object_Finish_Panel;
	
	/// <summary>
	/// Rows from db_story_list that match the story id; only row 0 is read.
	/// </summary>
	private Dictionary<int,Dictionary<string,string>> getDB;
	/// <summary>
	/// Story pages in display order, one row per page, looked up by row 0's key.
	/// </summary>
	private Dictionary<int,Dictionary<string,string>> getDetailDB;

	/// <summary>
	/// Zero-based index into getDetailDB; a value equal to its Count means the story is finished.
	/// </summary>
	private int Story_Page;
	/// <summary>
	/// Illustration id to open after closing; 0 opens none.
	/// </summary>
	private int get_after_illust_id;

	/// <summary>
	/// Set once the finish panel is shown or the story is closed; StoryNext, StorySkip and
	/// StoryClose do nothing while it is true.
	/// </summary>
	private bool story_end;
	private bool get_illust_first;

	private GameObject set_target;
	private string set_msg;

	//添加语音
	private bool voice_download;
	/// <summary>
	/// Set when Update has seen every voice file loaded, so LoadVoiceAsset runs once per download.
	/// </summary>
	private bool voice_check;
	public GameObject Panel_Voice_Check;
	//进度条对象
	public tk2dSlicedSprite Object_Voice_Check_bar;
	private AssetBundleLoader AB_loader_voice;
	/// <summary>
	/// Story id given to ShowStory; id 1 is handled separately for voice.
	/// </summary>
	private int now_story_id;

	#region CallBack
	/// <summary>
	/// Same as ShowStory, but first stores a target object and method name that UnloadAsset
	/// messages when the story is released.
	/// </summary>
	public void ShowStoryTypeMsg(int item_id, int after_illust_id, GameObject a_target, string a_msg)
	{
		set_target = a_target;
		set_msg = a_msg;
		ShowStory(item_id, after_illust_id);
	}
	#endregion
	public void ShowStory(int item_id, int after_illust_id, bool illust_first = false)
	{

		Object_Finish_Panel.SetActive(false);
		
		get_illust_first = illust_first;
		
		get_after_illust_id = after_illust_id;
		// Restarts from the first page.
		Story_Page = 0;
		
		// Turns the main BGM channel down to 0.0001 before the story sound effect plays.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().SetVolume(Memory.Instance.MainBGM_Chanel, 0.0001f, 0.0f);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
		// getDB[0] is read without a check, so item_id must match at least one story row.
		getDB = OwlDataAssetManager.Instance.FindData("db_story_list", "id", item_id.ToString());
		getDetailDB = OwlDataAssetManager.Instance.FindData("db_story_detail", "key", getDB[0]["key"]);

		now_story_id = item_id;
		// Story 1 uses the preloaded VoiceStory01 clips and never downloads. Other stories
		// download voice only when voice playback is on and the row's voice_asset is not "-".
		// Every path ends in DownloadStoryBG.
		if (now_story_id == 1)
		{ 
			Memory.Instance.VoiceStory = Memory.Instance.VoiceStory01;
			DownloadStoryBG ();
		}
		else if(Memory.Instance.VoicePlayState && getDB[0]["voice_asset"] != "-" )
		{
			UpdateStart_VoiceFiles();
		}
		else
		{
			DownloadStoryBG ();
		}

	}


	/// <summary>
	/// 开始下载语音信息
	/// </summary>
	private void UpdateStart_VoiceFiles()
	{
		AB_loader_voice = GetComponent<AssetBundleLoader>();
		// The update list file name is the voice_asset value plus ".cfg", e.g. "v01" gives
		// "v01.cfg".
		AB_loader_voice.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder,String.Format("{0}.cfg",getDB[0]["voice_asset"]));
		AB_loader_voice.LoadAssetBundles(UpdateStart_VoiceFiles);
		

		// Lets Update start tracking progress for this download.
		voice_download = true;
	}

	//强制下载和加载资源文件
	private void UpdateForce_VoiceFiles()
	{
		// Clearing voice_check makes Update watch the forced load and call LoadVoiceAsset again
		// when it completes.
		voice_download = true;
		voice_check = false;
		AB_loader_voice.ForceLoadAssetBundles();
	}

	//加载进度
	private void Update()
	{
		// Tracks only a voice download that has not yet completed.
		if (voice_download && !voice_check)
		{ 
			if (AB_loader_voice.GetCurrentLoadingFile_Name()!=null)
			{
				// Bar width is progress × 1416 + 20: 0 gives 20, 0.5 gives 728, and 1 gives 1436,
				// the full width LoadVoiceAsset sets.
				Object_Voice_Check_bar.dimensions = new Vector2 (AB_loader_voice.GetCurrentLoadingFile_Progress () * 1416 + 20, 20);
			}
			// When the loaded and total file counts match, the voice bundle is opened; voice_check
			// then stops further checks.
			if (AB_loader_voice.GetLoadedFileNumber() ==  AB_loader_voice.GetTotalFileNumberToLoad())
			{ 
				LoadVoiceAsset();
				voice_check =true;
			}
		}
	
	}

	private void LoadVoiceAsset()
	{
		Object_Voice_Check_bar.dimensions = new Vector2(1436f, 20f);
		// Loads "<voice_asset>.unity3d" and continues in LoadVoiceAssetComplete.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(String.Format("{0}.unity3d",getDB[0]["voice_asset"]), new AssetBundleLoader.dlg_LoadAB(LoadVoiceAssetComplete));
	}

	private void LoadVoiceAssetComplete(AssetBundle tmp_AssetBundle){

		// Starts a fresh clip map keyed by clip name, replacing the reference VoiceStory held.
		Memory.Instance.VoiceStory = new Dictionary<string, AudioClip>();
		for(int a = 0 ; a < getDetailDB.Count;a++)
		{ 
			// Several pages may share a clip name; each clip is loaded once, and Add never gets a
			// duplicate key.
			if(!Memory.Instance.VoiceStory.ContainsKey(getDetailDB[a]["voice"]))
			{ 
				Memory.Instance.VoiceStory.Add(getDetailDB[a]["voice"],(tmp_AssetBundle.Load (getDetailDB[a]["voice"]) as AudioClip));
			}
		}
		// Kept so UnloadAsset can release it.
		Memory.Instance.get_AssetBundle_StoryVoice = tmp_AssetBundle;
		DownloadStoryBG();
	
	}

	private void DownloadStoryBG()
	{
		// Hides the voice progress panel by scaling it to zero.
		Panel_Voice_Check.transform.localScale = new Vector3(0f,0f,0f);
		// With story_bg_no 3 this loads "story_bg_3.unity3d"; LoadBGAssetComplete then reads the
		// collection "atlas_story_bg_3" and the sprite "story_bg_3".
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle( String.Format("story_bg_{0}.unity3d",getDB[0]["story_bg_no"]), new AssetBundleLoader.dlg_LoadAB( LoadBGAssetComplete ) );
	}


	//BackGround异步的回调函数
	private void LoadBGAssetComplete(AssetBundle tmp_AssetBundle){
		tk2dSpriteCollectionData tk2dsc_Data = tmp_AssetBundle.Load (String.Format ("atlas_story_bg_{0}", getDB [0] ["story_bg_no"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		List<object> atlas_List_ = new List<object>();
		List<object> atlas_M_List = new List<object>();
		// Loads the texture "atlas{i}" and the material "atlas{i} material" for each texture in
		// the collection, e.g. atlas0 and atlas1 for two textures.
		for (var atlas_loop = 0; atlas_loop<tk2dsc_Data.textures.Length; atlas_loop++) {
			atlas_List_.Add(tmp_AssetBundle.Load(String.Format ("atlas{0}", atlas_loop)));
			atlas_M_List.Add(tmp_AssetBundle.Load(String.Format ("atlas{0} material", atlas_loop)));
		}
			
		Object_Story_BG.SetSprite (tk2dsc_Data, String.Format ("story_bg_{0}",getDB [0] ["story_bg_no"]));

		Memory.Instance.get_AssetBundle_StoryBG = tmp_AssetBundle;
		// The background bundle is stored for UnloadAsset; the next step loads
		// "mand_group_{group}.unity3d".
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle( string.Format("mand_group_{0}.unity3d", getDB [0] ["group"]), new AssetBundleLoader.dlg_LoadAB( ShowMandrake ) );
	}

	private void ShowMandrake (AssetBundle tmp_AssetBundle)
	{
		// The collection name has no underscore before the group: group 2 reads
		// "atlas_mand_group2" from "mand_group_2.unity3d".
		tk2dSpriteCollectionData tk2dsc_Data = tmp_AssetBundle.Load (String.Format ("atlas_mand_group{0}", getDB [0] ["group"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		List<object> atlas_List_ = new List<object>();
		List<object> atlas_M_List = new List<object>();
		for (var atlas_loop = 0; atlas_loop<tk2dsc_Data.textures.Length; atlas_loop++) {
			atlas_List_.Add(tmp_AssetBundle.Load(String.Format ("atlas{0}", atlas_loop)));
			atlas_M_List.Add(tmp_AssetBundle.Load(String.Format ("atlas{0} material", atlas_loop)));
		}
		
		Object_Title_title.Text = getDB [0] ["name"];
		Object_Story_Title.Text = getDB [0] ["name"];
		// Binds all three cut-in sprites to this collection at sprite 0, so ShowStoryDetail can
		// later set them by sprite name alone.
		Object_Story_Mandrake_1.SetSprite (tk2dsc_Data, 0);
		Object_Story_Mandrake_2.SetSprite (tk2dsc_Data, 0);
		Object_Story_Mandrake_3.SetSprite (tk2dsc_Data, 0);

		Memory.Instance.get_AssetBundle_StoryMand = tmp_AssetBundle;

		// End of the load chain; the panel's state machine takes over from here.
		GetComponent<PlayMakerFSM> ().Fsm.Event ("show_win");
	}

	private void StartStory()
	{
		// Plays sound effect 2 and BGM 3 before the state machine begins the first page.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ID(3);
		
		GetComponent<PlayMakerFSM>().Fsm.Event("start_story");
	}

	private void ShowStoryDetail()
	{
		// Past the last page, so it finishes instead of reading a row.
		if (Story_Page >= getDetailDB.Count)
		{ 
			ShowFinish();
			story_end = true;
		}
		else
		{ 
		
			// All three cut-in slots follow one rule. "-" hides the slot by scaling it to zero and
			// resets its FSM to "default". Otherwise the slot is shown at scale 1 with the named
			// sprite and fires the row's effect event, or "default" when the effect is "-".
			if(getDetailDB[Story_Page]["cutin_image1"] != "-")
			{ 
				Object_Story_Mandrake_1.transform.localScale = new Vector3(1f,1f,1f);

				Object_Story_Mandrake_1.SetSprite(getDetailDB[Story_Page]["cutin_image1"]);
				
				if(getDetailDB[Story_Page]["cutin_fx1"] != "-")
				{
					Object_Story_Mandrake_1.GetComponent<PlayMakerFSM>().Fsm.Event(getDetailDB[Story_Page]["cutin_fx1"]);
				}
				else
				{
					Object_Story_Mandrake_1.GetComponent<PlayMakerFSM>().Fsm.Event("default");
				}
			}
			else
			{ 
				Object_Story_Mandrake_1.transform.localScale = new Vector3(0f,0f,0f);
				Object_Story_Mandrake_1.GetComponent<PlayMakerFSM>().Fsm.Event("default");
			}
			
			if(getDetailDB[Story_Page]["cutin_image2"] != "-")
			{ 
				Object_Story_Mandrake_2.transform.localScale = new Vector3(1f,1f,1f);
				
				Object_Story_Mandrake_2.SetSprite(getDetailDB[Story_Page]["cutin_image2"]);
				
				if(getDetailDB[Story_Page]["cutin_fx2"] != "-")
				{
					Object_Story_Mandrake_2.GetComponent<PlayMakerFSM>().Fsm.Event(getDetailDB[Story_Page]["cutin_fx2"]);
				}
				else
				{
					Object_Story_Mandrake_2.GetComponent<PlayMakerFSM>().Fsm.Event("default");
				}
			}
			else
			{ 
				Object_Story_Mandrake_2.transform.localScale = new Vector3(0f,0f,0f);
				Object_Story_Mandrake_2.GetComponent<PlayMakerFSM>().Fsm.Event("default");
			}
			
			if(getDetailDB[Story_Page]["cutin_image3"] != "-")
			{ 
				Object_Story_Mandrake_3.transform.localScale = new Vector3(1f,1f,1f);
				
				Object_Story_Mandrake_3.SetSprite(getDetailDB[Story_Page]["cutin_image3"]);
				
				if(getDetailDB[Story_Page]["cutin_fx3"] != "-")
				{
					Object_Story_Mandrake_3.GetComponent<PlayMakerFSM>().Fsm.Event(getDetailDB[Story_Page]["cutin_fx3"]);
				}
				else
				{
					Object_Story_Mandrake_3.GetComponent<PlayMakerFSM>().Fsm.Event("default");
				}
			}
			else
			{ 
				Object_Story_Mandrake_3.transform.localScale = new Vector3(0f,0f,0f);
				Object_Story_Mandrake_3.GetComponent<PlayMakerFSM>().Fsm.Event("default");
			}
			
			// The talk_target value is fired as an event name on the story panel's state machine.
			Object_Story_Panel.GetComponent<PlayMakerFSM>().Fsm.Event(getDetailDB[Story_Page]["talk_target"]);
			
			Object_Story_Name.Text = getDetailDB[Story_Page]["name"];
			
			// Row text marks line breaks with the two characters "/n", which become real newlines.
			Object_Story_Talk.Text = getDetailDB[Story_Page]["text"].Replace("/n", Environment.NewLine);
			
			// Voice plays for story 1 or when voice playback is on, and then only if both the
			// story and this row name a voice other than "-".
			if (now_story_id ==1 || Memory.Instance.VoicePlayState)
			{
				if(getDB[0]["voice_asset"] != "-" && getDetailDB[Story_Page]["voice"] != "-")
				{
					GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_Talk(getDetailDB[Story_Page]["voice"]);
				}
			}
		}
	}

	private void StoryNext()
	{
		// Ignored after the story has ended; otherwise advances one page, so stepping past the
		// last page shows the finish panel.
		if (this.story_end == false)
		{
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
			this.Story_Page++;
			this.ShowStoryDetail();
		}
	}

	private void JumpSE()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(12);
	}

	private void ShowFinish()
	{
		// Stops the talk voice under the same condition that allowed it to play.
		if (now_story_id ==1 || Memory.Instance.VoicePlayState)
		{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_TalkStop();
		}
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_Stop();
		Object_Finish_Panel.SetActive(true);
		Object_Finish_Panel.GetComponent<PlayMakerFSM>().Fsm.Event("start");
	}

	private void StorySkip()
	{
		if (this.story_end == false)
		{
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
			// Setting the page to Count sends ShowStoryDetail down its finish branch, e.g. 12
			// pages gives page 12.
			this.Story_Page = this.getDetailDB.Count;
			this.ShowStoryDetail();
		}
	}

	private void StoryClose()
	{
		// Closes only before the finish panel appears; story_end then blocks repeated closes.
		if (this.story_end == false)
		{
			CloseWin();
			this.story_end = true;
		}
	}

	private void CloseWin()
	{
		// Opens the follow-up illustration only when one was given, passing get_illust_first along
		// with it.
		if (this.get_after_illust_id != 0)
		{
			UnityEngine.GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailIllustPanel(this.get_after_illust_id.ToString(), this.get_illust_first);
		}
		UnityEngine.GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	private void UnloadAsset()
	{
		// Unload(true) also destroys objects loaded from each bundle, such as the sprite
		// collections and voice clips used here, so this must run only after the panel stops using
		// them.
		if (Memory.Instance.get_AssetBundle_StoryBG != null)
		{
			Memory.Instance.get_AssetBundle_StoryBG.Unload(true);
		}
		
		if (Memory.Instance.get_AssetBundle_StoryMand != null)
		{
			Memory.Instance.get_AssetBundle_StoryMand.Unload(true);
		}
		
		if (Memory.Instance.get_AssetBundle_StoryVoice != null)
		{
			Memory.Instance.get_AssetBundle_StoryVoice.Unload(true);
		}
		
		if (set_target != null)
		{
			
			// Notifies the caller of ShowStoryTypeMsg; DontRequireReceiver means a target without
			// that method raises no error.
			set_target.SendMessage(set_msg, SendMessageOptions.DontRequireReceiver);
			
		}
	}
}
