/*
 * Copying puts svkey on the clipboard and shows a notice; registering posts the typed code with
 * the player's uuid and user key through the shared requester and answers by result code.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Invitations: shows the player's own invite code (the server key) to pass on, and takes the code
/// of the player who invited this one.
/// </summary>
public class Friend_Invite : MonoBehaviour {
	public SysFontText Object_MyCode;
	public UIInput input_code;

	public void ShowWindow() {
		Object_MyCode.Text = Memory.Instance.svkey;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void CopyCode() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// The code copied is svkey, the same value ShowWindow displays.
		script_bridge_Util.SetClipboard(Memory.Instance.svkey);
		Main_Control.GetInstance().Notifi(msystem.TextLoad(469));
	}

	void RegistCode() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// An empty code alerts 470 and sends nothing.
		if(string.IsNullOrEmpty(input_code.value)) {
			Main_Control.GetInstance().Alert(msystem.TextLoad(470), msystem.TextLoad(3), 0);
			return;
		}
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("serial", input_code.value);
		// Request_None_Data hands back only a result code and message, which RegistCodeComplete
		// turns into a message.
		UnDisposableObjectsManager.m_HttpRequester.Request_None_Data(Memory.Instance.serverUrl + "/ajax_RegistRecommender.aspx", form, RegistCodeComplete);
	}

	// 0 done (the gift comes by mail), 612 no player has the code, 613 a code was given before
	void RegistCodeComplete(int result, string message) {
		Main_Control.GetInstance().CloseLoading();
		// Any other result code shows the general alert 38.
		switch(result) {
		case 0:
			Main_Control.GetInstance().MsgBox(msystem.TextLoad(471), msystem.TextLoad(3), 0);
			// Only success closes the window; every failure leaves it open with the code still
			// typed.
			CloseWin();
			break;
		case (int)GlobalConsts.ErrorNumber.RECOMMAND_FAIELD_REGISTER_TARGET_NOT_EXISTS: Main_Control.GetInstance().Alert(msystem.TextLoad(472), msystem.TextLoad(3), 0); break;
		case (int)GlobalConsts.ErrorNumber.RECOMMEND_FAIELD_REGISTER_TARGET_ALREADY_RECOMMENDED: Main_Control.GetInstance().Alert(msystem.TextLoad(473), msystem.TextLoad(3), 0); break;
		default: Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0); break;
		}
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
}
