/*
 * Bridges Unity C# code to native Android Java objects for device information, a social login,
 * in-app purchases on three stores, push registration and small utilities. Each bridge class
 * follows one pattern: a static Initialize creates a persistent GameObject carrying that class as
 * a component, then constructs its AndroidJavaObject. The null check on that object makes later
 * Initialize calls do nothing. Static request methods forward straight to the Java object, so
 * Initialize must run first. Results come back as single-string calls on the component's instance
 * methods, which relay them to public static delegates that callers must assign beforehand.
 */
using UnityEngine;
using System;

#region class : script_PluginUtil
public class script_PluginUtil
{
	/// <summary>
	/// Always returns Android, whatever device or editor the code actually runs on, so any caller
	/// branching on it takes the Android path everywhere.
	/// </summary>
	public static RuntimePlatform GetPlatform( )
	{
		return RuntimePlatform.Android;
	}
}
#endregion

#region class : script_bridge_DeviceInfo
public class script_bridge_DeviceInfo : MonoBehaviour
{
	/// <summary>
	/// Null until Initialize runs. It doubles as the flag that makes Initialize run only once, and
	/// the other static methods dereference it, so calling them first throws
	/// NullReferenceException.
	/// </summary>
	private static AndroidJavaObject m_Object = null;
	
	public static EventHandler m_eventhandler_PurchaseOK;
	
	public delegate void EventHandler( string arg_Result );
	
	public class DeviceInfo
	{
		public string m_OS;
		public string m_Version;
		public string m_Model;
		
		public DeviceInfo( )
		{
			m_OS = "Unknown";
			m_Version = "Unknown";
			m_Model = "Unknown";
		}
	}
	
	/// <summary>
	/// One shared instance: GetDeviceInfo overwrites its fields in place and returns the same
	/// reference each time, so a caller holding an earlier result sees it change. The "Unknown"
	/// defaults stay until the first successful call.
	/// </summary>
	static DeviceInfo m_DeviceInfo = new DeviceInfo();
	
	#region Interface Function
	public static void Initialize( )
	{
		if( m_Object == null )
		{
			// The named GameObject carries this component and survives scene loads through
			// DontDestroyOnLoad, so its instance methods stay reachable for the life of the app.
			GameObject l_go = (GameObject) Instantiate( new GameObject(), new Vector3(0,0,0), Quaternion.identity );
			l_go.name = "DeviceInfoEventHandler";
			l_go.AddComponent( "script_bridge_DeviceInfo" );
			
			DontDestroyOnLoad( l_go );
			
			m_Object = new AndroidJavaObject("com.veltalor.libs.lib_DeviceInfo");
		}
	}
	
	public static string GetIFA()
	{
		return null;
	}
	
	public static DeviceInfo GetDeviceInfo( )
	{
		// Expects the Java method to return three fields joined by '|'. For "Android|4.4|ModelX"
		// the split gives OS "Android", version "4.4" and model "ModelX". Fewer than three fields
		// makes the indexing below throw IndexOutOfRangeException, and any extra fields are
		// ignored.
		string l_Result = m_Object.Call<string> ("GetDeviceInfo");
		
		string[] l_ResultList = l_Result.Split(new char[] {'|'});
		
		m_DeviceInfo.m_OS = l_ResultList[0];
		m_DeviceInfo.m_Version = l_ResultList[1];
		m_DeviceInfo.m_Model = l_ResultList[2];
		
		return m_DeviceInfo;
	}
	#endregion
}
#endregion

#region class : script_bridge_Facebook
public class script_bridge_Facebook : MonoBehaviour
{
	private static AndroidJavaObject m_Object = null;
	
	public static EventHandler m_eventhandler_LoginSuccessed;
	public static EventHandler m_eventhandler_LoginFailed;
	public static EventHandler m_eventhandler_Logout;
	
	public delegate void EventHandler( string arg_Result );
	
	#region Interface Function
	public static void Initialize( )
	{
		if( m_Object == null )
		{
			GameObject l_go = (GameObject) Instantiate( new GameObject(), new Vector3(0,0,0), Quaternion.identity );
			l_go.name = "FacebookEventHandler";
			l_go.AddComponent( "script_bridge_Facebook" );
			
			DontDestroyOnLoad( l_go );
			
			m_Object = new AndroidJavaObject("com.veltalor.libs.lib_Facebook");
			// Unlike the device-info bridge, this one calls the Java object's own Initialize right
			// after constructing it, before Login or Logout can be used.
			m_Object.Call ("Initialize");
		}
	}

