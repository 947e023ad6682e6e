/*
 * Static logging helper that takes a title and any number of message lines.
 */
using UnityEngine;

namespace Veltalor {
	public class DebuggingUtility : MonoBehaviour {
		public static void Log(string arg_Title, params string[] arg_Message) {
			string msg = "[Veltalor] " + arg_Title;
			for(int i=0;i<arg_Message.Length;i++) {
				msg += "\n" + arg_Message[i];
			}
		}
	}
}
