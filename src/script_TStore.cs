using UnityEngine;

public class script_TStore : MonoBehaviour
{
	public script_TStore()
	{
	}
	
	/// <summary>
	/// Passes the names of a receiving GameObject and its callback methods; the Java side is
	/// expected to report results back to them by name.
	/// </summary>
	public static void Initialize( string arg_TargetName, string arg_fn_PurchaseComplete, string arg_fn_CommandComplete, string arg_fn_Error )
	{
		// instantiate the class
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		// static variables need to use get_[variablename]
		AndroidJavaObject javaClass = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		// call instance methods as usual
		javaClass.Call("InitializeTStore", arg_TargetName, arg_fn_PurchaseComplete, arg_fn_CommandComplete, arg_fn_Error);
	}
	
	/// <summary>
	/// Calls PaymentRequest on the current Android activity and returns its integer result
	/// unchanged.
	/// </summary>
	public static int CallPaymentRequest(string arg_AppID, string arg_Product)
	{
		Debug.Log ("CallPaymentRequest " + arg_AppID);
		// instantiate the class
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		// static variables need to use get_[variablename]
		AndroidJavaObject javaClass = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		// call instance methods as usual
		int lRes = javaClass.Call<int>("PaymentRequest", arg_AppID, arg_Product);
		Debug.Log ("CallPaymentRequest " + arg_AppID);
		return lRes;
	}
	
	/// <summary>
	/// Same lookup as the payment call; arg_Option is passed through to CommandRequest as an int.
	/// </summary>
	public static int CallCommandRequest(string arg_AppID, string arg_Product, string arg_Command, int arg_Option)
	{
		// instantiate the class
		AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		// static variables need to use get_[variablename]
		AndroidJavaObject javaClass = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		// call instance methods as usual
		int lRes = javaClass.Call<int>("CommandRequest", arg_AppID, arg_Product, arg_Command, arg_Option);
		return lRes;
	}
}
