using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Posts a form to a game server page whose answer is a JSON object carrying its result code in
/// "result" (0 when absent) and an error text in "message". A result class that has its own
/// "result" field gets every answer; for the others a non-zero code goes to the error callback.
/// A network error or an answer that is no JSON reaches the error callback as -1.
/// </summary>
public class HttpRequester_ForStructure : MonoBehaviour {
	public delegate void Response_Success_Function<T>(T result);
	public delegate void Response_Error_Function(int result, string message);

	public void Request_For_Structured<T>(string url, Dictionary<string, string> form, Response_Success_Function<T> success, Response_Error_Function error) {
		StartCoroutine(Post(url, form, delegate(JObject answer) {
			int code = ResultOf(answer);
			if(code != 0 && typeof(T).GetMember("result", BindingFlags.Public | BindingFlags.Instance).Length == 0) {
				error(code, (string)answer["message"]);
				return;
			}
			success(answer.ToObject<T>());
		}, error));
	}

	public void Request_None_Data(string url, Dictionary<string, string> form, Response_Error_Function done) {
		StartCoroutine(Post(url, form, delegate(JObject answer) {
			done(ResultOf(answer), (string)answer["message"]);
		}, done));
	}

	static int ResultOf(JObject answer) {
		JToken code = answer["result"];
		return code == null ? 0 : (int)code;
	}

	IEnumerator Post(string url, Dictionary<string, string> form, Action<JObject> answered, Response_Error_Function error) {
		WWWForm wf = new WWWForm();
		foreach(KeyValuePair<string, string> field in form) wf.AddField(field.Key, field.Value);
		WWW www = new WWW(url, wf);
		yield return www;

		if(www.error != null) {
			error(-1, www.error);
			yield break;
		}
		JObject answer;
		try {
			answer = JObject.Load(new JsonTextReader(new StringReader(www.text)) { DateParseHandling = DateParseHandling.None });
		} catch(JsonException) {
			error(-1, "The answer is no JSON");
			yield break;
		}
		answered(answer);
	}
}
