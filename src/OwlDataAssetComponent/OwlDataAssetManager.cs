using UnityEngine;
using System.Collections.Generic;

namespace OwlDataAssetComponent {
	/// <summary>
	/// The game's tables: text assets with a first line of column names, then tab-separated rows.
	/// A table not read from a bundle yet comes from the resources folder when it is there.
	/// FindData hands out copies of the rows (Garden_Harvest writes to one); the others the rows kept.
	/// </summary>
	public class OwlDataAssetManager : MonoBehaviour {
		static OwlDataAssetManager instance;
		Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();

		public static OwlDataAssetManager Instance {
			get {
				if (instance == null) {
					GameObject go = new GameObject("OwlDataAssetManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<OwlDataAssetManager>();
				}
				return instance;
			}
		}

		public void UpdateDB(AssetBundle bundle, string tableName) {
			TextAsset asset = bundle.Load(tableName, typeof(TextAsset)) as TextAsset;
			if (asset != null) tables[tableName] = Parse(asset.text);
		}

		static List<Dictionary<string, string>> Parse(string text) {
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			string[] lines = text.Replace("\r", "").Split('\n');
			string[] columns = lines[0].Split('\t');
			for (int i = 1; i < lines.Length; i++) {
				if (lines[i].Length == 0) continue;
				string[] fields = lines[i].Split('\t');
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int j = 0; j < columns.Length; j++) row[columns[j]] = j < fields.Length ? fields[j] : "";
				rows.Add(row);
			}
			return rows;
		}

		List<Dictionary<string, string>> Table(string tableName) {
			List<Dictionary<string, string>> rows;
			if (!tables.TryGetValue(tableName, out rows)) {
				TextAsset asset = Resources.Load(tableName) as TextAsset;
				rows = asset == null ? new List<Dictionary<string, string>>() : Parse(asset.text);
				if (asset != null) tables[tableName] = rows;
			}
			return rows;
		}

		/// <summary>
		/// The rows whose column equals the value, keyed 0..n-1 in table order; null when none does.
		/// </summary>
		public Dictionary<int, Dictionary<string, string>> FindData(string tableName, string column, string value) {
			Dictionary<int, Dictionary<string, string>> found = new Dictionary<int, Dictionary<string, string>>();
			foreach (Dictionary<string, string> row in Table(tableName)) {
				string cell;
				if (row.TryGetValue(column, out cell) && cell == value) found.Add(found.Count, new Dictionary<string, string>(row));
			}
			return found.Count == 0 ? null : found;
		}

		/// <summary>
		/// The column's value in the row whose "id" is id; null when there is no such row.
		/// </summary>
		public string GetDataById(string tableName, string column, string id) {
			Dictionary<string, string> row = GetDataRow(tableName, id);
			return row == null ? null : row[column];
		}

		/// <summary>
		/// The row whose "id" is id; null when there is none. The seed shop asks for the ids 0 to
		/// count - 1, so that table numbers its rows from 0.
		/// </summary>
		public Dictionary<string, string> GetDataRow(string tableName, string id) {
			foreach (Dictionary<string, string> row in Table(tableName)) {
				string cell;
				if (row.TryGetValue("id", out cell) && cell == id) return row;
			}
			return null;
		}

		public List<string> GetStringDataAll(string tableName, string column) {
			List<string> values = new List<string>();
			foreach (Dictionary<string, string> row in Table(tableName)) values.Add(row[column]);
			return values;
		}

		public int GetDBDataCount(string tableName) {
			return Table(tableName).Count;
		}
	}
}
