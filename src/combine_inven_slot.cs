/*
 * Keeps the material id set by combine_inven and, after a click sound, opens the combine or sell
 * panel for it.
 */
using UnityEngine;

public class combine_inven_slot : MonoBehaviour {

	public string material_id;

	void CombineMaterial()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Material_Combine(material_id);
	}
	void SellingMaterial()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Material_Sell(material_id);
	}	
}
