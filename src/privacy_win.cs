/*
 * Each handler plays sound effect 2 through the System_Sound component on the "soundControl"
 * object, then either opens a terms page in the browser or records agreement.
 */
using UnityEngine;

public class privacy_win :  MonoBehaviour 
{
	public privacy_win () {}
	// 規約をブラウザで表示
	public void showPrivacy1(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		Application.OpenURL ("http://terms.example/rule");
	}
	public void showPrivacy2(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		Application.OpenURL ("http://terms.example/trade");
	}
	// 規約に同意
	public void AgreePrivacy(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		// Stores the current privacy_ver setting under PrivacyAgreed, which ties the agreement to
		// that version, then destroys this window.
		Save.SaveString ("PrivacyAgreed", msystem.SettingLoad ("privacy_ver"));
		Destroy(gameObject);
	}

}
