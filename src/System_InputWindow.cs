/*
 * Collects one line of text in a popup and reports the result by SendMessage: ShowInputWin sets
 * the labels, clears the field and stores the target and its confirm and cancel message names.
 */
using UnityEngine;

public class System_InputWindow : MonoBehaviour {
	public SysFontText Label_Title;
	public SysFontText Label_Caption;
	public SysFontText Label_Button;
	public UIInput Input_Text;

	private GameObject get_send_obj;
	private string get_confirm;
	private string get_cancel;

	public void ShowInputWin(string title, string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel) {
		get_send_obj = send_obj;
		get_confirm = m_name_confirm;
		get_cancel = m_name_cancel;
		Label_Title.Text = title;
		Label_Caption.Text = caption;
		Label_Button.Text = btn_str;
		Input_Text.value = string.Empty;
	}

	// The typed text goes back as the argument.
	void TouchedConfirm() {
		// Destroy only takes effect at the end of the frame, so the text read and the message
		// below still run.
		Destroy(gameObject);
		get_send_obj.SendMessage(get_confirm, Input_Text.value, SendMessageOptions.DontRequireReceiver);
	}

	void TouchedCancel() {
		Destroy(gameObject);
		get_send_obj.SendMessage(get_cancel, SendMessageOptions.DontRequireReceiver);
	}
}
