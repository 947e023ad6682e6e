/*
 * Opens one illust for viewing. IllustViewStart looks up the illust's row and shows the loading
 * indicator. It then has the WebImageDownLoader either read the saved picture or download and save
 * it, depending on whether the version saved under DOWNLOADILLUSTVER plus the id equals the row's
 * ver. Either success callback closes the indicator, puts the texture in the FSM's texture
 * variable and raises show_win; a failure closes it, alerts and raises close_win. set_illust_id
 * and illust_ver carry the request into these callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlDataAssetComponent;

/// <summary>
/// Shows an illust of db_illust_list_v2 whole: its picture comes from the resource server's
/// "Illust" folder and is kept on the device while its "ver" stays. illust_first marks one just won.
/// </summary>
public class illustscene : MonoBehaviour {
	public GameObject Object_new_title;

	private string set_illust_id;
	private string illust_ver;

	public void IllustViewStart(string item_id, bool illust_first) {
		set_illust_id = item_id;
		Dictionary<string, string> illust = OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "id", item_id)[0];
		illust_ver = illust["ver"];
		Object_new_title.SetActive(illust_first);
		if(illust_first) GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(11);

		string fname = string.Format("file://{0}/{1}.png", Application.persistentDataPath, illust["file_name"]);
		string dlFile = string.Format("{0}/{1}/Illust/{2}.png", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, illust["file_name"]);
		Main_Control.GetInstance().ShowLoading();
		if(illust_ver == Load.LoadString("DOWNLOADILLUSTVER" + item_id))
			GetComponent<WebImageDownLoader>().Load_Cache(illust["file_name"], fname, dlFile, dlg_ReloadTexture, dlg_Fail);
		else
			GetComponent<WebImageDownLoader>().LoadToSave(illust["file_name"], fname, dlFile, dlg_ReloadTexture_NewDownload, dlg_Fail);
	}

	private void dlg_ReloadTexture_NewDownload(Texture2D arg_Texture) {
		// The version is stored only after a download has succeeded, so a failed download leaves
		// the old value in place and the next view downloads again.
		Save.SaveString("DOWNLOADILLUSTVER" + set_illust_id, illust_ver);
		dlg_ReloadTexture(arg_Texture);
	}

	private void dlg_ReloadTexture(Texture2D arg_Texture) {
		Main_Control.GetInstance().CloseLoading();
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("texture").Value = arg_Texture;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	private void dlg_Fail(string arg_error) {
		Main_Control.GetInstance().CloseLoading();
		Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}
}
