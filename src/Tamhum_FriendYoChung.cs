/*
 * Plays sound effect 2 through the soundControl object, then passes select_chara_no to main_panel
 * to send a friend request.
 */
using UnityEngine;

public class Tamhum_FriendYoChung : MonoBehaviour {

	public Tamhum_Gogo main_panel;
	public string select_chara_no;

	private void RequestFriend()
	{
		//効果音
		GameObject control_obj= GameObject.Find("soundControl");
		System_Sound sound_script = control_obj.GetComponent<System_Sound>();
		sound_script.PlaySE_ID(2);

		//フレンドリクエスト
		main_panel.RequestFriend(select_chara_no);
	}
}
