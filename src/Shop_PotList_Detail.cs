/*
 * Serves as the pot shop's detail panel. ShowInfo builds the matching Seed subclass for the chosen
 * slot, and the panel forwards Update and the button and dialog callbacks to it. The private
 * BuyItem, PlantSeed and PlantSeedError are reached by name from the UI and from confirm dialogs,
 * so their names must stay.
 */
using System.Collections.Generic;
using Veltalor;
using OwlDataAssetComponent;
using OwlCodeExtensions;
using UnityEngine;

public class Shop_PotList_Detail : MonoBehaviour {
    public GameObject Parent_panel;
    public GameObject mandlist_grid;
    public GameObject buy_seed_btn, buy_seed_price_icon, buy_seed_price_value;
    public GameObject random_seeding_btn, random_seeding_price_icon, random_seeding_price_value;
    public GameObject have_label_1, have_label_2;
    public tk2dBaseSprite seed_grade;
    /// <summary>
    /// Set by Shop_PotList_Main before ShowInfo; true while the pot's cooldown is still running.
    /// </summary>
    public bool HideBuyAndSeedButton { get; set; }

    private Seed m_CurrentSeed;

    private void Update() {
        if (m_CurrentSeed != null) m_CurrentSeed.Update();
    }

    public void ShowInfo(int arg_PotID, string arg_SeedID, bool arg_Event = false) {
        m_CurrentSeed = GetProperSeed(gameObject, arg_PotID, arg_SeedID, arg_Event);
        m_CurrentSeed.ShowInfo();
    }

    // 아직 성장한 식물이 있을 경우 종자를 심을 경우 사용자에게 알림 화면을 띄워 확인시키고 종자를 심도록 설정.
    private void BuyItem() {
        Debug.Log("BuyItem");
        // Buying goes ahead at once only when every flower in the pot is grown. Otherwise a
        // confirm dialog calls OnOkContinueToPlant to continue.
        if (Garden_Pot.GetPot(m_CurrentSeed.pot_id).IsAllFlowerGrown) {
            m_CurrentSeed.BuyItem();
        }
        else {
            Main_Control.GetInstance().Confirm(msystem.TextLoad(424), msystem.TextLoad(30), this.gameObject, "OnOkContinueToPlant", "OnCancelContinueToPlant");
        }
    }

    public void OnOkContinueToPlant() {
        m_CurrentSeed.BuyItem();
    }

    public void OnCancelContinueToPlant() {
    }

    private void PlantSeed() {
        Debug.Log("PlantSeed");
        m_CurrentSeed.PlantSeed();
    }

    private void PlantSeedError() {
        m_CurrentSeed.PlantSeedError();
    }

    /// <summary>
    /// The event flag wins over the random check. Otherwise a row with item_id "0" becomes a
    /// RandomSeed and all others a NormalSeed.
    /// </summary>
    private Seed GetProperSeed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) {
        if (arg_Event) {
            DebuggingUtility.Log("SeedType ==> Event");
            return new EventSeed(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event);
        }
        if (IsItRandomSeed(arg_SeedID.ToInt())) {
            return new RandomSeed(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event);
        }
        return new NormalSeed(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event);
    }

    private bool IsItRandomSeed(int arg_SeedID) {
        Dictionary<string, string> t_params_ = OwlDataAssetManager.Instance.FindData("db_seed_list", "id", arg_SeedID.ToString())[0];
        if (t_params_["item_id"] == "0") {
            return true;
        }
        return false;
    }
}
