using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Fetches a texture from a URL. The cached forms keep it on disk at the local file URL given
/// (a file under Application.persistentDataPath) and read it from there while it is held.
/// </summary>
public class WebImageDownLoader : MonoBehaviour {

	public void Load(string url, Action<Texture2D> success, Action<string> failure) {
		StartCoroutine(Fetch(url, null, success, failure));
	}

	/// <summary>
	/// Reads the kept copy; downloads and keeps it when the device does not hold it.
	/// </summary>
	public void Load_Cache(string name, string localUrl, string remoteUrl, Action<Texture2D> success, Action<string> failure) {
		if(File.Exists(new Uri(localUrl).LocalPath)) {
			StartCoroutine(Fetch(localUrl, null, success, failure));
		} else {
			LoadToSave(name, localUrl, remoteUrl, success, failure);
		}
	}

	public void LoadToSave(string name, string localUrl, string remoteUrl, Action<Texture2D> success, Action<string> failure) {
		StartCoroutine(Fetch(remoteUrl, new Uri(localUrl).LocalPath, success, failure));
	}

	IEnumerator Fetch(string url, string keepAt, Action<Texture2D> success, Action<string> failure) {
		WWW www = new WWW(url);
		yield return www;

		if(www.error != null) {
			failure(www.error);
			yield break;
		}
		if(keepAt != null) File.WriteAllBytes(keepAt, www.bytes);
		success(www.texture);
	}
}
