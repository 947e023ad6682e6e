/*
 * On touch, clears the mix panel's focus, highlights this block, plays a sound and opens the mix
 * info window for block_id.
 */
using UnityEngine;

using OwlCodeExtensions;
using OwlDataAssetComponent;

public class House_Mix_Block : MonoBehaviour
{
	public string block_id;
	public GameObject obj_Focus;

	private void TouchedBlock ()
	{
		GameObject.Find("House_Panel_Mix(Clone)").gameObject.GetComponent<House_Panel_Mix>().ResetFocus();

		obj_Focus.SetActive(true);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_HouseInfoMix(obj_Focus,block_id);
	}
}
