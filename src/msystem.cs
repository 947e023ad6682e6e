using System;
using System.Collections.Generic;
using UnityEngine;
using OwlDataAssetComponent;
using OwlCodeExtensions;

/// <summary>
/// Settings, texts and table lookups, and the player's saved data. Each kind of data is held in
/// Memory and kept in PlayerPrefs: "UUID", "USERKEY"; "USERDATA" (ints joined by ","); "COOLTIME"
/// and "FLOWER" (records by id, fields joined by "|"); "ILLUSTDATA"; "MANDRAKE_NORMAL",
/// "MANDRAKE_RARE", "MANDRAKE_MIX", "SHOPITEM", "TAMHUMDATA" (DataSlotList).
/// </summary>
public static class msystem
{
	public const int AREA_ID_EXPLORATION = 4;

	static readonly string[] mandrakeTables = { "db_mand_list_normal", "db_mand_list_rare", "db_mand_list_mix" };
	static readonly string[] mandrakeKeys = { "MANDRAKE_NORMAL", "MANDRAKE_RARE", "MANDRAKE_MIX" };
	static Dictionary<string, Dictionary<string, string>> resourceTables = new Dictionary<string, Dictionary<string, string>>();

	// ---- Settings and texts

	public static string SettingDevLoad(string key)
	{
		return ResourceValue("db_dev_setting", "value", key);
	}

	public static string SettingLoad(string key)
	{
		Dictionary<int, Dictionary<string, string>> rows = OwlDataAssetManager.Instance.FindData("db_setting", "name", key);
		return rows == null ? null : rows[0]["value"];
	}

	/// <summary>
	/// The text of the bundle's table, or of the resources folder's while the bundle's lacks it.
	/// </summary>
	public static string TextLoad(int id)
	{
		string text = OwlDataAssetManager.Instance.GetDataById("db_text", "text", id.ToString());
		return text ?? ResourceValue("db_text", "text", id.ToString());
	}

	// A table of the resources folder, keyed by its first column; read once.
	static string ResourceValue(string name, string column, string key)
	{
		Dictionary<string, string> table;
		if(!resourceTables.TryGetValue(name, out table)) {
			table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load(name) as TextAsset;
			if(asset != null) {
				string[] lines = asset.text.Replace("\r", "").Split('\n');
				int index = Array.IndexOf(lines[0].Split('\t'), column);
				for(int i = 1; i < lines.Length; i++) {
					string[] cells = lines[i].Split('\t');
					if(cells.Length > index) table[cells[0]] = cells[index];
				}
			}
			resourceTables[name] = table;
		}
		string value;
		return table.TryGetValue(key, out value) ? value : null;
	}

	// ---- Account

	public static bool CheckUUID()
	{
		return Load.LoadString("UUID") != "";
	}

	public static void LoadUUID()
	{
		Memory.Instance.uuid = Load.LoadString("UUID");
		Memory.Instance.userkey = Load.LoadString("USERKEY");
	}

	// ---- Money (1), stars (2), hearts (8)

	public static int[] LoadUserData()
	{
		if(Memory.Instance.LoadUserData == null) {
			int[] data = new int[10];
			string[] saved = Load.LoadString("USERDATA").Split(',');
			for(int i = 0; i < data.Length && i < saved.Length; i++) data[i] = saved[i].ToInt();
			Memory.Instance.LoadUserData = data;
		}
		return (int[])Memory.Instance.LoadUserData.Clone();
	}

	public static void SaveUserData(int[] data)
	{
		Memory.Instance.LoadUserData = (int[])data.Clone();
		Save.SaveString("USERDATA", string.Join(",", data));
	}

	/// <summary>
	/// Adds the value to the entry, or subtracts it when add is false.
	/// </summary>
	public static void ChangeUserData(int index, int value, bool add)
	{
		int[] data = LoadUserData();
		data[index] += add ? value : -value;
		SaveUserData(data);
	}

