/*
 * Shows one tutorial page and reports back when it closes: ShowWindow stores the target and
 * message name, sets the window's depth and page, and CloseWin destroys the window and sends the
 * tutorial id.
 */
using UnityEngine;

public class Tutorial_Main : MonoBehaviour {
	public tk2dBaseSprite Sprite_Page;

	private int get_tuto_id;
	private GameObject get_send_obj;
	private string get_send_msg;

	// The page is the sprite "tutorial_<id>"; z_depth brings the window toward the camera.
	public void ShowWindow(int tuto_id, GameObject send_obj, string send_msg, int z_depth) {
		get_tuto_id = tuto_id;
		get_send_obj = send_obj;
		get_send_msg = send_msg;
		// x and y are kept; a z_depth of 5 gives z = -5.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -z_depth);
		Sprite_Page.SetSprite(string.Format("tutorial_{0}", tuto_id));
	}

	void CloseWin() {
		Destroy(gameObject);
		get_send_obj.SendMessage(get_send_msg, get_tuto_id, SendMessageOptions.DontRequireReceiver);
	}
}
