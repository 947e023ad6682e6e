using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Posts a form to a game server page and hands back its XML answer; the failure callback runs on a
/// network error or an answer that is no XML.
/// </summary>
public class HttpRequester : MonoBehaviour {

	public void Request_Form(string url, Dictionary<string, string> form, Action<XmlDocument> success, Action failure) {
		StartCoroutine(Post(url, form, success, failure));
	}

	IEnumerator Post(string url, Dictionary<string, string> form, Action<XmlDocument> success, Action failure) {
		WWWForm wf = new WWWForm();
		foreach(KeyValuePair<string, string> field in form) wf.AddField(field.Key, field.Value);
		WWW www = new WWW(url, wf);
		yield return www;

		XmlDocument answer = null;
		if(www.error == null) {
			try {
				answer = new XmlDocument();
				answer.LoadXml(www.text);
			} catch(XmlException) {
				answer = null;
			}
		}
		if(answer == null) {
			if(failure != null) failure();
		} else if(success != null) {
			success(answer);
		}
	}
}