	/// <summary>
	/// Sets the entry to a total the server sent.
	/// </summary>
	public static void ChangeUserData(int index, int value)
	{
		int[] data = LoadUserData();
		data[index] = value;
		SaveUserData(data);
	}

	// ---- Cool times: [0] id, [1] start, [2] end, [3] seed item id, [4] "1" when time-limited
	// (a random or event seed), [5] raw item id with its prefix

	static string[] CoolTimes()
	{
		if(Memory.Instance.LoadCoolTime == null) Memory.Instance.LoadCoolTime = Load.LoadStringArray("COOLTIME", 20);
		return Memory.Instance.LoadCoolTime;
	}

	public static string[] LoadCoolTime(int id)
	{
		string[] all = CoolTimes();
		return id < all.Length && all[id] != null ? all[id].Split('|') : null;
	}

	static void SetCoolTime(int id, DateTime start, DateTime end, string item_id)
	{
		int raw = item_id.ToInt();
		int seed = raw > Seed.EVENT_SEED_PREFIX ? raw - Seed.EVENT_SEED_PREFIX : raw > Seed.RANDOM_SEED_PREFIX ? raw - Seed.RANDOM_SEED_PREFIX : raw;
		string[] all = CoolTimes();
		if(id >= all.Length) {
			Array.Resize(ref all, id + 1);
			Memory.Instance.LoadCoolTime = all;
		}
		all[id] = string.Join("|", id.ToString(), start.ToString(), end.ToString(), seed.ToString(), raw > Seed.RANDOM_SEED_PREFIX ? "1" : "0", raw.ToString());
		Save.SaveStringArray("COOLTIME", all);
	}

	/// <summary>
	/// Ends rest_second from now, having started total_second before its end.
	/// </summary>
	public static void SaveCoolTimeFromServer(int id, string rest_second, string total_second, string item_id)
	{
		DateTime end = DateTime.Now.AddSeconds(rest_second.ToDouble());
		SetCoolTime(id, end.AddSeconds(-total_second.ToDouble()), end, item_id);
	}

	/// <summary>
	/// Changes the item of a cool time and keeps its times.
	/// </summary>
	public static void SaveCoolTimeIdFromServer(int id, string item_id)
	{
		string[] old = LoadCoolTime(id);
		DateTime now = DateTime.Now;
		SetCoolTime(id, old == null ? now : DateTime.Parse(old[1]), old == null ? now : DateTime.Parse(old[2]), item_id);
	}

	/// <summary>
	/// Starts a garden item's cool time again, for its regen_time in minutes.
	/// </summary>
	public static void ResetCoolTime(int id, int item_id)
	{
		DateTime now = DateTime.Now;
		int minutes = OwlDataAssetManager.Instance.GetDataById("db_garden_items", "regen_time", item_id.ToString()).ToInt();
		SetCoolTime(id, now, now.AddMinutes(minutes), item_id.ToString());
	}

	// ---- Flowers by pod id: [0] pod_key, [1] pod id, [2] end, [3] mandrake id ("0" a weed),
	// [4] rare, [5] seed type, [6] total seconds, [7] the server's original end value

	static string[] Flowers()
	{
		if(Memory.Instance.LoadFlowerData == null) Memory.Instance.LoadFlowerData = Load.LoadStringArray("FLOWER", 20);
		return Memory.Instance.LoadFlowerData;
	}

	/// <summary>
	/// A pod never saved reads as a weed that has grown.
	/// </summary>
	public static string[] LoadFlowerTime(string pod_id)
	{
		string[] all = Flowers();
		int id = pod_id.ToInt();
		if(id < all.Length && all[id] != null) return all[id].Split('|');
		return new string[] { "0", pod_id, DateTime.Now.ToString(), "0", "0", "0", "0", "0" };
	}

