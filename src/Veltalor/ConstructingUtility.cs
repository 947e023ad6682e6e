/*
 * Reports the runtime platform, which is always Android here.
 */
using UnityEngine;

namespace Veltalor {
	public class ConstructingUtility {
		public static RuntimePlatform GetPlatform(){
			return RuntimePlatform.Android;
		}
	}
}
