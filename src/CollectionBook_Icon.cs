/*
 * Handles a tap on one collection-book icon: if the icon is unlocked, it plays a button sound.
 * Then it either passes its item id back to a caller and closes the window, or opens the detail
 * panel that matches its item type.
 */
using UnityEngine;

public class CollectionBook_Icon : MonoBehaviour {
	public int item_id;
	public int mandrake_id;
	public int mandrake_type;
	public string item_type;
	public bool touched;
	public GameObject return_object;
	public string return_sendmsg;
	public GameObject close_win;

	void ShowDetail(){
		if (touched) {
			//btn se play
			GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);

			// A set return target turns the icon into a picker instead of a viewer.
			if (return_object != null && return_sendmsg != null) {
				Confirm ();
			}else{
				switch(item_type){
				case "mand":
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailMandrakePanel(mandrake_type,mandrake_id);
					break;
				case "illust":
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailIllustPanel(item_id.ToString(),false);
					break;
				case "story":
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_StoryPanel(item_id,0,false);
					break;
				}
			}
		}
	}

	void Confirm(){
		return_object.SendMessage(return_sendmsg,item_id.ToString(),SendMessageOptions.DontRequireReceiver);
		close_win.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
