/*
 * Shows a caption briefly, then destroys itself after show_time seconds through Invoke.
 */
using UnityEngine;

public class System_MiniAlert : MonoBehaviour {
	public SysFontText Label_Caption;
	public float show_time = 2f;

	public void ShowWin(string caption) {
		Label_Caption.Text = caption;
		Invoke("CloseWin", show_time);
	}

	void CloseWin() {
		Destroy(gameObject);
	}
}
