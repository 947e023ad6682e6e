/*
 * Handles a tap with the flags combine_list set. When touched, it plays a sound and opens the
 * detail panel for mand_id if owned, or the combine info for item_id if not. When not touched, it
 * shows the recipe's dis text with "/n" turned into line breaks.
 */
using UnityEngine;
using OwlDataAssetComponent;

public class combine_list_slot : MonoBehaviour {
	public bool have_check; //만드레이크 소유 체크
	public bool touched; //터치상대
	public string item_id;
	public int mand_id;

	void TouchedItem()
	{
		//터치 안되는 경우 처리
		if (touched) {
			GameObject.Find ("soundControl").GetComponent<System_Sound> ().PlaySE_ID (2);
			if (have_check) {
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_DetailMandrakePanel (2, mand_id);
			} else {
				GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_Combine_Info (item_id);
			}
		} 
		else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ViewMsg(OwlDataAssetManager.Instance.GetDataById("db_combine_mand_list", "dis", item_id).Replace("/n", System.Environment.NewLine), msystem.TextLoad(3), 0, string.Empty);
		}
	}
}
