using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Downloads the bundles that an update list on the resource side names and that the device does
/// not hold at that version, keeps them under Application.persistentDataPath with their version in
/// PlayerPrefs ("AB_VER_" + file), and loads one on request from disk. The list is a text file of
/// lines "file version" ({server}/{folder}/Android/{list}); a failed download calls the callback
/// given to LoadAssetBundles, which starts over.
/// </summary>
public class AssetBundleLoader : MonoBehaviour {
	public delegate void dlg_LoadAB(AssetBundle bundle);

	string bundleUrl;
	string listFile;
	Action retry;
	IEnumerator running;
	WWW current;
	string currentName;
	int loadedCount;
	int totalCount = -1;

	public void SetUpdateListFile(string serverUrl, string folder, string listFile) {
		bundleUrl = string.Format("{0}/{1}/Android/", serverUrl, folder);
		this.listFile = listFile;
	}

	public void LoadAssetBundles(Action callback) {
		retry = callback;
		Begin(false);
	}

	/// <summary>
	/// Downloads every bundle of the list again, whatever the device holds.
	/// </summary>
	public void ForceLoadAssetBundles() {
		Begin(true);
	}

	public string GetCurrentLoadingFile_Name() { return currentName; }
	public float GetCurrentLoadingFile_Progress() { return current == null ? 0f : current.progress; }
	public int GetLoadedFileNumber() { return loadedCount; }
	/// <summary>
	/// -1 until the list has been read.
	/// </summary>
	public int GetTotalFileNumberToLoad() { return totalCount; }

	/// <summary>
	/// The bundle from disk; one that the device does not hold is downloaded and kept first.
	/// </summary>
	public void GetSingleAssetBundle(string file, dlg_LoadAB callback) {
		StartCoroutine(LoadSingle(file, callback));
	}

	/// <summary>
	/// Keeping downloads out of the device backup is an iOS file attribute; Android has none to set.
	/// </summary>
	public void MarkingBackupSkipAttr() {
	}

	static string PathOf(string file) {
		return Path.Combine(Application.persistentDataPath, file);
	}

	void Begin(bool force) {
		if(running != null) StopCoroutine(running);
		running = Download(force);
		StartCoroutine(running);
	}

	IEnumerator Download(bool force) {
		current = null;
		currentName = null;
		loadedCount = 0;
		totalCount = -1;

		WWW list = new WWW(bundleUrl + listFile);
		yield return list;
		if(list.error != null) {
			yield return Fail();
			yield break;
		}
		List<string[]> needed = new List<string[]>();
		foreach(string line in list.text.Split('\n')) {
			string[] entry = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			if(entry.Length < 2) continue;
			if(force || PlayerPrefs.GetString("AB_VER_" + entry[0], null) != entry[1] || !File.Exists(PathOf(entry[0]))) needed.Add(entry);
		}
		totalCount = needed.Count;

		foreach(string[] entry in needed) {
			currentName = entry[0];
			current = new WWW(bundleUrl + entry[0]);
			yield return current;
			if(current.error != null) {
				yield return Fail();
				yield break;
			}
			File.WriteAllBytes(PathOf(entry[0]), current.bytes);
			PlayerPrefs.SetString("AB_VER_" + entry[0], entry[1]);
			loadedCount++;
		}
		current = null;
		currentName = null;
		running = null;
	}

	IEnumerator Fail() {
		current = null;
		currentName = null;
		yield return new WaitForSeconds(1f);
		if(retry != null) retry();
	}

	IEnumerator LoadSingle(string file, dlg_LoadAB callback) {
		if(!File.Exists(PathOf(file))) {
			string url = bundleUrl ?? string.Format("{0}/{1}/Android/", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder);
			WWW www = new WWW(url + file);
			yield return www;
			if(www.error == null) File.WriteAllBytes(PathOf(file), www.bytes);
		}
		WWW disk = new WWW("file://" + PathOf(file));
		yield return disk;
		callback(disk.error == null ? AssetBundle.CreateFromMemoryImmediate(disk.bytes) : null);
	}
}
