/*
 * Builds the house screen through a chain of asset-bundle callbacks, where each step's callback
 * starts the next. The chain runs in a fixed order: the house background bundle (skipped when
 * Memory already holds it), one animation bundle per shown group, an optional bundle for one
 * randomly picked mix asset, then every voice bundle listed in Memory.VoiceDotAssets.
 * GetLoadSetingData picks the shown groups, and the cursor now_load_group walks both the group
 * loads and the slots of Asset_ani_group_col. SettingBuilding runs last: it sizes the scroll area,
 * places buildings and characters, fires show_win and closes the loading overlay. Loaded bundles
 * are kept in Memory so UnLoadAsset can release them.
 */
using System.Collections.Generic;
using OwlCodeExtensions;
using OwlDataAssetComponent;
using UnityEngine;

public class House_Panel : MonoBehaviour
{
    public int temp_house_count;
    /// <summary>
    /// Grid whose children are building sprites. SettingBuilding uses child i for owned group i and
    /// hides the children past the group count.
    /// </summary>
    public UIGrid obj_build;
    /// <summary>
    /// Parent of the character objects. SettingBuilding configures each child by index through its
    /// House_Chara, tk2dSpriteAnimator and PlayMakerFSM components.
    /// </summary>
    public GameObject obj_chara;
    /// <summary>
    /// Tiled background whose sprite follows the day window and whose width follows the owned group
    /// count.
    /// </summary>
    public tk2dTiledSprite obj_map;
    public UIWidget obj_drag_area;
    public GameObject obj_Menu;
    public GameObject Object_Arrow_Left;
    public GameObject Object_Arrow_Right;
    public UIScrollBar ScrollBar;
    /// <summary>
    /// One list of atlas objects per loaded animation bundle, appended in load order, with the
    /// shown groups first and the mix bundle last.
    /// </summary>
    private readonly List<List<object>> Asset_ani_group_asset_atlas = new List<List<object>>();
    /// <summary>
    /// Material lists parallel to Asset_ani_group_asset_atlas, one per loaded animation bundle.
    /// </summary>
    private readonly List<List<object>> Asset_ani_group_asset_mat = new List<List<object>>();
    /// <summary>
    /// Animation library per bundle, keyed by group name for normal bundles and by anime_asset for
    /// the mix bundle. SettingBuilding finds each character's library by these keys, and
    /// Dictionary.Add throws if a key is already present.
    /// </summary>
    private readonly Dictionary<string, object> Asset_ani_group_clip = new Dictionary<string, object>();
    private string LoadGroupGrade;
    /// <summary>
    /// Sprite collection of the house background bundle. SettingBuilding draws every building from
    /// it.
    /// </summary>
    private object load_house_col;
    /// <summary>
    /// Hides the left arrow near the start of the scrollbar (value below 0.01) and the right arrow
    /// near the end (above 0.99). Anywhere between, both arrows are shown again, and each extreme
    /// branch touches only its own arrow.
    /// </summary>
    public void OnScroll()
    {
        if (this.ScrollBar.value < 0.01)
        {
            this.Object_Arrow_Left.SetActive(false);
        }
        else if (this.ScrollBar.value > 0.99)
        {
            this.Object_Arrow_Right.SetActive(false);
        }
        else
        {
            this.Object_Arrow_Left.SetActive(true);
            this.Object_Arrow_Right.SetActive(true);
        }
    }

