/*
 This is complicated manager that displays house and user's mandrake.

 */
using UnityEngine;
using System;
using System.Runtime;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;
using OwlDataAssetComponent;
using OwlCodeExtensions;


/// <summary>
/// Builds the mix house panel through a chain of asset bundle callbacks: ShowHouse starts the
/// chain, the house object and house block bundles load next, and GetLoadSettingData picks up to
/// three animation groups from db_mand_list_mix entries whose msystem.GetMandCount(2, id) is above
/// zero. LoadGroupAsset and LoadAniGroup then load those groups one at a time, and
/// LoadVoiceDotAsset and LoadVoiceDot load every listed voice bundle. SettingBuilding then picks
/// the background by server hour, places the characters and house blocks, shows the window and
/// closes the loading screen. Every loaded bundle is stored on Memory.Instance so that UnLoadAsset
/// can release it, and CloseWin calls UnLoadAsset before returning to the house main screen. The
/// now_load_group counter is shared by the group-loading callbacks, so ShowHouse resets it before
/// the chain starts.
/// </summary>
public class House_Panel_Mix : MonoBehaviour {
    public int temp_house_count ;
    /// <summary>
    /// Each child is one character slot; SettingBuilding fills one slot per shown mandrake and
    /// deactivates the slots left over.
    /// </summary>
    public GameObject obj_chara ;
    /// <summary>
    /// Each child of this tiled map is one block frame; SettingBuilding positions the frames from
    /// db_house_block and ResetFocus clears their Focus markers.
    /// </summary>
    public tk2dTiledSprite obj_map ;
    public UIWidget obj_drag_area ;
    public tk2dTextMesh obj_gradeText ;
    
    /// <summary>
    /// Each LoadAniGroup call appends one list of that group's atlas textures, in load order. The
    /// list below does the same for the matching materials.
    /// </summary>
    List<List<object>> Asset_ani_group_asset_atlas = new List<List<object>>();
    List<List<object>> Asset_ani_group_asset_mat = new List<List<object>>();
    /// <summary>
    /// These are the sprite collections from the house_object and house_block bundles.
    /// SettingBuilding uses them to set the item sprites and block sprites.
    /// </summary>
    object load_object_col ;
    object load_block_col  ;
    /// <summary>
    /// Holds distinct anime_asset names, and setShowGroupList holds the at most three of them that
    /// are actually loaded and shown.
    /// </summary>
    List<string> getGroupList ;
    List<string> setShowGroupList ;    

    /// <summary>
    /// Keyed by group name and filled in LoadAniGroup. SettingBuilding reads it to give each
    /// character the animation library of its group.
    /// </summary>
    Dictionary<string,object> Asset_ani_group_clip = new Dictionary<string, object>();

    /// <summary>
    /// Holds the index of the group being loaded, shared by LoadGroupAsset and LoadAniGroup, and
    /// also indexes setShowGroupList and Asset_ani_group_col.
    /// </summary>
    int now_load_group ;
    object[] Asset_ani_group_col ;
    
