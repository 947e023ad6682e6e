/*
 * Sends a request to the game server. The relative URL is prefixed with the configured server URL,
 * and the trailing strings become request parameters for the shared requester.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Veltalor {
	public class NetworksUtility : MonoBehaviour {
		public static void QueryToServer<Result>(
			string arg_URL
			, HttpRequester_ForStructure.Response_Success_Function<Result> arg_Complete
			, HttpRequester_ForStructure.Response_Error_Function arg_Failed
			, params string[] arg_Params) {

			arg_URL = string.Format ("{0}/{1}", Memory.Instance.serverUrl, arg_URL);
			
			Dictionary<string, string>	reqParams = new Dictionary<string, string>();
			int length = arg_Params.Length;
			// Strings are read as name/value pairs; an odd last string is skipped, and a repeated
			// name makes Add throw.
			for(int i=0;i<length / 2;i++) {
				int		target = i * 2;
				reqParams.Add(arg_Params[target], arg_Params[target+1]);
			}

			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<Result>(arg_URL, reqParams, arg_Complete, arg_Failed);
		}
	}
}
