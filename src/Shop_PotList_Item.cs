/*
 * When touched, a pot shop grid slot plays a sound and shows its seed in the detail view of the
 * open Shop_PotList instance, which it finds by clone name.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class Shop_PotList_Item : MonoBehaviour {
    public string item_id;
    public int pot_id;
    public bool m_Event;

    public void TouchedItem() {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        GameObject.Find("Shop_PotList(Clone)").GetComponent<Shop_PotList_Main>().Object_Detail_view.GetComponent<Shop_PotList_Detail>().ShowInfo(pot_id, item_id, m_Event);
    }
}
