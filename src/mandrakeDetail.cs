/*
 * Shows a detail window for one mandrake. ViewMandrakeStart sets the day or night background,
 * reads the mandrake's data row into getDB and loads its sprite bundle. Type 2 takes the "Mix"
 * chain, which uses a bundle named by the "asset" column; other types take the normal chain, which
 * uses a group bundle. Each chain sets the sprite and, if the row names a voice, loads a voice
 * bundle first. It then fills the labels and fires "show_win". Both bundles are kept in
 * Memory.Instance so UnloadAsset can release them. The logo is downloaded separately, and voice
 * playback goes through SoundManager channels.
 */
using OwlCodeExtensions;
using System.Collections.Generic;
using UnityEngine;

public class mandrakeDetail : MonoBehaviour
{
    /// <summary>
    /// Type of the mandrake on view. Type 0 shows the mastery section, and type 2 takes the Mix
    /// chain.
    /// </summary>
    int get_mandrake_type;
    /// <summary>
    /// The data row keyed by column name. Every callback in the chain reads it, so
    /// ViewMandrakeStart must set it before any bundle callback runs.
    /// </summary>
    Dictionary<string, string> getDB;
    /// <summary>
    /// Channel of the last detail voice. It starts at 0, which VoicePlay treats as nothing playing.
    /// </summary>
    int get_voice_chanel;

    #region [ Show Set Background. ]

    void ChangeBackground()
    {
        // Day means day_start <= hour < night_start. For example, with 6 and 18, hours 6 to 17
        // give BG_0 and BGM 0, and hour 18 gives night. If night_start is not above day_start, it
        // is always night.
        if( msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt())
        {
            // MainBGM_Play_ID is the track the bottom menu restores when leaving menu4.
            Memory.Instance.MainBGM_Play_ID = 0;
            background.SetSprite("Garden_BG_0");
        }
        else
        {
            Memory.Instance.MainBGM_Play_ID = 5;
            background.SetSprite("Garden_BG_1");
        }
    }

    #endregion

    #region [ Show Mandrake Start. ]