	public static void Login( )
	{
		// Returns nothing, so the outcome reaches C# only through the callback methods below.
		m_Object.Call ("Login");
	}
	
	public static void Logout( )
	{
		m_Object.Call ("Logout");
	}
	
	#endregion
	
	#region Event Handling Callback
	/// <summary>
	/// Each callback relays the native string unchanged to its matching static delegate. That
	/// delegate must be assigned before the event fires, because invoking a null delegate throws
	/// NullReferenceException.
	/// </summary>
	public void eventhandler_LoginSuccessed( string arg_Result )
	{
		m_eventhandler_LoginSuccessed( arg_Result );
	}
	public void eventhandler_LoginFailed( string arg_Result )
	{
		m_eventhandler_LoginFailed( arg_Result );
	}
	public void eventhandler_Logout( string arg_Result )
	{
		m_eventhandler_Logout( arg_Result );
	}
	#endregion
}
#endregion

#region class : script_bridge_IAP
public class script_bridge_IAP : MonoBehaviour
{
	private static AndroidJavaObject m_Object;
	
	public static EventHandler m_eventhandler_PurchaseOK;
	public static EventHandler m_eventhandler_PurchaseFailed;

	public static EventHandler m_eventhandler_QueryOK;
	public static EventHandler m_eventhandler_QueryFailed;
	
	public static EventHandler m_eventhandler_ConsumeItemsOK;
	public static EventHandler m_eventhandler_ConsumeItemsFailed;
	
	public delegate void EventHandler( string arg_Result );
	
	/// <summary>
	/// Filled once during Initialize and passed to the Java Initialize call. It stays empty if
	/// Initialize never ran.
	/// </summary>
	private static string m_LicenseKey = string.Empty;
	
	#region Interface Function
	public static void Initialize(string arg_DevSettingDBName )
	{
		// The lookup selects rows of the named table whose "name" column is "IAP_License_Key" and
		// reads the "value" column of the first row.
		if( m_Object == null )
		{
			// 개발 설정 DB에서 넘겨 받음
			m_LicenseKey = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData( arg_DevSettingDBName, "name", "IAP_License_Key")[0]["value"];
			
			// initialize를 먼저 호출 해줘야 한다.
			GameObject l_go = (GameObject) Instantiate( new GameObject(), new Vector3(0,0,0), Quaternion.identity );
			l_go.name = "IAPEventHandler";
			l_go.AddComponent( "script_bridge_IAP" );
			
			DontDestroyOnLoad( l_go );
			
			m_Object = new AndroidJavaObject("com.veltalor.libs.lib_IAP");
			// The key is sent only here. Purchase, QueryItems and ConsumeAllItems send just their
			// own single argument.
			m_Object.Call ( "Initialize", m_LicenseKey );
		}
	}
	
	public static void Purchase( string arg_IAPID )
	{
		m_Object.Call ( "Purchase", arg_IAPID );
	}
	
	public static void QueryItems( string arg_SKUSource )
	{
		m_Object.Call ( "QueryItems", arg_SKUSource );
	}
	
	/// <summary>
	/// Forwards the SKU source string exactly as given, with no parsing on the C# side.
	/// </summary>
	public static void ConsumeAllItems( string arg_SKUSource )
	{
		m_Object.Call ( "ConsumeAllItems", arg_SKUSource );
	}
	#endregion
	
	#region Event Handling Callback
	
	/// <summary>
	/// Uses the same relay pattern as the other bridges: one public instance method per static
	/// delegate, each passing the string through unchanged.
	/// </summary>
	public void eventhandler_PurchaseOK( string arg_Result )
	{
		m_eventhandler_PurchaseOK( arg_Result );
	}
	
	public void eventhandler_PurchaseFailed( string arg_Result )
	{
		m_eventhandler_PurchaseFailed( arg_Result );
	}
	
	public void eventhandler_QueryOK( string arg_Result )
	{
		m_eventhandler_QueryOK( arg_Result );
	}
	
	public void eventhandler_QueryFailed( string arg_Result )
	{
		m_eventhandler_QueryFailed( arg_Result );
	}
	
	public void eventhandler_ConsumeItemsOK( string arg_Result )
	{
		m_eventhandler_ConsumeItemsOK( arg_Result );
	}
	
