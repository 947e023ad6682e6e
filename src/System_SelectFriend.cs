/*
 * Lets the player pick helpers for a trip. It fetches the friend list and then, when osusume_count
 * is above zero, a set of recommended users, and shows both in one grid. Friends are appended to
 * rows first and recommended users after them, so a row index equals its grid child index, and
 * that index is what selected stores. Each tap toggles a row within its category's cap, and the
 * labels show the picks and the remaining time. Confirming sends the chosen rows to the caller's
 * target by SendMessage; any failed request alerts and destroys the window.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class System_SelectFriend : MonoBehaviour {
	public GameObject List_Grid;
	public tk2dTextMesh Label_Count;
	public tk2dTextMesh Label_Time;

	private int get_tamhum_time;
	private GameObject get_target;
	private int get_select_count;
	private int get_osusume_count;
	private string get_send_msg;

	// Each row: friend_key, nick, avata_id, reduce_time, choochun ("1" for the recommended helper).
	private List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
	/// <summary>
	/// Indices into rows of the picked helpers, kept in tap order until TouchedConfirm sorts them.
	/// </summary>
	private List<int> selected = new List<int>();

	public void ShowSelectFriend(string sel_mand_group, string sel_tamhum_id, string sel_tamhum_time, GameObject target, int select_count, int osusume_count, string send_msg) {
		get_tamhum_time = sel_tamhum_time.ToInt();
		get_target = target;
		get_select_count = select_count;
		get_osusume_count = osusume_count;
		get_send_msg = send_msg;
		// Both lists are reset so that the requests below append to empty lists.
		rows.Clear();
		selected.Clear();
		// The loading indicator stays up across both requests and is closed by ShowList or
		// Fail_Connect.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		LoadFriendList();
	}

	void LoadFriendList() {
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("uuid", Memory.Instance.uuid);
		www_dic.Add("user_key", Memory.Instance.userkey);
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetFriendList_v2.aspx", www_dic, GetFriendList, Fail_Connect);
	}

	void GetFriendList(XmlDocument xmlData) {
		foreach (XmlNode f in xmlData.SelectNodes("//friend"))
			AddRow(f.Attributes.GetNamedItem("fuuid").Value, f.Attributes.GetNamedItem("friendname").Value, f.Attributes.GetNamedItem("friendavata").Value, "0");
		// Recommended users are requested only after the friends are in, which keeps them after
		// the friends in rows.
		if (get_osusume_count > 0)
			LoadRecommand();
		else
			ShowList();
	}

	void LoadRecommand() {
		Dictionary<string, string> www_dic = new Dictionary<string, string>();
		www_dic.Add("UUID_Player", Memory.Instance.uuid);
		www_dic.Add("user_key", Memory.Instance.userkey);
		www_dic.Add("count", get_osusume_count.ToString());
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetRecommandedUsers.aspx", www_dic, GetRecommanded, Fail_Connect);
	}

	// Read as Friend_Find reads the same page: users are the second node's children after the first.
	void GetRecommanded(XmlDocument xmlData) {
		XmlNode UserList = xmlData.ChildNodes[1];
		// i starts at 1 to skip the first child and stops at osusume_count, so with a count of 3
		// and six children only children 1 to 3 are read; each user's first three children give
		// key, name and avatar id.
		for (int i = 1; i < UserList.ChildNodes.Count && i <= get_osusume_count; i++)
			AddRow(UserList.ChildNodes[i].ChildNodes[0].InnerText, UserList.ChildNodes[i].ChildNodes[1].InnerText, UserList.ChildNodes[i].ChildNodes[2].InnerText, "1");
		ShowList();
	}

	void AddRow(string friend_key, string nick, string avata_id, string choochun) {
		Dictionary<string, string> row = new Dictionary<string, string>();
		row.Add("friend_key", friend_key);
		row.Add("nick", nick);
		row.Add("avata_id", avata_id);
		// reduce_time is copied from the avatar table once, when the row is built, and the time
		// sums later read this copy.
		row.Add("reduce_time", GetAvata(avata_id)["reduce_time"]);
		row.Add("choochun", choochun);
		rows.Add(row);
	}

	// Avatar 0 is drawn as avatar 1; reduce_time is the minutes its owner takes off the trip, as msystem.GetMyAvataTime reads it.
	Dictionary<string, string> GetAvata(string avata_id) {
		// The first match in db_avata_icon_list is used; its type, icon and reduce_time fields are
		// read by the callers.
		return OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avata_id == "0" ? "1" : avata_id)[0];
	}

	/// <summary>
	/// Shared by both requests, so whichever fails ends the whole selection.
	/// </summary>
	void Fail_Connect() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
		Destroy(gameObject);
	}

	// Grid child i shows row i; children beyond the rows are hidden.
	void ShowList() {
		for (int i = 0; i < List_Grid.transform.childCount; i++) {
			GameObject _slot = List_Grid.transform.GetChild(i).gameObject;
			_slot.SetActive(i < rows.Count);
			if (i >= rows.Count)
				continue;
			Dictionary<string, string> a_avata = GetAvata(rows[i]["avata_id"]);
			tk2dBaseSprite user_avata = _slot.transform.FindChild("user_avata").GetComponent<tk2dBaseSprite>();
			// Mixed avatars take their icon from the mix collection, all others from the mand
			// collection.
			if (a_avata["type"] == "mix")
				user_avata.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, a_avata["icon"]);
			else
				user_avata.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, a_avata["icon"]);
			// The nick stays in rows as received and is unescaped only for display, so the
			// confirmed rows carry the raw value.
			_slot.transform.FindChild("user_name").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(rows[i]["nick"]);
			_slot.transform.FindChild("user_time").GetComponent<tk2dTextMesh>().text = rows[i]["reduce_time"];
			_slot.transform.FindChild("user_choochun").gameObject.SetActive(rows[i]["choochun"] == "1");
		}
		// The grid lays itself out again after slots were shown or hidden.
		List_Grid.GetComponent<UIGrid>().repositionNow = true;
		ShowSelected();
		// Loading closes only after every slot and label is filled.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}

	/// <summary>
	/// Counts picks in one category: "0" for friends, "1" for recommended users.
	/// </summary>
	int CountSelected(string choochun) {
		int count = 0;
		foreach (int i in selected)
			if (rows[i]["choochun"] == choochun)
				count++;
		return count;
	}

	// The trip time left after the player's avatar and the chosen helpers, as Tamhum_List counts it.
	void ShowSelected() {
		// Worked example: a trip time of 60, the player's avatar giving 10 and two picks of 15 and
		// 20 leave 60 - 10 - 15 - 20 = 15.
		int tamhum_time = get_tamhum_time - msystem.GetMyAvataTime();
		// The loop also stops at the grid size, so a row without a slot never counts toward the
		// time.
		for (int i = 0; i < rows.Count && i < List_Grid.transform.childCount; i++) {
			List_Grid.transform.GetChild(i).FindChild("user_check").gameObject.SetActive(selected.Contains(i));
			if (selected.Contains(i))
				tamhum_time -= rows[i]["reduce_time"].ToInt();
		}
		// Only friend picks are counted here against select_count; recommended picks show up only
		// in the time.
		Label_Count.text = string.Format("{0} / {1}", CountSelected("0"), get_select_count);
		// A negative remainder, such as 60 - 80, is shown as 0.
		Label_Time.text = Mathf.Max(tamhum_time, 0).ToString();
	}

	// slot_no: the slot's index in List_Grid. A full category ignores the tap.
	void SelectSlot(string slot_no) {
		int i = slot_no.ToInt();
		// Taps on hidden slots beyond the rows do nothing.
		if (i >= rows.Count)
			return;
		// A picked row can always be removed; an unpicked one is added only while its category is
		// below its cap, osusume_count for recommended rows and select_count for friends, so with
		// select_count 2 and two friends picked, a third friend tap is ignored.
		if (selected.Contains(i))
			selected.Remove(i);
		else if (CountSelected(rows[i]["choochun"]) < (rows[i]["choochun"] == "1" ? get_osusume_count : get_select_count))
			selected.Add(i);
		ShowSelected();
	}

	void TouchedConfirm() {
		List<Dictionary<string, string>> send_list = new List<Dictionary<string, string>>();
		// Sorting puts the sent list in row order, friends before recommended users, whatever the
		// tap order.
		selected.Sort();
		foreach (int i in selected)
			send_list.Add(rows[i]);
		// Destroy is deferred to the end of the frame, so the message below still goes out.
		Destroy(gameObject);
		get_target.SendMessage(get_send_msg, send_list, SendMessageOptions.DontRequireReceiver);
	}

	void CloseWin() {
		Destroy(gameObject);
	}
}
