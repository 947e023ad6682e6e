/*
 * Represents one house group in the house panel. ViewInfo fills the group title and lists each
 * mandrake in the group. Owned mandrakes show their name; unowned ones show a numbered
 * placeholder. Touching moves the panel focus to this house and opens its info window.
 */
using UnityEngine;
using System.Collections.Generic;

using OwlDataAssetComponent;
using OwlCodeExtensions;

public class House_House : MonoBehaviour
{
	public string group_id;
	public GameObject obj_Focus;
	public SysFontText label_group;
	public SysFontText label_chr_name;

	public void ViewInfo (string group, Color str_color)
	{
		group_id = group;
		label_group.Text = OwlDataAssetManager.Instance.FindData("db_seed_list","item_id",group)[0]["group_name"];
		
		Dictionary<int,Dictionary<string,string>> mand_list = msystem.GetMandGroupList(group,"normal");
		string str_name = string.Empty;
		// Reads keys 0..Count-1, so the group list must be keyed contiguously from zero.
		for(int i=0;i<mand_list.Count;i++) {
			if(msystem.GetMandCount(mand_list[i]["m_type"].ToInt(), mand_list[i]["id"].ToInt()) > 0)
				str_name = str_name + mand_list[i]["character_name"] + System.Environment.NewLine;
			else {
				str_name = str_name + string.Format(msystem.TextLoad(226),mand_list[i]["no"]) + System.Environment.NewLine;
			}
		}
		
		
		label_chr_name.FontColor = str_color;
		label_chr_name.Text = str_name;
	}

	private void TouchedHouse ()
	{
		// Clears every house's focus first, so only this one stays highlighted.
		GameObject.Find("House_Panel(Clone)").gameObject.GetComponent<House_Panel>().ResetFocus();

		obj_Focus.SetActive(true);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_HouseInfo(obj_Focus,group_id);
	}
}