    // Close Mix Panel
    void CloseWin()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        // Bundles are unloaded before the house main screen opens and this panel is destroyed, so
        // their assets do not stay in memory after the panel is gone.
        UnLoadAsset() ;
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_House_Main() ;
        Destroy(this.gameObject);
    }
    
    string getLoadMixMandrakeGroup ;
    static Dictionary<string , int > eg ;

    // Show house
    public void ShowHouse()
    {
        // The loading screen stays up through the whole callback chain and is closed only at the
        // end of SettingBuilding.
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading ();  
        // Reset so that group loading starts at index 0 each time the house is shown.
        now_load_group = 0 ;
        ResetFocus () ;
        // The callback continues the chain, so the later steps run only after this bundle has been
        // delivered.
        GetComponent<AssetBundleLoader>().GetSingleAssetBundle ("house_object.unity3d", LoadHouseObject) ;
    }

    // Load asset house background
    void LoadHouseObject( AssetBundle tmp_AssetBundle )
    {
        // The collection's texture count sets how many numbered assets are loaded: with 2 textures
        // it loads atlas0, atlas0 material, atlas1 and atlas1 material.
        load_object_col = tmp_AssetBundle.Load("atlas_house_object",typeof(tk2dSpriteCollectionData));
        tk2dSpriteCollectionData tmp_ca = load_object_col as tk2dSpriteCollectionData ;
        List<object> get_ani_atlas = new List<object>(); 
        List<object> get_ani_mat = new List<object>(); 

        for(int cx = 0 ; cx < tmp_ca.textures.Length ; cx ++ ){
            get_ani_atlas.Add(tmp_AssetBundle.Load("atlas"+cx));
            get_ani_mat.Add(tmp_AssetBundle.Load("atlas"+cx+" material"));
        }
        // Kept on Memory.Instance so that UnLoadAsset can release the bundle later.
        Memory.Instance.get_AssetBundle_HouseBG = tmp_AssetBundle ;

        GetComponent<AssetBundleLoader>().GetSingleAssetBundle ("house_block.unity3d", LoadHouseBlocks) ;
    }       



    // Load house blocks
    void LoadHouseBlocks( AssetBundle tmp_AssetBundle )
    {
        load_block_col = tmp_AssetBundle.Load("atlas_house_block",typeof(tk2dSpriteCollectionData));
        tk2dSpriteCollectionData tmp_ca = load_block_col as tk2dSpriteCollectionData ;
        List<object> get_ani_atlas = new List<object>(); 
        List<object> get_ani_mat = new List<object>(); 
        for(int cx = 0 ; cx < tmp_ca.textures.Length ; cx ++ )
        {
            get_ani_atlas.Add(tmp_AssetBundle.Load("atlas"+cx));
            get_ani_mat.Add(tmp_AssetBundle.Load("atlas"+cx+" material"));
        }
        Memory.Instance.get_AssetBundle_HouseBlock = tmp_AssetBundle ;

        GetLoadSettingData () ;
    }

    // Get data to load  
    void GetLoadSettingData()
    {
        // get groups 
        Dictionary<int, Dictionary<string, string>> tmp_MixData = OwlDataAssetManager.Instance.FindData( "db_mand_list_mix", "attribute", "1");
        // The result is indexed 0 to Count-1, so its keys are expected to run consecutively from
        // 0.
        getGroupList = new List<string>() ;
        for(int cx = 0 ; cx < tmp_MixData.Count ; cx ++ )
        {
            // Entries that share one anime_asset add that group only once.
            if( msystem.GetMandCount(2,tmp_MixData[cx]["id"].ToInt() ) >0 && !getGroupList.Contains(tmp_MixData[cx]["anime_asset"]) )
            {
                getGroupList.Add(tmp_MixData[cx]["anime_asset"]) ;
            }
        }

        // get only 3
        setShowGroupList = new List<string>() ;
        // With three or fewer groups all of them are kept, in table order.
        if(getGroupList.Count <=3)
        {
            for(int cx = 0 ; cx < getGroupList.Count ; cx ++ )
            {
                setShowGroupList.Add(getGroupList[cx]) ;
            }
        }
        else
        {
            // Random indexes are drawn until three distinct names are picked, with repeats
            // skipped. The loop ends because this branch runs only when there are more than three
            // distinct names. With five groups, draws of 2, 2, 4, 0 pick groups 2, 4 and 0.
            while(setShowGroupList.Count< 3)
            {
                string tmp_string = getGroupList[UnityEngine.Random.Range(0,getGroupList.Count)] ;
                if(!setShowGroupList.Contains(tmp_string))
                {
                    setShowGroupList.Add(tmp_string) ;
                }
            }
        }

        // prepare
        Asset_ani_group_col = new object[setShowGroupList.Count] ;
        // Starts the group loading; with zero groups it goes straight on to the voice bundles.
        LoadGroupAsset() ;

    }   

    void LoadGroupAsset()
    {
        // Each step loads the bundle named after the group, then LoadAniGroup calls back here with
        // the index advanced, until all groups are loaded.
        if(now_load_group < setShowGroupList.Count)
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle (string.Format("{0}.unity3d", setShowGroupList[now_load_group]), LoadAniGroup) ;
        }
        else
        {
            LoadVoiceDotAsset() ;
        }
    }

    void LoadAniGroup(AssetBundle tmp_AssetBundle )
    {
        // The sprite collection has the group's name, while every group bundle stores its
        // animation library under the name "clip".
        Asset_ani_group_col[now_load_group] = tmp_AssetBundle.Load(setShowGroupList[now_load_group],typeof(tk2dSpriteCollectionData));
        Asset_ani_group_clip.Add(setShowGroupList[now_load_group],tmp_AssetBundle.Load("clip",typeof(tk2dSpriteAnimation))) ;
        tk2dSpriteCollectionData tmp_ca = Asset_ani_group_col[now_load_group] as tk2dSpriteCollectionData ;

        List<object> get_ani_atlas = new List<object>(); 
        List<object> get_ani_mat = new List<object>(); 
        for(int cx = 0 ; cx < tmp_ca.textures.Length ; cx ++ )
        {
            get_ani_atlas.Add(tmp_AssetBundle.Load("atlas"+cx));
            get_ani_mat.Add(tmp_AssetBundle.Load("atlas"+cx+" material"));
        }

        // Both lists grow in group order, so index i matches setShowGroupList[i].
        Asset_ani_group_asset_atlas.Add(get_ani_atlas) ;
        Asset_ani_group_asset_mat.Add(get_ani_mat) ;

        // Each bundle goes into a numbered Memory slot by load order. Since at most three groups
        // are chosen, this method fills only the first three slots.
        switch (now_load_group)
        {
            case 0 :
                Memory.Instance.get_AssetBundle_AniGroup_1 = tmp_AssetBundle ;
            break ;

            case 1 :
                Memory.Instance.get_AssetBundle_AniGroup_2 = tmp_AssetBundle ;
            break ;

            case 2 :
                Memory.Instance.get_AssetBundle_AniGroup_3 = tmp_AssetBundle ;
            break ;

            case 3 :
                Memory.Instance.get_AssetBundle_AniGroup_4 = tmp_AssetBundle ;
            break ;
        }

        // Advanced before recursing so that the next call loads the next group or moves on to the
        // voice bundles.
        now_load_group ++ ;
        LoadGroupAsset() ;
    }

    /// <summary>
    /// The progress count lives on Memory.Instance rather than on this panel, so bundles already
    /// loaded are skipped. UnLoadAsset clears that list, so the next opening starts again at the
    /// first name.
    /// </summary>
    void LoadVoiceDotAsset()
    {

        // The count of loaded voice bundles doubles as the index of the next name in
        // VoiceDotAssets. The loop stops once every listed bundle has been loaded.
        if(Memory.Instance.get_AssetBundle_VoiceDot.Count <Memory.Instance.VoiceDotAssets.Count)
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle (string.Format("{0}.unity3d",Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]), LoadVoiceDot) ;
        }
        else
        {
            SettingBuilding() ;
        }
    }
    void LoadVoiceDot(AssetBundle tmp_AssetBundle)
    {
        // The entries are looked up with the bundle name at the current count, which must happen
        // before the bundle is added below; adding it first would shift the index to the next
        // name.
        Dictionary<int, Dictionary<string, string>> tmp_MixData = OwlDataAssetManager.Instance.FindData( "db_mand_list_mix", "voice_dot_asset", Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]);
        if( tmp_MixData!= null )
        for(int cx = 0 ; cx < tmp_MixData.Count ; cx ++ )
        {
            // Dictionary.Add throws on an existing key, so a voice name shared by several entries
            // or bundles is loaded only the first time.
            if(!Memory.Instance.VoiceDot.ContainsKey(tmp_MixData[cx]["voice_dot"]))
            {
                Memory.Instance.VoiceDot.Add(tmp_MixData[cx]["voice_dot"],tmp_AssetBundle.Load(tmp_MixData[cx]["voice_dot"]) as AudioClip ) ;
            }
        }
        // Adding the bundle raises the count that LoadVoiceDotAsset uses as its next index.
        Memory.Instance.get_AssetBundle_VoiceDot.Add(tmp_AssetBundle) ;

        LoadVoiceDotAsset() ;
    }



    // Setting mandrakes in the building
    void SettingBuilding()
    {
        // Background
        if( msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour 
             && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt() 
            )
        {
            // Day runs from day_start_time inclusive to night_start_time exclusive. With 6 and 18,
            // hour 17 gives the day background and hour 18 gives night. If the day start is not
            // below the night start, the night branch always runs.
            Memory.Instance.MainBGM_Play_ID = 0 ;
            obj_map.SetSprite("house_bg_0") ;
        }
        else
        {
            Memory.Instance.MainBGM_Play_ID = 5 ;
            obj_map.SetSprite("house_bg_1") ;
        }
        // Width / 2 * 2.12 equals width * 1.06, so 1000 gives 1060. Results under 680 are raised
        // to 680, so 500 gives 530 and then 680.
        float new_map_size = (msystem.SettingLoad("mix_house_width").ToSingle()/2f)*2.12f ;
        if(new_map_size<680)
        {
            new_map_size = 680 ;
        }
        // The tiled sprite gets half the computed width and a height of 510, while the drag widget
        // gets the full width.
        obj_map.dimensions = new Vector2(new_map_size/2,510f) ;
        obj_drag_area.width = Mathf.RoundToInt(new_map_size);
        BoxCollider obj_drag_area_box = obj_drag_area.GetComponent<BoxCollider>() ;
        // With the center at half the width, the box spans x from 0 to the width and y from 0 down
        // to -1152.
        obj_drag_area_box.center = new Vector3(new_map_size/2,-576,0)  ;
        obj_drag_area_box.size = new Vector3(new_map_size,1152,0) ;
        
        // These three lists are parallel: index i holds the id, table id and group of one shown
        // mandrake.
        List<int> show_mandrake_table_id = new List<int>();
        List<string> show_mandrake = new List<string>();
        List<string> show_mandrake_group = new List<string>();
        // total ch
        for(int bx=0 ;bx < setShowGroupList.Count ; bx ++ )
        {
            // find point
            Dictionary<int, Dictionary<string, string>> tmp_setWithGroupData = OwlDataAssetManager.Instance.FindData( "db_mand_list_mix", "anime_asset", setShowGroupList[bx]);

            // get only three ;
            int reLoadCount = tmp_setWithGroupData.Count ;
            if( tmp_setWithGroupData.Count> 3 )
                reLoadCount = 3 ;
            // check 1st create mandrake
            for(int cx = 0 ; cx < tmp_setWithGroupData.Count ; cx ++ )
            {
                // Every qualifying entry of each group is shown, and an id already added from an
                // earlier group is skipped.
                if(msystem.GetMandCount(2,tmp_setWithGroupData[cx]["id"].ToInt())>0 && !show_mandrake.Contains(tmp_setWithGroupData[cx]["id"]))
                {
                    show_mandrake.Add(tmp_setWithGroupData[cx]["id"]);
                    show_mandrake_table_id.Add(2) ;
                    show_mandrake_group.Add(setShowGroupList[bx]) ;
                   
                }
            }
        }

        // get enough chara space
        float tmp_space = (new_map_size-80f)/ Mathf.Min(show_mandrake.Count, obj_chara.transform.childCount) ;
        // Each character sits in the middle of its slot. For a width of 1060 with 4 mandrakes and
        // 6 slots, the space is (1060-80)/4 = 245, so x = 122.5, 367.5, 612.5 and 857.5.
        float tmp_half = tmp_space/2f ;
        for(int cx = 0 ; cx < obj_chara.transform.childCount ; cx ++ )
        {
            GameObject tmp_ch = obj_chara.transform.GetChild(cx).gameObject ;
            // Mandrakes beyond the number of slots get no character, and slots beyond the number
            // of mandrakes are hidden.
            if(cx < show_mandrake.Count)
            {
                tmp_ch.transform.localPosition = new Vector3(tmp_space*cx+tmp_half,tmp_ch.transform.localPosition.y,tmp_ch.transform.localPosition.z) ;

                // The same 80-unit margin used for spacing is taken off the house size given to
                // each character.
                tmp_ch.GetComponent<House_Chara>().house_size = new_map_size-80 ;
                tmp_ch.GetComponent<House_Chara>().mandrake_type = show_mandrake_table_id[cx] ; ;
                tmp_ch.GetComponent<House_Chara>().mandrake_id = show_mandrake[cx] ;

                Dictionary<string, string> tmp_mandData  = msystem.GetMandrakeData (show_mandrake_table_id[cx].ToString(),show_mandrake[cx]);


                // Assigns the animation library loaded for this mandrake's group; the clip names
                // below must exist in it.
                tmp_ch.GetComponent<tk2dSpriteAnimator>().Library = Asset_ani_group_clip[show_mandrake_group[cx]] as tk2dSpriteAnimation;  
                tmp_ch.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_lib").Value = show_mandrake_group[cx];
                // The stop, move and touch clips are the mandrake's anime_clip with the suffix _1,
                // _2 or _3.
                tmp_ch.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_stop").Value = string.Format("{0}_1",tmp_mandData["anime_clip"])  ;
                tmp_ch.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_move").Value = string.Format("{0}_2",tmp_mandData["anime_clip"]) ;
                tmp_ch.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_touch").Value = string.Format("{0}_3",tmp_mandData["anime_clip"]) ;
                tmp_ch.GetComponent<House_Chara>().mandrake_voice = tmp_mandData["voice_dot"] ;

                // Runs only after the library, the FSM variables and the voice are set, so the
                // action uses this mandrake's values.
                tmp_ch.GetComponent<House_Chara>().PlayAction() ;
                tmp_ch.name = string.Format("house_chara_{0}",tmp_mandData["anime_clip"])  ;
            }
            else
            {
                // hide;
                tmp_ch.SetActive(false) ;
            }
        }

        // prepare frame
        Dictionary<int, Dictionary<string, string>> tmp_houseData = OwlDataAssetManager.Instance.FindData( "db_house_block", "get", "1");
        // Frames take db_house_block rows with get equal to 1 in order; frames past the row count
        // are hidden.
        for(int cx = 0 ; cx < obj_map.transform.childCount ; cx ++ )
        {
            GameObject tmpFrameOBJ =  obj_map.transform.GetChild(cx).gameObject ; 
            tk2dBaseSprite tmpFrameSprite = tmpFrameOBJ.transform.FindChild("mix_block").GetComponent<tk2dBaseSprite>() ;
            if(cx<tmp_houseData.Count)
            {
                // set 
                tmpFrameOBJ.GetComponent<House_Mix_Block>().block_id = tmp_houseData[cx]["id"];
                // For grid_x 2 and layer 3, x = 328 + 200 = 528, y = 216 + 314 = 530, and z =
                // -0.002 + 2 * -0.001 = -0.004. Higher grid_x and lower layer give a more negative
                // z.
                float tmp_x = ((tmp_houseData[cx]["grid_x"].ToSingle()-1)*328)+200f ;
                float tmp_y = ((tmp_houseData[cx]["layer"].ToSingle()-1)*108)+314f ;
                float tmp_z = (tmp_houseData[cx]["grid_x"].ToSingle()*(-0.001f))
                            +((5-tmp_houseData[cx]["layer"].ToSingle())*(-0.001f) ) ;
                tmpFrameOBJ.transform.localPosition = new Vector3(tmp_x,tmp_y,tmp_z) ;
                // sprite
                tmpFrameSprite.SetSprite(load_block_col as tk2dSpriteCollectionData,tmp_houseData[cx]["sprite_name"]) ;




                for(int bx = 0 ; bx < tmpFrameSprite.transform.childCount ; bx ++ )
                {
                    // Child bx of the block sprite reads the column mix_id_(bx+1), so the first
                    // child uses mix_id_1.
                    string tmp_mix_id = tmp_houseData[cx]["mix_id_"+(bx+1)]  ;
                    
                    // A value of "-" marks an empty place, whose child is hidden.
                    if(tmp_mix_id!="-")
                    {
                        // The item sprite is named by the entry's object_name in db_mand_list_mix
                        // and is shown only when the count is above zero.
                        if(msystem.GetMandCount(2,tmp_mix_id.ToInt())>0)
                        {
                            tk2dBaseSprite tmp_sp = tmpFrameSprite.transform.GetChild(bx).GetComponent<tk2dBaseSprite>();
                            tmp_sp.SetSprite(load_object_col as tk2dSpriteCollectionData,
                            OwlDataAssetManager.Instance.GetDataById ("db_mand_list_mix", "object_name",tmp_mix_id )
                             ) ;
                        }
                        else
                        {
                            tmpFrameSprite.transform.GetChild(bx).gameObject.SetActive(false) ;
                        }
                    }
                    else
                    {
                        tmpFrameSprite.transform.GetChild(bx).gameObject.SetActive(false) ;
                    }
                }
            }
            else
            {
                // hide 
                tmpFrameOBJ.SetActive(false) ;
            }
        }

        // Shows how many mix mandrakes are owned out of the total, as "have/total".
        obj_gradeText.text = string.Format("{0}/{1}",msystem.GetMixMandrakeHaveCount(),msystem.GetMixMandrakeTotalCount()) ;

        // Fired only after all characters and frames are set, so the window opens with its content
        // already in place.
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win") ;
        // done ;
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading ();

    }

    
    // Reset focus of selecting 
    public void ResetFocus()
    {
        // Hides the Focus child on every frame, including hidden ones, so no frame stays selected.
        for( int cx = 0 ; cx < obj_map.transform.childCount ; cx ++ )
        {
            obj_map.transform.GetChild(cx).transform.FindChild("Focus").gameObject.SetActive(false) ;
        }
    }

    // Touch Menu
    public void TouchedMenu(GameObject arg_Btn)
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2) ;
        // Buttons are told apart by their GameObject name; any other name plays only the sound.
        switch(arg_Btn.name)
        {
            case "Menu_Icon_1" :
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Mand(null,null) ;
            break ;

            case "Menu_Icon_2" :
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Illust(null,null) ;
            break ; 

            case "Menu_Icon_3" :
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("0") ;
            break ; 

        }
    }

    /// <summary>
    /// AssetBundle.Unload(true) also destroys the objects loaded from the bundle, so sprites, clips
    /// and animations that use them must not be used afterward.
    /// </summary>
    public void UnLoadAsset()
    {
        // The null checks skip slots that were never filled. The fourth and fifth group slots are
        // checked as well, even though this panel fills at most three.
        if(Memory.Instance.get_AssetBundle_HouseBG!= null )
        {
            Memory.Instance.get_AssetBundle_HouseBG.Unload(true);
        }
        if(Memory.Instance.get_AssetBundle_HouseBlock!= null )
        {
            Memory.Instance.get_AssetBundle_HouseBlock.Unload(true);
        }
        if(Memory.Instance.get_AssetBundle_AniGroup_1!= null )
        {
            Memory.Instance.get_AssetBundle_AniGroup_1.Unload(true);
        }
        if(Memory.Instance.get_AssetBundle_AniGroup_2!= null )
        {
            Memory.Instance.get_AssetBundle_AniGroup_2.Unload(true);
        }
        if(Memory.Instance.get_AssetBundle_AniGroup_3!= null )
        {
            Memory.Instance.get_AssetBundle_AniGroup_3.Unload(true);
        }
        if(Memory.Instance.get_AssetBundle_AniGroup_4!= null )
        {
            Memory.Instance.get_AssetBundle_AniGroup_4.Unload(true);
        }
        if(Memory.Instance.get_AssetBundle_AniGroup_5!= null )
        {
            Memory.Instance.get_AssetBundle_AniGroup_5.Unload(true);
        }

        // reset voicedot
        if(Memory.Instance.get_AssetBundle_VoiceDot.Count>0)
        {
            for(int cx= 0 ; cx < Memory.Instance.get_AssetBundle_VoiceDot.Count ; cx ++ )
            {
                Memory.Instance.get_AssetBundle_VoiceDot[cx].Unload(true);
            }

            Memory.Instance.get_AssetBundle_VoiceDot.Clear() ;
            Memory.Instance.VoiceDot.Clear() ;
        }
    }
}
