/*
 * Passes a log string to a method on the current Android activity.
 */
using UnityEngine;

public class scr_Flurry : MonoBehaviour {

	public static void WriteLogEvent (string arg_Log) {
	    using( AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer") ) {
	        // Both using blocks release the Java references after the call.
	        using( AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity") )
	            jo.Call("Flurry_WriteLogEvent", new object[]{arg_Log});
	    }
	}
}