	static void SetFlower(string pod_id, params string[] record)
	{
		string[] all = Flowers();
		int id = pod_id.ToInt();
		if(id >= all.Length) {
			Array.Resize(ref all, id + 1);
			Memory.Instance.LoadFlowerData = all;
		}
		all[id] = string.Join("|", record);
		Save.SaveStringArray("FLOWER", all);
	}

	public static void SaveFlowerTime(string pod_key, string pod_id, string end, int mandrake_id, int rare, int seed_type, string total_second)
	{
		SetFlower(pod_id, pod_key, pod_id, end, mandrake_id.ToString(), rare.ToString(), seed_type.ToString(), total_second, total_second);
	}

	public static void ChangeFlowerTime(string pod_key, string pod_id, string end, int total_second, int mandrake_id, int rare, int seed_type, string end_origin)
	{
		SetFlower(pod_id, pod_key, pod_id, end, mandrake_id.ToString(), rare.ToString(), seed_type.ToString(), total_second.ToString(), end_origin);
	}

	// ---- Held things

	static DataSlotList Slots(ref DataSlotList list, string key)
	{
		if(list == null) list = new DataSlotList(Load.LoadString(key));
		return list;
	}

	// Mandrakes of type 0 normal, 1 rare, 2 mix
	static DataSlotList Mandrakes(int type)
	{
		switch(type) {
		case 0: return Slots(ref Memory.Instance.LoadBookDataNormal, mandrakeKeys[0]);
		case 1: return Slots(ref Memory.Instance.LoadBookDataRare, mandrakeKeys[1]);
		default: return Slots(ref Memory.Instance.LoadMandrake3, mandrakeKeys[2]);
		}
	}

	public static int GetMandCount(int type, int id)
	{
		return Mandrakes(type).Get(id);
	}

	public static void SaveMandrakeCount(int type, int id, int count)
	{
		Mandrakes(type).Inc(id, count);
		Save.SaveString(mandrakeKeys[type], Mandrakes(type).ToString());
	}

	public static void SaveMandrake3(int id, int count)
	{
		SaveMandrakeCount(2, id, count);
	}

	public static string GetMandrakeTableKey(int type, int id)
	{
		return Mandrakes(type).GetTableKey(id).ToString();
	}

	/// <summary>
	/// A normal mandrake is mastered once its count reaches master_count.
	/// </summary>
	public static bool GetMandMasterCheck(int id)
	{
		return GetMandCount(0, id) >= GetMandrakeData("0", id.ToString())["master_count"].ToInt();
	}

	// Distinct mandrakes of the type's table that are held
	static int HaveCount(int type)
	{
		int count = 0;
		foreach(string id in OwlDataAssetManager.Instance.GetStringDataAll(mandrakeTables[type], "id")) {
			if(GetMandCount(type, id.ToInt()) > 0) count++;
		}
		return count;
	}

	public static int GetAllMandrakeCount()
	{
		return HaveCount(0) + HaveCount(1) + HaveCount(2);
	}

	public static int GetAllMandrakeTotalCount()
	{
		int count = 0;
		foreach(string table in mandrakeTables) count += OwlDataAssetManager.Instance.GetDBDataCount(table);
		return count;
	}

	public static int GetMixMandrakeHaveCount()
	{
		return HaveCount(2);
	}

	public static int GetMixMandrakeTotalCount()
	{
		return OwlDataAssetManager.Instance.GetDBDataCount("db_mand_list_mix");
	}

	static DataSlotList Items()
	{
		return Slots(ref Memory.Instance.LoadShopItem, "SHOPITEM");
	}

	public static int GetItemHaveCount(int id)
	{
		return Items().Get(id);
	}

	public static void ChangeItemCount(int id, bool add, int count)
	{
		Items().Inc(id, add ? count : -count);
		Save.SaveString("SHOPITEM", Items().ToString());
	}

	public static void SetInventory(int id, int count)
	{
		Items().Set(id, count);
		Save.SaveString("SHOPITEM", Items().ToString());
	}

