/*
 * Builds the pot shop list for one pot. ShowWindow resets the slot counter and reads the cooldown,
 * then CreateSeedBoard fills grid children in order: random-set "-" rows, then event seeds, then
 * the rest. It then hides unused children and shows the selected slot in the detail view. AddSeed
 * stores on each slot the item_id, pot_id and event flag that Shop_PotList_Item passes back when
 * touched.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using OwlDataAssetComponent;
using OwlCodeExtensions;
using UnityEngine;

public class Shop_PotList_Main : MonoBehaviour {
    public GameObject Object_Grid;
    public GameObject Object_Detail_view;
    public GameObject Object_Arrow_Left;
    public GameObject Object_Arrow_Right;
    public GameObject Object_Detail3;
    public UIScrollBar ScrollBar;

    public int Set_Pot_ID;
    private string Select_slot_id;
    private string[] LoadPotCoolTimeData;
    /// <summary>
    /// Index of the next free grid child; reset in ShowWindow and advanced once per AddSeed.
    /// </summary>
    private int m_SeedCounter;

    /// <summary>
    /// select_id is read as a grid slot index, and the default "0" selects the first slot.
    /// </summary>
    public void ShowWindow(int pot_id, string select_id = "0") {
        m_SeedCounter = 0;
        Set_Pot_ID = pot_id;
        Select_slot_id = select_id;
        LoadPotCoolTimeData = msystem.LoadCoolTime(Memory.Instance.pot_id[Set_Pot_ID]);
        DateTime coolTime = DateTime.Parse(LoadPotCoolTimeData[2]);
        // The extra detail text is shown only while the cooldown end is still in the future.
        TimeSpan cTime = coolTime - System.DateTime.Now;

        // 쿨타임이 남았을 경우만 종자 정보 텍스트 출력되도록 함.
        if (cTime.TotalSeconds > 0) {   // 쿨타임이 남았을 경우
            Object_Detail3.SetActive(true);
        } else {                // 쿨타임이 끝났을 경우
            Object_Detail3.SetActive(false);
        }
        
        CreateSeedBoard();
    }

    public void CloseWin() {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
        GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    /// <summary>
    /// Values below 0.01 or above 0.99 count as an end of the bar, and the arrow pointing past that
    /// end is hidden. In between, both arrows are shown.
    /// </summary>
    public void OnScroll() {
        if (ScrollBar.value < 0.01) {
            this.Object_Arrow_Left.SetActive(false);
        } else if (ScrollBar.value > 0.99) {
            this.Object_Arrow_Right.SetActive(false);
        } else {
            this.Object_Arrow_Left.SetActive(true);
            this.Object_Arrow_Right.SetActive(true);
        }
    }

    /// <summary>
    /// The order of the three Add calls decides slot positions, so changing it moves which seed a
    /// select_id points at.
    /// </summary>
    private void CreateSeedBoard() {
        
        AddRandomSeed();
        AddEventSeed();
        AddNormalSeed();
        HideUnusedSlots();
                    
        Object_Grid.GetComponent<UIGrid>().repositionNow = true;

        DateTime coolTime = DateTime.Parse(LoadPotCoolTimeData[2]);
        TimeSpan cTime = coolTime - System.DateTime.Now;
        // The flag must be set before ShowInfo below reads it. It hides the buy and seed buttons
        // while the cooldown runs.
        Object_Detail_view.GetComponent<Shop_PotList_Detail>().HideBuyAndSeedButton = cTime.TotalSeconds > 0 ? true : false;

        // The selected index must be a filled slot, since its item_id and event flag are read
        // here.
        Shop_PotList_Item selected = Object_Grid.transform.GetChild(Select_slot_id.ToInt()).GetComponent<Shop_PotList_Item>();
        Object_Detail_view.GetComponent<Shop_PotList_Detail>().ShowInfo(Set_Pot_ID, selected.item_id, selected.m_Event);

        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    private void AddRandomSeed() {
        // Takes rows whose random_set is "-". AddNormalSeed takes the other rows, so together they
        // list each visible row once.
        var RandomibleSeeds = OwlDataAssetManager.Instance.FindData("db_seed_list", "random_set", "-");
        for (int i = 0 ; i < RandomibleSeeds.Count ; i++) {
            if (RandomibleSeeds[i]["show"].Equals("1"))             // 보이기가 1인 경우만 생성 하도록 함.
            {
                AddSeed(RandomibleSeeds[i]);
            }
        }
    }

/****
 * 
 * 함수명 : AddEventSeed
 * 설명 : 현재 진행중인 이벤트에서 지정해 놓은 식물을 상점에 추가
 * 
****/
    private void AddEventSeed() {
        var seedEventList = UnDisposableObjectsManager.m_obj_EventManager.GetComponent<EventManager>().m_list_evtstate_Seed;
        for (int i = 0 ; i < seedEventList.Count ; i++) {
            // Event seeds are matched by item_id, and only the first matching row is used; such a
            // row may also appear in another group.
            var tFindData = OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", seedEventList[i].excute_id.ToString());
            Dictionary<string, string> tRow = tFindData[0];
            // 보이기가 1인 경우만 생성 하도록 함.
            if (tRow["show"].Equals("1")) {
                AddSeed(tRow, true);
            }
        }
    }

    private void AddNormalSeed() {
        int tRowCount = OwlDataAssetManager.Instance.GetDBDataCount("db_seed_list");
        for (int i=0 ; i < tRowCount ; i++) {
            // Rows are fetched by index as a string key, from 0 to the row count minus 1.
            Dictionary<string, string> tRow = OwlDataAssetManager.Instance.GetDataRow("db_seed_list", i.ToString());
            if (!tRow["random_set"].Equals("-") && tRow["show"].Equals("1")) // 보이기가 1인 경우만 생성 하도록 함.
            {
                AddSeed(tRow);
            }    
        }
    }
    
    private void HideUnusedSlots() {
        for (int i = 0 ; i < Object_Grid.transform.childCount ; i ++) {
            if (i >= m_SeedCounter) {
              Object_Grid.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /****
     * 
     * 함수명 : AddSeed
     * 설명 : 종자 상점에 옵션에 따라 정렬 및 화면 설정
     * arg_SeedInfo는 아이템 정보, 이벤트일 경우 arg_Event는 true
     * 
    ****/
    private void AddSeed(Dictionary<string, string> arg_SeedInfo, bool arg_Event = false) {
        // The grid needs at least as many children as there are visible seeds.
        GameObject tSeed = Object_Grid.transform.GetChild(m_SeedCounter).gameObject;    // 그리드 아이템
        tSeed.SetActive(true);

        if (Select_slot_id.ToInt() == m_SeedCounter) {
            tSeed.transform.FindChild("ngui_slot").GetComponent<UIToggle>().value = true;       // 해당 슬롯을 터치상태로 표시
        }

        // Marks the slot when index 4 of the cooldown record is "0" and index 3 equals this seed's
        // item_id.
        if (LoadPotCoolTimeData[4] == "0" && LoadPotCoolTimeData[3] == arg_SeedInfo["item_id"]) {      // 개량이 완료되었고, 개량하는 씨앗이랑 같으면
            tSeed.transform.FindChild("now_growing").gameObject.SetActive(true);                // 개량중입니다. 표시
        } else {
            tSeed.transform.FindChild("now_growing").gameObject.SetActive(false);
        }

        // A random_set other than "-" is shown as a grade sprite; for example, "3" selects
        // UI_grade_star_3.
        if (arg_SeedInfo["random_set"] == "-") {    // 랜덤이 아닐때
            tSeed.transform.FindChild("grade").gameObject.SetActive(false);
        } else {
            tSeed.transform.FindChild("grade").gameObject.SetActive(true);
            tSeed.transform.FindChild("grade").GetComponent<tk2dBaseSprite>().SetSprite(String.Format("UI_grade_star_{0}", arg_SeedInfo["random_set"]));
        }

        if (arg_SeedInfo["item_id"] == "0") {        // 랜덤 종자이면,
            tSeed.transform.FindChild("have_bg").gameObject.SetActive(false);
        } else {                                    // 아니면,
            tSeed.transform.FindChild("have_bg").gameObject.SetActive(false);                   // 배경이 안뜨게 한다.
            tSeed.transform.FindChild("have_bg").GetComponent<tk2dBaseSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "seed_have");
        }

        // Event seeds always get the event badge. Other seeds use their hot value, and an unmapped
        // value hides the badge.
        if (arg_Event) {
            tSeed.transform.FindChild("state_icon").gameObject.SetActive(true);
            tSeed.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite(Hot_icon_name("event"));
        } else {
            if (Hot_icon_name(arg_SeedInfo["hot"]) == "-") {
                tSeed.transform.FindChild("state_icon").gameObject.SetActive(false);
            } else {
                tSeed.transform.FindChild("state_icon").gameObject.SetActive(true);
                tSeed.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite(Hot_icon_name(arg_SeedInfo["hot"]));
            }
        }

        // 하나의 텍스쳐를 공유하도록 함.
        tk2dBaseSprite seedSprite = tSeed.transform.FindChild("0_icon").GetComponent<tk2dBaseSprite>();
        seedSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, arg_SeedInfo["sprite"]);

        tSeed.GetComponent<Shop_PotList_Item>().item_id = arg_SeedInfo["id"];
        tSeed.GetComponent<Shop_PotList_Item>().pot_id = Set_Pot_ID;
        tSeed.GetComponent<Shop_PotList_Item>().m_Event = arg_Event;

        m_SeedCounter++;
    }

    /// <summary>
    /// Maps a hot value to a sprite name and returns "-" for anything else.
    /// </summary>
    private string Hot_icon_name(string a_str) {
        switch (a_str) {
            case "update": return "UI_shop_update";
            case "new": return "UI_shop_new";
            case "best": return "UI_shop_best";
            case "hot": return "UI_shop_hot";
            case "event": return "UI_shop_event";
            default: return "-";
        }
    }
    
    private void ResetBackbutton() {
        Memory.Instance.BackButton = false;
    }
}
