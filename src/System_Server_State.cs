/*
 * Downloads an image from a given URL into a PlayMaker-driven window and fires its show_win event,
 * or hides the image when the download fails; the exit button quits the application.
 */
using UnityEngine;

public class System_Server_State : MonoBehaviour {
	public GameObject Object_Image;
	public string image_url;

	public void ShowImage(string url) {
		image_url = url;
		GetComponent<WebImageDownLoader>().Load(url, dlg_ReloadTexture, dlg_Fail);
	}

	void dlg_ReloadTexture(Texture2D arg_Texture) {
		Object_Image.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
		Object_Image.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void dlg_Fail(string arg_error) {
		Object_Image.SetActive(false);
	}

	void TouchedExit() {
		Application.Quit();
	}
}
