/*
 * Receives in-app payment callbacks as strings. A completed payment pulls receipt.paymentSeq from
 * the JSON and hands it to the open shop store. Cancels and errors close loading and show an
 * alert. The other callbacks only log.
 */
using UnityEngine;
using SimpleJSON;

public class script_NaverIAPEventHandler : MonoBehaviour
{
   public void onPaymentCompleted(string arg_Result) {
		Debug.Log("onPaymentCompleted " + arg_Result);
		GameObject obj_Shop_Store = GameObject.Find("Shop_Store(Clone)");
		// With no "Shop_Store(Clone)" in the scene, a completed payment is neither processed nor
		// followed by a loading close.
		if (obj_Shop_Store) {
			JSONNode json = JSON.Parse(arg_Result);
			string paymentSeq = (string)json["receipt"]["paymentSeq"];
	   		obj_Shop_Store.GetComponent<Shop_Store_Main>().ProcessChangeMoneyNStore(paymentSeq);
		}
    }
	
	public void onPaymentCanceled(string arg_Result) {
		Debug.Log("onPaymentCanceled " + arg_Result);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(114), msystem.TextLoad(3));
    }
	
	public void onReceivedProductInfos(string arg_Result) {
		Debug.Log("Unity - onReceivedProductInfos");
    }

    public void onReceivedPaymentSeq(string arg_Result) {
		Debug.Log("Unity - onReceivedPaymentSeq");
    }
    public void onReceivedReceipt(string arg_Result) {
		Debug.Log("Unity - nReceivedReceipt");
    }   
    /// <summary>
    /// The alert shows the JSON message field as it is.
    /// </summary>
    public void onError(string arg_Result) {
		JSONNode json = JSON.Parse(arg_Result);
		string message = (string)json["message"];
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(message, msystem.TextLoad(3));
	}
}
