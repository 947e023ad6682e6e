/*
 * Loads one profile picture into its slot. When the version saved for that illust id matches the
 * current one, it comes from a local PNG; otherwise it is downloaded and saved. Id "0" takes a
 * fixed name and a setting, and other ids take the first db_illust_list_v2 row. illust_ver and
 * set_illust_id keep the last call's values for the save after a new download. Any failure
 * destroys this GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class Friend_Illust : MonoBehaviour
{
	string illust_ver;
	string set_illust_id;

	// Load Profile Illust
	public void LoadTextureIllustFriend(string illust_id)
	{
		set_illust_id = illust_id;
		
		string illust_name = string.Empty;
		
		if(illust_id == "0")
		{
			illust_name = "illust_avata_0";
			illust_ver = msystem.SettingLoad("illust_0_ver");
		} else {
			Dictionary<int, Dictionary<string, string>> a_illustData = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_illust_list_v2","id", illust_id);
			illust_name = a_illustData[0]["illust_avata"];
			illust_ver = a_illustData[0]["ver"];
		}

		string fname = string.Format("file://{0}/{1}.png", Application.persistentDataPath, illust_name);

		// The random RKey makes each download URL differ.
		string dlFile = string.Format("{0}/{1}/Illust_Friend/{2}.png?RKey={3}", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("AssetBundlesFolder"), illust_name, UnityEngine.Random.Range(0,100000));

		if(illust_ver == Load.LoadString("DOWNLOADILLUSTFRIENDVER" + illust_id)) 
			GetComponent<WebImageDownLoader>().Load_Cache(illust_name, fname, dlFile , dlg_ReloadTexture, dlg_Fail);				
		else
			GetComponent<WebImageDownLoader>().LoadToSave(illust_name, fname, dlFile, dlg_ReloadTexture_NewDownload, dlg_Fail);				
	}
	
	private void dlg_Fail (string arg_error)
	{
		Destroy(this.gameObject);
	}
	
	private void dlg_ReloadTexture (Texture2D arg_Texture)
	{
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("texture").Value = arg_Texture;
		GetComponent<PlayMakerFSM>().Fsm.Event("set_illust");
	}
	
	private void dlg_ReloadTexture_NewDownload (Texture2D arg_Texture)
	{
		// The version is saved only after a successful download, so the next load of this id uses
		// the cache.
		Save.SaveString("DOWNLOADILLUSTFRIENDVER" + set_illust_id, illust_ver);
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("texture").Value = arg_Texture;
		GetComponent<PlayMakerFSM>().Fsm.Event("set_illust");
	}
}
