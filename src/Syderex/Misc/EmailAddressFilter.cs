using UnityEngine;
using System.Text.RegularExpressions;

namespace Syderex.Misc {
	/// <summary>
	/// Checks the form of an e-mail address: a local part, "@", and a domain of dotted labels
	/// ending in a name of two letters or more.
	/// </summary>
	public class EmailAddressFilter : MonoBehaviour {
		static readonly Regex pattern = new Regex(@"^[A-Za-z0-9._%+-]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*\.[A-Za-z]{2,}$");

		public bool IsValid(string address) {
			return pattern.IsMatch(address);
		}
	}
}
