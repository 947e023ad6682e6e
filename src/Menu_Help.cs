using UnityEngine;
using OwlCodeExtensions;

/// <summary>
/// The help topics: each button of the grid is named by the tutorial page it shows again and has a
/// "new" mark until that page has been read (kept in "HELPCHECKED").
/// </summary>
public class Menu_Help : MonoBehaviour {
	public GameObject Object_Help_Grid;

	private bool[] help_checked = new bool[50];

	public void ShowHelp() {
		string saved = Load.LoadString("HELPCHECKED");
		for(int i = 0; i < help_checked.Length; i++) help_checked[i] = i < saved.Length && saved[i] == '1';
		foreach(Transform topic in Object_Help_Grid.transform) {
			topic.FindChild("new").gameObject.SetActive(!help_checked[topic.name.ToInt()]);
		}
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void ShowHelpPage(GameObject a_btn) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		Main_Control.GetInstance().Tutorial(a_btn.name.ToInt(), gameObject, "HelpRead", 60);
	}

	// The tutorial window calls back with its page when it closes.
	void HelpRead(int tuto_id) {
		help_checked[tuto_id] = true;
		Save.SaveBoolArray("HELPCHECKED", help_checked);
		Object_Help_Grid.transform.FindChild(tuto_id.ToString()).FindChild("new").gameObject.SetActive(false);
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
}