    public void ViewMandrakeStart(int mandrake_type, int mandrake_id)
	{
        ChangeBackground();

        get_mandrake_type = mandrake_type;
        getDB = new Dictionary<string, string>();
        getDB = msystem.GetMandrakeData(mandrake_type.ToString(), mandrake_id.ToString());

        if (mandrake_type == 2)
        {
            // For type 2 the bundle is "{asset}.unity3d". Otherwise it is
            // "mand_group_{group}.unity3d", and its collection is named "atlas_mand_group{group}"
            // in ShowMandrake.
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d",getDB["asset"]), ShowMandrakeMix);
        }
        else
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("mand_group_{0}.unity3d",getDB["group"]), ShowMandrake);
        }
    }

    #endregion

    #region [ Show Mandrake Rare ]

    void ShowMandrakeMix(AssetBundle tmp_AssetBundle)
	{
        tk2dSpriteCollectionData assetsprite = tmp_AssetBundle.Load(getDB["asset"], typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;

		List<object> atlastexture = new List<object>();
		List<object> atlasmaterial = new List<object>();
		// Loads "atlas{i}" and "atlas{i} material" for each texture in the collection. For
		// example, two textures load atlas0, atlas0 material, atlas1 and atlas1 material.
		for (int i = 0; i < assetsprite.textures.Length; i++)
		{
            atlastexture.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            atlasmaterial.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		mandrake_panel.SetSprite(assetsprite, getDB["sprite"]);
        // Kept globally so UnloadAsset can release it later with Unload(true).
        Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle;

		// "-" in voice_detail means no voice, so the info step runs straight away. The same marker
		// also hides the voice actor row.
		if (getDB["voice_detail"] != "-")
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle( string.Format("{0}.unity3d",getDB["voice_detail"]) , LoadVoiceAssetMix);
        }
        else
        {
            ChangeMandrakeMixInfo();
        }
	}

    void LoadVoiceAssetMix(AssetBundle tmp_AssetBundle)
    {
        // The voice bundle contains a clip with the same name as the bundle's voice_detail value.
        voice_clip = tmp_AssetBundle.Load(getDB["voice_detail"]) as AudioClip;
        Memory.Instance.get_AssetBundle_VoiceDetail = tmp_AssetBundle;
        ChangeMandrakeMixInfo();
    }
    #endregion

    #region [ Show Mandrake Normal ]
    AudioClip voice_clip;
    AudioClip harvest_clip;
    void ShowMandrake(AssetBundle tmp_AssetBundle)
    {
        tk2dSpriteCollectionData assetsprite = tmp_AssetBundle.Load(string.Format("atlas_mand_group{0}", getDB["group"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;

		List<object> atlastexture = new List<object>();
		List<object> atlasmaterial = new List<object>();
		for (int i = 0; i < assetsprite.textures.Length; i++)
        {
            atlastexture.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            atlasmaterial.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }
		mandrake_panel.SetSprite(assetsprite, getDB["sprite"]);
        Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle;

        if (getDB["voice_detail"] != "-")
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle( string.Format("{0}.unity3d", getDB["voice_detail"]) , LoadVoiceAsset);
        }
        else
        {
            ChangeMandrakeInfo();
        }
    }

    void LoadVoiceAsset(AssetBundle tmp_AssetBundle)
    {
        voice_clip = tmp_AssetBundle.Load(getDB["voice_detail"]) as AudioClip;
        Memory.Instance.get_AssetBundle_VoiceDetail = tmp_AssetBundle;
        ChangeMandrakeInfo();
    }
    #endregion

    #region [ Change Mandrake Rare Info ]
    void ChangeMandrakeMixInfo()
	{
		// Grade "0" hides the grid. Otherwise the first grade children are active: grade 3 with 5
		// children activates children 0 to 2 and deactivates 3 and 4. A grade above the child
		// count activates all.
		if (getDB["grade"] == "0")
		{
			grid_panel.SetActive(false);
		}
		else
		{
            for (int i = 1; i <= grid_panel.transform.childCount; i++)
            {
                if (i <= getDB["grade"].ToInt())
                {
                    grid_panel.transform.GetChild(i - 1).gameObject.SetActive(true);
                }
                else
                {
                    grid_panel.transform.GetChild(i - 1).gameObject.SetActive(false);
                }
            }
			// Makes the grid lay out again after its active children change.
			grid_panel.GetComponent<UIGrid>().repositionNow = true;
		}
		string tmp_label1 = string.Format(msystem.TextLoad(107), getDB["no"], getDB["category_name"]);
        // Uses discript_1 of the first db_seed_list row whose item_id equals this mandrake's
        // group.
        string tmp_label2 = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", getDB["group"])[0]["discript_1"];
		label_no_group.Text =  string.Format("{0}{1}{2}",tmp_label1,System.Environment.NewLine, tmp_label2);
        label_title.Text = getDB["character_title"];
        label_name.Text = getDB["character_name"];
		// The data marks line breaks with the literal text "/n", which is replaced with real
		// newlines.
		label_info1.Text = getDB["dis1"].Replace("/n", System.Environment.NewLine);
		label_info2.Text = getDB["dis2"].Replace("/n", System.Environment.NewLine);
        // The string "null", not an empty value, means there is no logo. The logo object is then
        // destroyed for good.
        if (getDB["ci_logo"] != "null")
        {
            ReloadTexture(getDB["ci_logo"]);
        }
        else
        {
            Destroy(logo_image);
        }
        if (getDB["no"] == "event")
        {
            rare_icon.GetComponent<tk2dBaseSprite>().SetSprite("UI_event_icon");
        }
        if (getDB["voice_detail"] != "-")
        {
            obj_voice_actor.SetActive(true);
            label_voice_actor.Text = getDB["voice_actor"];
        }
        else
        {
            obj_voice_actor.SetActive(false);
        }
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
    #endregion

    #region [ Change Mandrake Normal Info ]
    void ChangeMandrakeInfo()
    {
        if (getDB["grade"] == "0")
        {
            grid_panel.SetActive(false);
        }
        else
        {
            for (int i = 1; i <= grid_panel.transform.childCount; i++)
            {
                if (i <= getDB["grade"].ToInt())
                {
                    grid_panel.transform.GetChild(i - 1).gameObject.SetActive(true);
                }
                else
                {
                    grid_panel.transform.GetChild(i - 1).gameObject.SetActive(false);
                }
            }
            grid_panel.GetComponent<UIGrid>().repositionNow = true;
        }
        string tmp_label1 = string.Format(msystem.TextLoad(107), getDB["no"], getDB["category_name"]);
        string tmp_label2 = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", getDB["group"])[0]["discript_1"];
        label_no_group.Text = string.Format("{0}{1}{2}", tmp_label1, System.Environment.NewLine, tmp_label2);
        label_title.Text = getDB["character_title"];
        label_name.Text = getDB["character_name"];
        
        // Text 148 is formatted with the coin value and the owned count from msystem.GetMandCount.
        label_coin_harvest.Text = string.Format(msystem.TextLoad(148), getDB["coin"], msystem.GetMandCount(get_mandrake_type, getDB["id"].ToInt()));

        label_info1.Text = getDB["dis1"].Replace("/n", System.Environment.NewLine);
        label_info2.Text = getDB["dis2"].Replace("/n", System.Environment.NewLine);

        // For example, time 90 gives CeilToInt(1.5) = 2 with text 150, and time 45 is shown as-is
        // with text 149.
        if ( getDB["time"].ToInt() >= 60 )
        {
            label_time.Text = string.Format(msystem.TextLoad(150), Mathf.CeilToInt(getDB["time"].ToSingle()/60.0f));
        }
        else
        {
            label_time.Text = string.Format(msystem.TextLoad(149), getDB["time"]);
        }

        if (get_mandrake_type == 0)
        {
            normal_only.SetActive(true);
            rare_icon.SetActive(false);

            int get_tmp_count = msystem.GetMandCount(get_mandrake_type, getDB["id"].ToInt());
            float get_tmp_master = getDB["master_count"].ToSingle();

            label_master.Text = string.Format(msystem.TextLoad(151), get_tmp_count, get_tmp_master);
            // The gauge width runs from 20 up to 150. For example, 30 of 60 gives 0.5 * 130 + 20 =
            // 85, and a count at or above master_count fills it to 150.
            if (get_tmp_count >= get_tmp_master)
            {
                gauge_master.dimensions = new Vector2(150,18);
            }
            else
            {
                gauge_master.dimensions = new Vector2((get_tmp_count / get_tmp_master) * 130f + 20 , 18);
            }
        }
		else
		{
			normal_only.SetActive(false);
            rare_icon.SetActive(true);
        }

        // This is applied after rare_icon's active state is set. For type 0 the icon is inactive,
        // so the event sprite is only visible on other types.
        if (getDB["no"] == "event")
        {
            rare_icon.GetComponent<tk2dBaseSprite>().SetSprite("UI_event_icon");
        }

        if (getDB["ci_logo"] != "null")
        {
            ReloadTexture(getDB["ci_logo"]);
        }
        else
        {
            Destroy(logo_image);
        }

        if (getDB["voice_detail"] != "-")
        {
            obj_voice_actor.SetActive(true);
            label_voice_actor.Text = getDB["voice_actor"];
        }
        else
        {
            obj_voice_actor.SetActive(false);
        }

        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }
    #endregion

    void CloseWin()
	{
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
    void ResetBackbutton()
    {
        Memory.Instance.BackButton = false;
    }

    void UnloadAsset()
    {
        if (Memory.Instance.get_AssetBundle_MandrakeDetail != null)
        {
            // Unload(true) also destroys the objects loaded from the bundle, including the sprite
            // collection and the voice clip.
            Memory.Instance.get_AssetBundle_MandrakeDetail.Unload(true);
        }
        if (Memory.Instance.get_AssetBundle_VoiceDetail != null)
        {
            Memory.Instance.get_AssetBundle_VoiceDetail.Unload(true);
        }
    }
    #region [ 워터마크 이미지 ]
    /// <summary>
    /// A failed download removes the logo object instead of leaving it empty.
    /// </summary>
    void dlg_Fail( string arg_error )
    {
        Destroy(logo_image);
    }

    public void ReloadTexture( string load_logo)
    {
        // Builds "{serverUrl_Resource}/{LogoResourceFolder}/{logo}.png", where the folder comes
        // from the dev settings.
        string url = string.Format("{0}/{1}/{2}.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("LogoResourceFolder"), load_logo);
        GetComponent<WebImageDownLoader>().Load(url, dlg_ReloadTexture, dlg_Fail);
    }

    void dlg_ReloadTexture( Texture2D arg_Texture )
    {
        // The texture is written into the FSM's "Texture" variable before "set_texture" fires, so
        // the FSM reads the new value.
        logo_image.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
        logo_image.GetComponent<PlayMakerFSM>().Fsm.Event("set_texture");
    }

    void OpenLogoLink()
    {
        // The string "null" in the url column means the logo has no link.
        if (getDB["url"] != "null")
        {
            Application.OpenURL(getDB["url"]);
        }
    }
    #endregion

    #region [ Sound / Voice ]
    void VoicePlay()
    {
		// Stops the previous detail voice so repeated taps do not overlap.
		if (get_voice_chanel > 0)
		{
			SoundManager.GetSingleton().StopChannel(get_voice_chanel);
		}
        get_voice_chanel = SoundManager.GetSingleton().PlayClip(voice_clip, false, 0);
        // Volume is applied after PlayClip, on the channel number it returned.
        SoundManager.GetSingleton().SetVolume(get_voice_chanel, Memory.Instance.VolumeVOICE);
    }

    void VoiceHarvest()
    {
        if (getDB["voice"] != "-")
        {
            // The clip comes from Memory.Instance.VoiceHarvest keyed by the "voice" column. The
            // channel is not kept, so harvest voices are never stopped here.
            int tmp_voice_ch = SoundManager.GetSingleton().PlayClip(Memory.Instance.VoiceHarvest[getDB["voice"]], false, 0);
            SoundManager.GetSingleton().SetVolume(tmp_voice_ch, Memory.Instance.VolumeVOICE);
        }
    }
    #endregion

    /// <summary>
    /// Scene references set in the inspector. The info steps and the background, logo and voice
    /// handlers write to them.
    /// </summary>
    public tk2dBaseSprite mandrake_panel;
    public GameObject grid_panel;
	public GameObject rare_icon;
	public GameObject normal_only;
	public SysFontText label_no_group;
	public SysFontText label_title;
	public SysFontText label_name;
	public SysFontText label_time;
	public SysFontText label_coin_harvest;
	public SysFontText label_master;
	public tk2dSlicedSprite gauge_master;
	public SysFontText label_info1;
	public SysFontText label_info2;
	public tk2dBaseSprite background;
    public GameObject logo_image;
    public GameObject obj_voice_actor;
    public SysFontText label_voice_actor;
}
