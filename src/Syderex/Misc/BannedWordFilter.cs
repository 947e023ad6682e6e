using UnityEngine;
using System;
using System.Collections.Generic;

namespace Syderex.Misc {
	/// <summary>
	/// Tells whether a text holds a word of the list in the resource named ReferenceFilename (one
	/// word a line), ignoring case. The list is read on the first check.
	/// </summary>
	public class BannedWordFilter : MonoBehaviour {
		public string ReferenceFilename;
		List<string> words;

		public bool IsContains(string text) {
			if (words == null) {
				words = new List<string>();
				TextAsset asset = Resources.Load(ReferenceFilename) as TextAsset;
				if (asset != null) {
					foreach (string line in asset.text.Split('\n')) {
						string word = line.Trim();
						if (word.Length > 0) words.Add(word);
					}
				}
			}
			foreach (string word in words) {
				if (text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0) return true;
			}
			return false;
		}
	}
}
