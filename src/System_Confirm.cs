using System.Collections.Generic;
using UnityEngine;

public class System_Confirm : MonoBehaviour {
	public SysFontText Label_Caption;
	public SysFontText Label_Button;
	public SysFontText Label_Button2;
	public tk2dBaseSprite Price_Icon;
	public tk2dTextMesh Price_Label;

	private GameObject get_send_obj;
	private string get_confirm;
	private string get_confirm2;
	private string get_cancel;
	private object get_args;
	private bool from_broker;

	// Confirm: opened through MessageBoxBroker.
	public void ShowWin(string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel, object args) {
		from_broker = true;
		ShowWin2(caption, btn_str, send_obj, m_name_confirm, m_name_cancel, args);
	}

	public void ShowWin2(string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel, object args) {
		get_send_obj = send_obj;
		get_confirm = m_name_confirm;
		get_cancel = m_name_cancel;
		get_args = args;
		Label_Caption.Text = caption;
		Label_Button.Text = btn_str;
	}

	// ConfirmTypeTwoBtn: opened through MessageBoxBroker.
	public void ShowWinTypeTowBtn(string caption, string btn_str1, string btn_str2, GameObject send_obj, string m_name_confirm1, string m_name_confirm2, string m_name_cancel) {
		from_broker = true;
		ShowWin2(caption, btn_str1, send_obj, m_name_confirm1, m_name_cancel, null);
		get_confirm2 = m_name_confirm2;
		Label_Button2.Text = btn_str2;
	}

	// price: [0] price type, [1] price value, then the caller's own values; the list goes back as the argument.
	public void ShowMoneyWin(List<string> price, string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel) {
		ShowWin2(caption, btn_str, send_obj, m_name_confirm, m_name_cancel, price);
		Price_Icon.SetSprite(msystem.GetIconFromPriceType(price[0]));
		Price_Label.text = price[1];
	}

	void TouchedConfirm() { Answer(get_confirm); }

	void TouchedConfirm2() { Answer(get_confirm2); }

	void TouchedCancel() { Answer(get_cancel); }

	void Answer(string m_name) {
		Destroy(gameObject);
		get_send_obj.SendMessage(m_name, get_args, SendMessageOptions.DontRequireReceiver);
	}

	// However the box goes (its button, or a window that closes it), the broker may show the next.
	void OnDestroy() {
		if (from_broker)
			MessageBoxBroker.GetInstance().SetMessageBoxClosed();
	}
}
