using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads "version.txt" in the resource folder given: lines "version=..." and "state=..." (1 open,
/// 2 maintenance, 3 emergency maintenance; 1 when absent). The answer is 1 ok, 0 update needed, or the
/// maintenance state. An unreadable file is read again a second later.
/// </summary>
public class VersionChecker : MonoBehaviour {

	/// <summary>
	/// 0 when the content version on the server differs from the one given; the server's version
	/// comes with the answer.
	/// </summary>
	public void IsAvailableConVersion(string url, string agreedVersion, Action<int, string> callback) {
		StartCoroutine(Read(url, delegate(int state, string version) {
			callback(state != 1 ? state : (version == agreedVersion ? 1 : 0), version);
		}));
	}

	/// <summary>
	/// 0 when the version given is older than the one the server asks for.
	/// </summary>
	public void IsAvailableVersion(string url, string version, Action<int> callback) {
		StartCoroutine(Read(url, delegate(int state, string required) {
			callback(state != 1 ? state : (Compare(version, required) < 0 ? 0 : 1));
		}));
	}

	IEnumerator Read(string url, Action<int, string> answer) {
		while(true) {
			WWW www = new WWW(url + "version.txt");
			yield return www;
			if(www.error == null) {
				Dictionary<string, string> values = new Dictionary<string, string>();
				foreach(string line in www.text.Split('\n')) {
					string[] pair = line.Split(new char[] { '=' }, 2);
					if(pair.Length == 2) values[pair[0].Trim()] = pair[1].Trim();
				}
				string state;
				string version;
				values.TryGetValue("version", out version);
				answer(values.TryGetValue("state", out state) ? int.Parse(state) : 1, version ?? "");
				yield break;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Compares dotted versions part by part as numbers ("1.10" is newer than "1.9").
	/// </summary>
	static int Compare(string a, string b) {
		string[] pa = (a ?? "").Split('.');
		string[] pb = (b ?? "").Split('.');
		for(int i = 0; i < Math.Max(pa.Length, pb.Length); i++) {
			int x = 0;
			int y = 0;
			if(i < pa.Length) int.TryParse(pa[i], out x);
			if(i < pb.Length) int.TryParse(pb[i], out y);
			if(x != y) return x.CompareTo(y);
		}
		return 0;
	}
}