	public void eventhandler_ConsumeItemsFailed( string arg_Result )
	{
		m_eventhandler_ConsumeItemsFailed( arg_Result );
	}
	#endregion
}

#endregion

#region class : script_bridge_NaverStore
public class script_bridge_NaverStore : MonoBehaviour
{
	private static AndroidJavaObject m_Object = null;
	
	public static EventHandler m_eventhandler_onPaymentCompleted;
	public static EventHandler m_eventhandler_onReceivedPaymentSeq;	
	public static EventHandler m_eventhandler_onPaymentCanceled;
	public static EventHandler m_eventhandler_onReceivedReceipt;
	public static EventHandler m_eventhandler_onReceivedProductInfos;
	public static EventHandler m_eventhandler_onError;
	
	public delegate void EventHandler( string arg_Result );
	

	#region Interface Function
	public static void Initialize( )
	{
		if( m_Object == null )
		{
			GameObject l_go = (GameObject) Instantiate( new GameObject(), new Vector3(0,0,0), Quaternion.identity );
			l_go.name = "NaverIAPEventHandler";
			l_go.AddComponent( "script_bridge_NaverStore" );
			
			DontDestroyOnLoad( l_go );
			
			m_Object = new AndroidJavaObject("com.veltalor.libs.lib_NaverStore");
			m_Object.Call("Initialize");
		}
	}
	
	/// <summary>
	/// Sends the price to Java as an int, together with the product ID and an extra string that is
	/// forwarded untouched.
	/// </summary>
	public static void RequestPayment( string arg_IAPID, int arg_Price, string arg_Extra )
	{
		m_Object.Call ( "RequestPayment", arg_IAPID, arg_Price, arg_Extra );
	}
	
	/// <summary>
	/// The C# name differs from the Java method it calls. Code here says QueryItems, while the
	/// native side receives RequestProductInfo.
	/// </summary>
	public static void QueryItems( string arg_CodeList )
	{		
		m_Object.Call ( "RequestProductInfo", arg_CodeList );
	}
	
	public static void RequestReceipt( string arg_Seq )
	{		
		m_Object.Call ( "RequestReceipt", arg_Seq );
	}
		
	#endregion
	
	#region Event Handling Callback
	
	/// <summary>
	/// These callbacks use listener-style names instead of the eventhandler_ prefix used by the
	/// other bridges, so a native message must target these exact names.
	/// </summary>
	public void onPaymentCompleted( string arg_Result )
	{
		m_eventhandler_onPaymentCompleted( arg_Result );
	}
	public void onPaymentCanceled( string arg_Result )
	{
		m_eventhandler_onPaymentCanceled( arg_Result );
	}
	public void onReceivedPaymentSeq( string arg_Result )
	{
		m_eventhandler_onReceivedPaymentSeq( arg_Result );
	}
	
	public void onReceivedProductInfos( string arg_Result )
	{
		m_eventhandler_onReceivedProductInfos( arg_Result );
	}
	
	public void onReceivedReceipt( string arg_Result )
	{
		m_eventhandler_onReceivedReceipt( arg_Result );
	}
	
	public void onError( string arg_Result )
	{
		m_eventhandler_onError( arg_Result );
	}
	#endregion
}

#endregion

#region class : script_bridge_Push
public class script_bridge_Push : MonoBehaviour
{
	private static AndroidJavaObject m_Object = null;
	
	public static EventHandler m_eventhandler_Initialized;
	
	public delegate void EventHandler( string arg_Result );
	
	#region Interface Function
	public static void Initialize( string arg_DevSettingDBName)
	{
		if( m_Object == null )
		{
			// The project ID is a local value passed only to the Java Initialize and is not kept,
			// unlike the keys the purchase bridges store in fields.
			string l_ProjectID = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData( arg_DevSettingDBName, "name", "Push_ProjectID")[0]["value"];
			
			GameObject l_go = (GameObject) Instantiate( new GameObject(), new Vector3(0,0,0), Quaternion.identity );
			l_go.name = "GCMEventHandler";
			l_go.AddComponent( "script_bridge_Push" );
			
			DontDestroyOnLoad( l_go );
			
			m_Object = new AndroidJavaObject("com.veltalor.libs.lib_GCM");
			m_Object.Call ( "Initialize", l_ProjectID );
		}
	}
	