    /// <summary>
    /// Entry point. The loading overlay opened here is closed only at the end of SettingBuilding,
    /// once the whole chain has run, and resetting now_load_group restarts the group cursor before
    /// any callback reads it.
    /// </summary>
    public void ShowHouse()
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        this.now_load_group = 0;
        this.ResetFocus();
        this.Set_SubMenu();
        // A background bundle already kept in Memory skips the download and jumps straight to the
        // data step.
        if (Memory.Instance.get_AssetBundle_HouseBG == null)
        {
            // The day window is half-open: with day_start_time 6 and night_start_time 18, hour 17
            // loads house_hiru with BGM 0, while hour 18 or hour 3 loads house_yoru with BGM 5.
            // SettingBuilding repeats the same test to pick the background sprite.
            if (msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt())
            {
                Memory.Instance.MainBGM_Play_ID = 0;
                this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("house_hiru.unity3d", this.LoadHouseHiru);
            }
            else
            {
                Memory.Instance.MainBGM_Play_ID = 5;
                this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("house_yoru.unity3d", this.LoadHouseYoru);
            }
        }
        else
        {
            this.GetLoadSetingData();
        }
    }

    /// <summary>
    /// Hides each of the four menu icons whose setting is "0" and shifts the menu left by 80 per
    /// remaining count. Because the count starts at 3, one less than the icon total, x is -80 times
    /// (visible icons minus 1). All four visible gives -240 and one visible gives 0, while none
    /// visible would give -1, which is clamped to 0.
    /// </summary>
    private void Set_SubMenu()
    {
        int count = 3;
        if (msystem.SettingLoad("house_submenu_mand_open") == "0")
        {
            this.obj_Menu.transform.FindChild("Menu_Icon_1").gameObject.SetActive(false);
            --count;
        }
        if (msystem.SettingLoad("house_submenu_illust_open") == "0")
        {
            this.obj_Menu.transform.FindChild("Menu_Icon_2").gameObject.SetActive(false);
            --count;
        }
        if (msystem.SettingLoad("house_submenu_story_open") == "0")
        {
            this.obj_Menu.transform.FindChild("Menu_Icon_3").gameObject.SetActive(false);
            --count;
        }
        if (msystem.SettingLoad("house_submenu_mix_open") == "0")
        {
            this.obj_Menu.transform.FindChild("Menu_Icon_4").gameObject.SetActive(false);
            --count;
        }
        this.obj_Menu.GetComponent<UIGrid>().repositionNow = true;
        if (count < 0)
        {
            count = 0;
        }

        this.obj_Menu.transform.localPosition = new Vector3(count*-80f, 450f, -5f);
    }

    /// <summary>
    /// Callback for the day background bundle. The cast throws if the bundle has no
    /// atlas_house_hiru of type tk2dSpriteCollectionData, and keeping the bundle in Memory lets
    /// later ShowHouse calls skip the download.
    /// </summary>
    private void LoadHouseHiru(AssetBundle tmp_AssetBundle)
    {
        this.load_house_col = tmp_AssetBundle.Load("atlas_house_hiru", typeof (tk2dSpriteCollectionData));
        var tmp_assetNew = (tk2dSpriteCollectionData) this.load_house_col;
        var tmp_atlasList = new List<object>();
        var tmp_materialList = new List<object>();
        // Loads atlasN and "atlasN material" for each texture index N of the collection, from 0 to
        // textures.Length - 1.
        for (int i = 0; i < tmp_assetNew.textures.Length; i++)
        {
            tmp_atlasList.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            tmp_materialList.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }
        Memory.Instance.get_AssetBundle_HouseBG = tmp_AssetBundle;
        this.GetLoadSetingData();
    }

    /// <summary>
    /// Night counterpart of LoadHouseHiru, the same except that it reads the collection
    /// atlas_house_yoru.
    /// </summary>
    private void LoadHouseYoru(AssetBundle tmp_AssetBundle)
    {
        this.load_house_col = tmp_AssetBundle.Load("atlas_house_yoru", typeof (tk2dSpriteCollectionData));
        var tmp_assetNew = (tk2dSpriteCollectionData) this.load_house_col;
        var tmp_atlasList = new List<object>();
        var tmp_materialList = new List<object>();
        for (int i = 0; i < tmp_assetNew.textures.Length; i++)
        {
            tmp_atlasList.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            tmp_materialList.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }
        Memory.Instance.get_AssetBundle_HouseBG = tmp_AssetBundle;
        this.GetLoadSetingData();
    }

    /// <summary>
    /// Collects into getGroupList, in table order, each distinct group with at least one owned
    /// entry (GetMandCount type 0 above 0) among db_mand_list_normal rows with get 1. Up to four
    /// groups are shown as they are. With five or more, the avatar's group comes first unless its
    /// m_type is "2", and random distinct groups fill the list up to four.
    /// </summary>
    private void GetLoadSetingData()
    {
        //データ呼び出し部分
        Dictionary<int, Dictionary<string, string>> tmp_data = OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "get", "1");
        this.getGroupList = new List<string>();
        for (int i = 0; i < tmp_data.Count; i++)
        {
            if (msystem.GetMandCount(0, tmp_data[i]["id"].ToInt()) > 0)
            {
                if (!this.getGroupList.Contains(tmp_data[i]["group"]))
                {
                    this.getGroupList.Add(tmp_data[i]["group"]);
                }
            }
        }
        this.setShowGroupList = new List<string>();
        this.setShowGroupType = new List<string>();
        if (this.getGroupList.Count <= 4)
        {
            for (int i = 0; i < this.getGroupList.Count; i++)
            {
                this.setShowGroupList.Add(this.getGroupList[i]);
                this.setShowGroupType.Add("normal");
            }
        }
        else
        {
            var tmp_avataData = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid);
            var tmp_avataMand = msystem.GetMandrakeData(tmp_avataData[0]["m_type"], tmp_avataData[0]["m_id"]);
            if (tmp_avataData[0]["m_type"] != "2")
            {
                this.setShowGroupList.Add(tmp_avataMand["group"]);
                this.setShowGroupType.Add("normal");
            }

            // This loop ends because getGroupList holds at least five distinct entries on this
            // branch; a draw that is already taken is simply retried.
            while (this.setShowGroupList.Count < 4)
            {
                string tmp_str = this.getGroupList[Random.Range(0, this.getGroupList.Count)];
                if (!this.setShowGroupList.Contains(tmp_str))
                {
                    this.setShowGroupList.Add(tmp_str);
                    this.setShowGroupType.Add("normal");
                }
            }
        }
        // One slot per shown group plus one extra for the mix bundle, which LoadMixMandAssetEnd
        // writes at index setShowGroupList.Count once the group loop ends.
        this.Asset_ani_group_col = new object[this.setShowGroupList.Count + 1];
        this.LoadGroupAsset();
    }

    /// <summary>
    /// Loop over the shown groups driven by callbacks: each LoadAniGroup increments now_load_group
    /// and calls back here, so bundles load one at a time in list order. With groups [A, B], it
    /// loads ani_group_A.unity3d and then ani_group_B.unity3d, and moves on to the mix step with
    /// now_load_group at 2.
    /// </summary>
    private void LoadGroupAsset()
    {
        if (this.now_load_group < this.setShowGroupList.Count)
        {
            this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
                string.Format("ani_group_{0}.unity3d", this.setShowGroupList[this.now_load_group]),
                this.LoadAniGroup);
        }
        else
        {
            this.LoadMixMandAssetStart();
        }
    }

    /// <summary>
    /// Reads now_load_group before incrementing it, so the collection, clip library and atlas lists
    /// all land in the slot of the group whose bundle just arrived. The bundle's animation library
    /// is its asset named clip.
    /// </summary>
    private void LoadAniGroup(AssetBundle tmp_AssetBundle)
    {
        this.Asset_ani_group_col[this.now_load_group] = tmp_AssetBundle.Load(
            string.Format("ani_group_{0}", this.setShowGroupList[this.now_load_group]),
            typeof (tk2dSpriteCollectionData));
        this.Asset_ani_group_clip.Add(this.setShowGroupList[this.now_load_group],
            tmp_AssetBundle.Load("clip", typeof (tk2dSpriteAnimation)) as tk2dSpriteAnimation);
        var tmp_assetNew = (tk2dSpriteCollectionData) this.Asset_ani_group_col[this.now_load_group];
        var tmp_atlasList = new List<object>();
        var tmp_materialList = new List<object>();
        for (int i = 0; i < tmp_assetNew.textures.Length; i++)
        {
            tmp_atlasList.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            tmp_materialList.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }
        this.Asset_ani_group_asset_atlas.Add(tmp_atlasList);
        this.Asset_ani_group_asset_mat.Add(tmp_materialList);
        // Keeps the bundle in one of four Memory slots by index so UnLoadAsset can release it. At
        // most four normal groups are shown, so indexes 0 to 3 cover them.
        switch (this.now_load_group)
        {
            case 0:
                Memory.Instance.get_AssetBundle_AniGroup_1 = tmp_AssetBundle;
                break;
            case 1:
                Memory.Instance.get_AssetBundle_AniGroup_2 = tmp_AssetBundle;
                break;
            case 2:
                Memory.Instance.get_AssetBundle_AniGroup_3 = tmp_AssetBundle;
                break;
            case 3:
                Memory.Instance.get_AssetBundle_AniGroup_4 = tmp_AssetBundle;
                break;
        }
        ++this.now_load_group;
        this.LoadGroupAsset();
    }

    /// <summary>
    /// Gathers the distinct anime_asset names of owned mix entries (GetMandCount type 2 above 0)
    /// with attribute 1 and loads the bundle for one picked at random. The pick is appended to
    /// setShowGroupList as type "mix" so SettingBuilding also places its characters. With no owned
    /// mix entry, getLoadMixMandrakeGroup becomes null and loading skips to the voice bundles.
    /// </summary>
    private void LoadMixMandAssetStart()
    {
        //データ呼び出し部分
        Dictionary<int, Dictionary<string, string>> tmp_data = OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "attribute", "1");
        var tmp_list = new List<string>();
        for (int i = 0; i < tmp_data.Count; i++)
        {
            if (msystem.GetMandCount(2, tmp_data[i]["id"].ToInt()) > 0)
            {
                if (!tmp_list.Contains(tmp_data[i]["anime_asset"]))
                {
                    tmp_list.Add(tmp_data[i]["anime_asset"]);
                }
            }
        }
        if (0 < tmp_list.Count)
        {
            // Unity's integer Random.Range excludes the upper bound, so the index runs from 0 to
            // Count - 1.
            int Randum = Random.Range(0, tmp_list.Count);
            this.getLoadMixMandrakeGroup = tmp_list[Randum];
            this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
                string.Format("{0}.unity3d", this.getLoadMixMandrakeGroup), this.LoadMixMandAssetEnd);
            this.setShowGroupType.Add("mix");
            this.setShowGroupList.Add(this.getLoadMixMandrakeGroup);
        }
        else
        {
            this.getLoadMixMandrakeGroup = null;
            this.LoadVoiceDotAsset();
        }
    }

    /// <summary>
    /// At this point now_load_group equals the number of shown normal groups, so this writes the
    /// extra slot reserved by GetLoadSetingData. The library is keyed by the asset name, which is
    /// the anime_asset value SettingBuilding reads back for mix characters.
    /// </summary>
    private void LoadMixMandAssetEnd(AssetBundle tmp_AssetBundle)
    {
        this.Asset_ani_group_col[this.now_load_group] = tmp_AssetBundle.Load(
            this.getLoadMixMandrakeGroup, typeof (tk2dSpriteCollectionData));
        this.Asset_ani_group_clip.Add(this.getLoadMixMandrakeGroup,
            tmp_AssetBundle.Load("clip", typeof (tk2dSpriteAnimation)) as tk2dSpriteAnimation);
        var tmp_assetNew = (tk2dSpriteCollectionData) this.Asset_ani_group_col[this.now_load_group];
        var tmp_atlasList = new List<object>();
        var tmp_materialList = new List<object>();
        for (int i = 0; i < tmp_assetNew.textures.Length; i++)
        {
            tmp_atlasList.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            tmp_materialList.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }
        this.Asset_ani_group_asset_atlas.Add(tmp_atlasList);
        this.Asset_ani_group_asset_mat.Add(tmp_materialList);
        Memory.Instance.get_AssetBundle_AniGroup_5 = tmp_AssetBundle;
        this.LoadVoiceDotAsset();
    }

    /// <summary>
    /// Runs after the mix step on both of its paths, and ends the loading chain by handing over to
    /// SettingBuilding.
    /// </summary>
    private void LoadVoiceDotAsset()
    {
        // The number of voice bundles already loaded is the cursor into VoiceDotAssets. Each
        // LoadVoiceDot call adds one bundle and recurses here until every listed asset has a
        // bundle.
        if (Memory.Instance.get_AssetBundle_VoiceDot.Count < Memory.Instance.VoiceDotAssets.Count)
        {
            this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
                string.Format("{0}.unity3d",
                    Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]),
                this.LoadVoiceDot);
        }
        else
        {
            this.SettingBuilding();
        }
    }

    /// <summary>
    /// Finds the rows in the normal, rare and mix tables that use the voice asset at the current
    /// cursor, and loads each named voice_dot clip from this bundle. Names already in
    /// Memory.VoiceDot are skipped, so a clip shared by several rows is added once. The cursor is
    /// read before the bundle is appended, so the append must stay last; appending first would
    /// index the next asset, or run past the list end on the last one.
    /// </summary>
    private void LoadVoiceDot(AssetBundle tmp_AssetBundle)
    {
        Dictionary<int, Dictionary<string, string>> tmp_normalData =
            OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "voice_dot_asset",
                Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]);
        // Each table result is checked for null before its rows are read.
        if (tmp_normalData != null)
        {
            for (int i = 0; i < tmp_normalData.Count; i++)
            {
                if (!Memory.Instance.VoiceDot.ContainsKey(tmp_normalData[i]["voice_dot"]))
                {
                    Memory.Instance.VoiceDot.Add(tmp_normalData[i]["voice_dot"],
                        tmp_AssetBundle.Load(tmp_normalData[i]["voice_dot"]) as AudioClip);
                }
            }
        }
        Dictionary<int, Dictionary<string, string>> tmp_rareData =
            OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "voice_dot_asset",
                Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]);
        if (tmp_rareData != null)
        {
            for (int i = 0; i < tmp_rareData.Count; i++)
            {
                if (!Memory.Instance.VoiceDot.ContainsKey(tmp_rareData[i]["voice_dot"]))
                {
                    Memory.Instance.VoiceDot.Add(tmp_rareData[i]["voice_dot"],
                        tmp_AssetBundle.Load(tmp_rareData[i]["voice_dot"]) as AudioClip);
                }
            }
        }
        Dictionary<int, Dictionary<string, string>> tmp_mixData =
            OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "voice_dot_asset",
                Memory.Instance.VoiceDotAssets[Memory.Instance.get_AssetBundle_VoiceDot.Count]);
        if (tmp_mixData != null)
        {
            for (int i = 0; i < tmp_mixData.Count; i++)
            {
                if (!Memory.Instance.VoiceDot.ContainsKey(tmp_mixData[i]["voice_dot"]))
                {
                    Memory.Instance.VoiceDot.Add(tmp_mixData[i]["voice_dot"],
                        tmp_AssetBundle.Load(tmp_mixData[i]["voice_dot"]) as AudioClip);
                }
            }
        }
        // Appending moves the cursor that LoadVoiceDotAsset reads and keeps the bundle for
        // UnLoadAsset.
        Memory.Instance.get_AssetBundle_VoiceDot.Add(tmp_AssetBundle);
        this.LoadVoiceDotAsset();
    }

    //建物設置
    private void SettingBuilding()
    {
        // Scroll width grows by 170 per owned group plus 100, with a floor of 720: 3 groups give
        // 610, which is raised to 720, while 5 groups give 950.
        int sizeCount = this.getGroupList.Count;
        int scrollSize = (sizeCount*170) + 100;
        if (scrollSize < 720)
        {
            scrollSize = 720;
        }
        // Colour passed to each building's ViewInfo; the night branch replaces this day value.
        var tmp_color = msystem.SetColor(47, 47, 47);
        if (msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour &&
            Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt())
        {
            Memory.Instance.MainBGM_Play_ID = 0;
            this.obj_map.SetSprite("house_bg_0");
        }
        else
        {
            Memory.Instance.MainBGM_Play_ID = 5;
            this.obj_map.SetSprite("house_bg_1");
            tmp_color = msystem.SetColor(253, 255, 133);
        }
        // The map gets half the scroll width and a height of 510. The drag area gets the full
        // width, and its collider, centred at half the width and y -576 with height 1152, spans x
        // 0 to scrollSize and y 0 down to -1152.
        this.obj_map.dimensions = new Vector2(scrollSize/2f, 510);
        this.obj_drag_area.width = scrollSize;
        BoxCollider tmp_dragCol = this.obj_drag_area.GetComponent<BoxCollider>();
        tmp_dragCol.center = new Vector3(scrollSize/2f, -576f, 0f);
        tmp_dragCol.size = new Vector3(scrollSize, 1152f, 0f);

        // Buildings follow getGroupList, every owned group, while the characters below follow
        // setShowGroupList. Building i takes the house column of its db_seed_list row and the
        // group's house level, so house 2 at level 3 gives sprite house_2_3.
        for (int i = 0; i < this.obj_build.transform.childCount; i++)
        {
            var tmp_build = this.obj_build.transform.GetChild(i).GetComponent<tk2dBaseSprite>();
            if (i < sizeCount)
            {
                tmp_build.GetComponent<House_House>().ViewInfo(this.getGroupList[i], tmp_color);
                tmp_build.SetSprite((tk2dSpriteCollectionData) this.load_house_col,
                    string.Format("house_{0}_{1}",
                        OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", this.getGroupList[i])[0][
                            "house"], msystem.GetHouseLevel(this.getGroupList[i])));
            }
            else
            {
                tmp_build.gameObject.SetActive(false);
            }
        }
        this.obj_build.repositionNow = true;
        //キャラクター
        var tmp_manType = new List<int>();
        // Three parallel lists with one entry per character: the id, the type (0 normal, 2 mix)
        // and the group whose clip library it uses.
        var tmp_manID = new List<string>();
        var tmp_manGroup = new List<string>();
        for (int i = 0; i < this.setShowGroupList.Count; i++)
        {
            if (this.setShowGroupType[i] == "normal")
            {
                Dictionary<int, Dictionary<string, string>> tmp_list = OwlDataAssetManager.Instance.FindData("db_seed_list",
                    "item_id", this.setShowGroupList[i]);
                // Each seed row names up to three ids in mid_1 to mid_3. A value of "0" means an
                // empty column, and ids that are unowned or already listed are skipped.
                for (int ii = 1; ii < 4; ii++)
                {
                    if (tmp_list[0][string.Concat("mid_", ii)] != "0"
                        &&
                        msystem.GetMandCount(0, tmp_list[0][string.Concat("mid_", ii)].ToInt()) > 0)
                    {
                        if (!tmp_manID.Contains(tmp_list[0][string.Concat("mid_", ii)]))
                        {
                            tmp_manID.Add(tmp_list[0][string.Concat("mid_", ii)]);
                            tmp_manType.Add(0);
                            tmp_manGroup.Add(this.setShowGroupList[i]);
                        }
                    }
                }
            }
            else if (this.setShowGroupType[i] == "mix")
            {
                if (this.getLoadMixMandrakeGroup != null)
                {
                    Dictionary<int, Dictionary<string, string>> tmp_data =
                        OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "anime_asset",
                            this.getLoadMixMandrakeGroup);
                    for (int ii = 0; ii < tmp_data.Count; ii++)
                    {
                        if (msystem.GetMandCount(2, tmp_data[ii]["id"].ToInt()) > 0)
                        {
                            // Mix ids are not checked against the list; every owned row sharing
                            // the picked anime_asset adds a character. Group "0" is never used for
                            // lookup, since the mix library is found by anime_asset.
                            tmp_manID.Add(tmp_data[ii]["id"]);
                            tmp_manType.Add(2);
                            tmp_manGroup.Add("0");
                        }
                    }
                }
            }
        }
        for (int i = 0; i < this.obj_chara.transform.childCount; i++)
        {
            GameObject tmp_chara = this.obj_chara.transform.GetChild(i).gameObject;
            if (i < tmp_manID.Count)
            {
                // Characters spread evenly over scrollSize - 80. With width 720 and 4 characters,
                // x is 0, 160, 320 and 480, and children beyond the id count are hidden.
                tmp_chara.transform.localPosition = new Vector3((scrollSize - 80f)/tmp_manID.Count*i,
                    tmp_chara.transform.localPosition.y, tmp_chara.transform.localPosition.z);
                tmp_chara.GetComponent<House_Chara>().house_size = scrollSize - 80;
                tmp_chara.GetComponent<House_Chara>().mandrake_type = tmp_manType[i];
                tmp_chara.GetComponent<House_Chara>().mandrake_id = tmp_manID[i];
                Dictionary<string, string> tmp_dataMand = msystem.GetMandrakeData(tmp_manType[i].ToString(), tmp_manID[i]);
                if (tmp_manType[i] == 0)
                {
                    // The library comes from the bundle of the character's group. The FSM gets
                    // clip names built from anime_clip with the suffixes _1, _2 and _3 for stop,
                    // move and touch.
                    tmp_chara.GetComponent<tk2dSpriteAnimator>().Library =
                        this.Asset_ani_group_clip[tmp_manGroup[i]] as tk2dSpriteAnimation;
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_lib").Value =
                        string.Format("ani_group_{0}", tmp_manGroup[i]);
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_stop").Value =
                        string.Format("{0}_1", tmp_dataMand["anime_clip"]);
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_move").Value =
                        string.Format("{0}_2", tmp_dataMand["anime_clip"]);
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_touch").Value =
                        string.Format("{0}_3", tmp_dataMand["anime_clip"]);
                }
                else if (tmp_manType[i] == 2)
                {
                    // Mix characters find both the library and ani_lib by anime_asset, which
                    // matches the key LoadMixMandAssetEnd used.
                    tmp_chara.GetComponent<tk2dSpriteAnimator>().Library =
                        this.Asset_ani_group_clip[tmp_dataMand["anime_asset"]] as tk2dSpriteAnimation;
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_lib").Value =
                        tmp_dataMand["anime_asset"];
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_stop").Value =
                        string.Format("{0}_1", tmp_dataMand["anime_clip"]);
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_move").Value =
                        string.Format("{0}_2", tmp_dataMand["anime_clip"]);
                    tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_touch").Value =
                        string.Format("{0}_3", tmp_dataMand["anime_clip"]);
                }
                tmp_chara.GetComponent<House_Chara>().mandrake_voice = tmp_dataMand["voice_dot"];
                tmp_chara.GetComponent<House_Chara>().PlayAction();
            }
            else
            {
                tmp_chara.SetActive(false);
            }
        }
        // Shows the window and closes the overlay opened by ShowHouse.
        this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
    }

    /// <summary>
    /// Plays sound effect 2, then opens the screen that matches the pressed icon's object name. Any
    /// other name only plays the sound.
    /// </summary>
    public void TouchedMenu(GameObject arg_Btn)
    {
        // ボタンSE
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        switch (arg_Btn.name)
        {
            case "Menu_Icon_1":
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Mand(null, null);
                break;
            case "Menu_Icon_2":
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Illust(null, null);
                break;
            case "Menu_Icon_3":
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("0");
                break;
            case "Menu_Icon_4":
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_House_Mix();
                break;
        }
    }

    /// <summary>
    /// Hides the first child of every building object, whether or not that building is in use.
    /// </summary>
    public void ResetFocus()
    {
        for (int i = 0; i < this.obj_build.transform.childCount; i++)
        {
            this.obj_build.transform.GetChild(i).transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Cursor shared by the group loading callbacks. Once the group loop ends, it is also the index
    /// of the mix slot.
    /// </summary>
    private int now_load_group;
    private object[] Asset_ani_group_col;
    /// <summary>
    /// Asset name of the picked mix bundle, or null when no mix entry is owned.
    /// </summary>
    private string getLoadMixMandrakeGroup;

    private static Dictionary<string, int> ef;
    /// <summary>
    /// Every owned group, in table order. Its count sets the number of buildings and the scroll
    /// width.
    /// </summary>
    private List<string> getGroupList;
    /// <summary>
    /// Groups whose characters are shown. It runs parallel to setShowGroupType, whose entries are
    /// "normal" or "mix".
    /// </summary>
    private List<string> setShowGroupList;
    private List<string> setShowGroupType;

    /// <summary>
    /// Releases every bundle kept in Memory with Unload(true), which also destroys the objects
    /// loaded from them. Sprites, clips and voice AudioClips taken from these bundles stop working
    /// after this. The voice bundle list and the VoiceDot clip map are then cleared, so the next
    /// LoadVoiceDotAsset starts again from the first asset.
    /// </summary>
    public void UnLoadAsset()
    {
        if (Memory.Instance.get_AssetBundle_HouseBG != null)
            Memory.Instance.get_AssetBundle_HouseBG.Unload(true);
        if (Memory.Instance.get_AssetBundle_AniGroup_1 != null)
            Memory.Instance.get_AssetBundle_AniGroup_1.Unload(true);
        if (Memory.Instance.get_AssetBundle_AniGroup_2 != null)
            Memory.Instance.get_AssetBundle_AniGroup_2.Unload(true);
        if (Memory.Instance.get_AssetBundle_AniGroup_3 != null)
            Memory.Instance.get_AssetBundle_AniGroup_3.Unload(true);
        if (Memory.Instance.get_AssetBundle_AniGroup_4 != null)
            Memory.Instance.get_AssetBundle_AniGroup_4.Unload(true);
        if (Memory.Instance.get_AssetBundle_AniGroup_5 != null)
            Memory.Instance.get_AssetBundle_AniGroup_5.Unload(true);
        if (Memory.Instance.get_AssetBundle_VoiceDot.Count > 0)
        {
            for (int i = 0; i < Memory.Instance.get_AssetBundle_VoiceDot.Count; i++)
            {
                Memory.Instance.get_AssetBundle_VoiceDot[i].Unload(true);
            }
            Memory.Instance.get_AssetBundle_VoiceDot.Clear();
            Memory.Instance.VoiceDot.Clear();
        }
    }
}
