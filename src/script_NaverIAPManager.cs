/*
 * Static helpers that call payment methods by name on the current Android activity through
 * UnityPlayer. They send a payment request, a product info query and a receipt query. Results come
 * back through the event handler's callbacks.
 */
using UnityEngine;

public class script_NaverIAPManager : MonoBehaviour
{
	public static void RequestPayment(string productCode, int paymentPrice, string extra) {
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject>("currentActivity");
        obj.Call("RequestPayment",productCode, paymentPrice, extra);
	}
	
	/// <summary>
	/// Each code is followed by "|". For example, {"a","b"} is sent as "a|b|", and an empty array
	/// sends an empty string.
	/// </summary>
	public static void RequestProductInfos(string[] productCodes) {
		string actCodes = string.Empty;
		
		for (int i = 0; i < productCodes.Length; i++)
		{
			actCodes += productCodes[i];
			actCodes += "|";
		}
		
	 	AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject>("currentActivity");
        obj.Call("RequestProductInfo", actCodes);
	}
	
	public static void RequestReceipt(string paymentSeq) {
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj = jc.GetStatic<AndroidJavaObject>("currentActivity");
        obj.Call("RequestReceipt", paymentSeq);
	}
}
