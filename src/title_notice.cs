using UnityEngine;

/// <summary>
/// The notice picture from the resource server: "notice_0.png" on the title, "notice_1.png" in the
/// game (ViewStart's type), in the notice folder. With none to show the window goes away.
/// </summary>
public class title_notice : MonoBehaviour {

	public void ViewStart(int notice_type) {
		string url = string.Format("{0}/{1}/notice_{2}.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder"), notice_type);
		GetComponent<WebImageDownLoader>().Load(url, dlg_ReloadTexture, dlg_Fail);
	}

	private void dlg_ReloadTexture(Texture2D arg_Texture) {
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	private void dlg_Fail(string arg_error) {
		Destroy(gameObject);
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
}
