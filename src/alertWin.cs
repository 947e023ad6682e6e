using UnityEngine;

public class alertWin : MonoBehaviour {
	public SysFontText Label_Caption;
	public SysFontText Label_Button;

	private int get_type;
	private string get_link;
	private bool from_broker;

	// Alert: opened through MessageBoxBroker.
	public void ShowWin(string caption, string btn_str, int type, string link_url) {
		from_broker = true;
		ShowText(caption, btn_str, type, link_url);
	}

	// MsgBox: opened through MessageBoxBroker.
	public void ShowMsg(string caption, string btn_str, int type, string link_url) {
		from_broker = true;
		ShowText(caption, btn_str, type, link_url);
	}

	public void ShowText(string caption, string btn_str, int type, string link_url) {
		get_type = type;
		get_link = link_url;
		Label_Caption.Text = caption;
		Label_Button.Text = btn_str;
	}

	// type 0: close only, 1: load the scene named by link, 2: open link as URL,
	// 3: switch to the bottom menu named by link, 4: quit the game.
	void TouchedOK() {
		Destroy(gameObject);
		switch (get_type) {
		case 1:
			Application.LoadLevelAsync(get_link);
			break;
		case 2:
			Application.OpenURL(get_link);
			break;
		case 3:
			FindObjectOfType<Menu_Bottom>().ShowMainMenu(get_link);
			break;
		case 4:
			Application.Quit();
			break;
		}
	}

	// However the box goes (its button, or a window that closes it), the broker may show the next.
	void OnDestroy() {
		if (from_broker)
			MessageBoxBroker.GetInstance().SetMessageBoxClosed();
	}
}