	public static string GetPushToken( )
	{
		// A synchronous call that returns whatever token string the Java object currently gives
		// back. eventhandler_Initialized is a separate, callback-based path.
		return m_Object.Call<string> ( "GetPushToken");
	}
	#endregion
	
	#region Event Handling Callback
	public void eventhandler_Initialized( string arg_Result )
	{
		m_eventhandler_Initialized( arg_Result );
	}
	#endregion
}
#endregion

#region class : script_bridge_TStore
public class script_bridge_TStore : MonoBehaviour
{
	private static AndroidJavaObject m_Object;
	
	public static EventHandler m_eventhandler_OnPurchaseComplete;
	public static EventHandler m_eventhandler_OnCommandComplete;
	public static EventHandler m_eventhandler_OnError;
	
	public delegate void EventHandler( string arg_Result );
	
	// App Id
    private static string m_AppID = string.Empty;
	
	#region Interface Function
	public static void Initialize( string arg_DevSettingDBName)
	{
		// The app ID read below is not passed to the Java Initialize call. It is held in m_AppID
		// and sent with each request instead.
		if( m_Object == null )
		{
			// SetUp에서 넘겨 받은 개발설정 DB 이름을 이용해서 AppID를 받는다.
			m_AppID = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData( arg_DevSettingDBName, "name", "TStore_AppID")[0]["value"];
				
			GameObject l_go = (GameObject) Instantiate( new GameObject(), new Vector3(0,0,0), Quaternion.identity );
			l_go.name = "TStoreIAPEventHandler";
			l_go.AddComponent( "script_bridge_TStore" );
			DontDestroyOnLoad( l_go );
			
			m_Object = new AndroidJavaObject("com.veltalor.libs.lib_TStore");
			m_Object.Call("Initialize");
		}
	}
	
	public static int CallPaymentRequest ( string arg_Product )
	{
		// Logs the stored app ID, which is still empty if Initialize did not run.
		Debug.Log ( "CallPaymentRequest " + m_AppID);
        // Returns the Java method's int result directly; its meaning is defined on the Java side.
        return m_Object.Call<int>( "PaymentRequest", m_AppID, arg_Product );
	}
	
	public static int CallCommandRequest ( string arg_AppID, string arg_Product, string arg_Command, int arg_Option )
	{
		// The app ID that reaches Java is the stored m_AppID read during Initialize, sent along
		// with the product, command and option.
		return m_Object.Call<int>( "CommandRequest", m_AppID, arg_Product, arg_Command, arg_Option );
	}
	#endregion
	
	#region Event Handling Callback
	public void OnPurchaseComplete ( string arg_Result )
	{
		m_eventhandler_OnPurchaseComplete( arg_Result );
	}

	public void OnCommandComplete ( string arg_Result )
	{
		m_eventhandler_OnCommandComplete( arg_Result );
	}
	
	public void OnError ( string arg_Result )
	{
		m_eventhandler_OnError( arg_Result );
	}
	#endregion
}
#endregion

#region class : script_bridge_Util
public class script_bridge_Util : MonoBehaviour
{
	/// <summary>
	/// This bridge declares no callback delegates, yet Initialize still creates its persistent
	/// GameObject the same way the others do.
	/// </summary>
	private static AndroidJavaObject m_Object = null;
	
	public delegate void EventHandler( string arg_Result );

	#region Interface Function
	public static void Initialize( )
	{
		if( m_Object == null )
		{
			GameObject l_go = (GameObject) Instantiate( new GameObject(), new Vector3(0,0,0), Quaternion.identity );
			l_go.name = "UtilEventHandler";
			l_go.AddComponent( "script_bridge_Util" );
			
			DontDestroyOnLoad( l_go );
			
			m_Object = new AndroidJavaObject("com.veltalor.libs.lib_Util");
		}
	}
	
	public static void SetClipboard( string arg_String )
	{
		m_Object.Call ("SetClipboard", arg_String);
	}
	
	public static bool IsAppInstalled( string arg_PackageName, string arg_URLSchemeHostName )
	{
		// The boolean comes straight back from the Java call each time, with nothing cached on the
		// C# side.
		return m_Object.Call<bool>("IsAppInstalled", arg_PackageName);
	}
	
	/// <summary>
	/// Takes no arguments and returns nothing, so any result stays on the Java side.
	/// </summary>
	public static void OpenLobi( )
	{
		m_Object.Call ("OpenLobi");
	}
	
	#endregion
}
#endregion
