/*
 * A store entry plays a sound and passes shopItemId to Shop_Store_Main on the open Shop_Store
 * instance; it does nothing if none is open.
 */
using UnityEngine;

public class Shop_Store_List : MonoBehaviour {
	public string shopItemId;

	private void BuyItem() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if (GameObject.Find("Shop_Store(Clone)") != null) {
            GameObject tObj = GameObject.Find("Shop_Store(Clone)");
            tObj.GetComponent<Shop_Store_Main>().BuyItem(shopItemId);
		}
	}
}