	public static string GetItemKey(int id)
	{
		return Items().GetTableKey(id).ToString();
	}

	// ---- Trips: how many times each was completed

	public static int LoadTamhumData(int id)
	{
		return Slots(ref Memory.Instance.LoadTamhumData, "TAMHUMDATA").Get(id);
	}

	public static void SaveTamhumData(int id)
	{
		DataSlotList trips = Slots(ref Memory.Instance.LoadTamhumData, "TAMHUMDATA");
		trips.Inc(id, 1);
		Save.SaveString("TAMHUMDATA", trips.ToString());
	}

	/// <summary>
	/// A trip is open when its check_mand_* mandrake is held and its check_tam_* trips are done
	/// ("-" where there is none).
	/// </summary>
	public static bool CheckJoGun(Dictionary<string, string> trip)
	{
		if(trip["check_mand_type"] != "-" && trip["check_mand_id"] != "-"
		   && GetMandCount(trip["check_mand_type"].ToInt(), trip["check_mand_id"].ToInt()) <= 0) return false;
		for(int i = 1; i <= 3; i++) {
			string need = trip["check_tam_" + i];
			if(need != "-" && LoadTamhumData(need.ToInt()) <= 0) return false;
		}
		return true;
	}

	/// <summary>
	/// The minutes the player's avatar takes off a trip.
	/// </summary>
	public static int GetMyAvataTime()
	{
		return OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid)[0]["reduce_time"].ToInt();
	}

	// ---- Seeds bought (the illust data: "1" by item id), illusts and stories unlocked by trips

	public static string[] LoadSeedShopData()
	{
		string[] data = Memory.Instance.LoadIllustData ?? Load.LoadStringArray("ILLUSTDATA", 100);
		if(data.Length < 100) Array.Resize(ref data, 100);
		for(int i = 0; i < data.Length; i++) {
			if(data[i] == null) data[i] = "0";
		}
		Memory.Instance.LoadIllustData = data;
		return data;
	}

	public static void SaveSeedShopData(int id, int value)
	{
		string[] data = LoadSeedShopData();
		if(id >= data.Length) {
			Array.Resize(ref data, id + 1);
			Memory.Instance.LoadIllustData = data;
			data = LoadSeedShopData();
		}
		data[id] = value.ToString();
		Save.SaveStringArray("ILLUSTDATA", data);
	}

	static int UnlockedCount(Dictionary<int, Dictionary<string, string>> rows)
	{
		int count = 0;
		if(rows != null) {
			foreach(Dictionary<string, string> row in rows.Values) {
				if(LoadTamhumData(row["check_tamhurm"].ToInt()) > 0) count++;
			}
		}
		return count;
	}

	public static int GetIllustHaveCount()
	{
		return UnlockedCount(OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "show", "1"));
	}

	public static int GetFullIllustCount()
	{
		Dictionary<int, Dictionary<string, string>> rows = OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "show", "1");
		return rows == null ? 0 : rows.Count;
	}

	public static int GetStoryCount()
	{
		int count = 0;
		foreach(string trip in OwlDataAssetManager.Instance.GetStringDataAll("db_story_list", "check_tamhurm")) {
			if(LoadTamhumData(trip.ToInt()) > 0) count++;
		}
		return count;
	}

	public static int GetFullStoryCount()
	{
		return OwlDataAssetManager.Instance.GetDBDataCount("db_story_list");
	}

	// ---- Table lookups

	/// <summary>
	/// The row of a mandrake of type "0" normal, "1" rare or "2" mix; null when there is none.
	/// </summary>
	public static Dictionary<string, string> GetMandrakeData(string type, string id)
	{
		Dictionary<int, Dictionary<string, string>> rows = OwlDataAssetManager.Instance.FindData(mandrakeTables[type.ToInt()], "id", id);
		return rows == null ? null : rows[0];
	}

	public static string LoadMandrakeSpriteName(int type, int id)
	{
		return GetMandrakeData(type.ToString(), id.ToString())["sprite"];
	}

	/// <summary>
	/// What a seed can grow: its normal mandrakes (mid_1..mid_3), then their rare ones, each with
	/// "type" and "id".
	/// </summary>
	public static Dictionary<int, Dictionary<string, string>> MandrakeListCreate(string seed_item_id)
	{
		Dictionary<int, Dictionary<string, string>> list = new Dictionary<int, Dictionary<string, string>>();
		Dictionary<int, Dictionary<string, string>> seed = OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", seed_item_id);
		if(seed == null) return list;
		List<string> normals = new List<string>();
		for(int i = 1; i <= 3; i++) {
			string id = seed[0]["mid_" + i];
			if(id != "0" && id != "-" && !normals.Contains(id)) normals.Add(id);
		}
		foreach(string id in normals) AddMandrake(list, "0", id);
		foreach(string id in normals) {
			Dictionary<int, Dictionary<string, string>> rares = OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "parent_id", id);
			if(rares == null) continue;
			foreach(Dictionary<string, string> rare in rares.Values) AddMandrake(list, "1", rare["id"]);
		}
		return list;
	}

	static void AddMandrake(Dictionary<int, Dictionary<string, string>> list, string type, string id)
	{
		Dictionary<string, string> entry = new Dictionary<string, string>();
		entry.Add("type", type);
		entry.Add("id", id);
		list.Add(list.Count, entry);
	}

	/// <summary>
	/// The mandrakes of a group, kind "normal", "rare" or "mix"; copies of their rows with "m_type".
	/// </summary>
	public static Dictionary<int, Dictionary<string, string>> GetMandGroupList(string group, string kind)
	{
		int type = kind == "normal" ? 0 : kind == "rare" ? 1 : 2;
		Dictionary<int, Dictionary<string, string>> list = new Dictionary<int, Dictionary<string, string>>();
		Dictionary<int, Dictionary<string, string>> rows = OwlDataAssetManager.Instance.FindData(mandrakeTables[type], "group", group);
		if(rows == null) return list;
		foreach(Dictionary<string, string> row in rows.Values) {
			Dictionary<string, string> copy = new Dictionary<string, string>(row);
			copy["m_type"] = type.ToString();
			list.Add(list.Count, copy);
		}
		return list;
	}

	/// <summary>
	/// A house grows by one level for each normal mandrake of its group that is held.
	/// </summary>
	public static int GetHouseLevel(string group)
	{
		int level = 0;
		foreach(Dictionary<string, string> row in GetMandGroupList(group, "normal").Values) {
			if(GetMandCount(0, row["id"].ToInt()) > 0) level++;
		}
		return level;
	}

	/// <summary>
	/// The normal mandrake an avatar shows: its own, or the normal parent of a rare one.
	/// </summary>
	public static string GetNormalMandIDfromAvata(string avata_id)
	{
		Dictionary<string, string> avata = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avata_id)[0];
		return avata["m_type"] == "1" ? GetMandrakeData("1", avata["m_id"])["parent_id"] : avata["m_id"];
	}

	/// <summary>
	/// The icon of a price type: "1" money, "2" stars, "8" hearts.
	/// </summary>
	public static string GetIconFromPriceType(string type)
	{
		switch(type) {
		case "1": return "icon_coin_04";
		case "2": return "icon_star_05";
		case "8": return "icon_coin_one";
		default: return string.Empty;
		}
	}

	// ---- Helpers

	public static Color SetColor(int r, int g, int b)
	{
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}

	/// <summary>
	/// True when the text holds only English letters, digits and the given symbols.
	/// </summary>
	public static bool IsEnableString(string text, string symbols)
	{
		foreach(char c in text) {
			if(!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || symbols.IndexOf(c) >= 0)) return false;
		}
		return true;
	}
}
