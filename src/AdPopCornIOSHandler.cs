using UnityEngine;

public class AdPopCornIOSHandler : MonoBehaviour {

	public AdPopCornIOSHandler()
	{
		
	}
	// Use this for initialization
	void Start () {
#if UNITY_IPHONE
		IgaworksADPluginIOS.IgaworksADSetCallbackHandler("AdPopCornIOSHandler");
#endif
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
