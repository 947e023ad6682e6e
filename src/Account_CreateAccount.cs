/*
 * Runs the account-registration window. RegistAccount reads the six inputs and checks them in a
 * fixed order, stopping at the first failure with an alert. It then asks Main_Control to confirm,
 * naming CreateUserDataYes and CreateUserDataNo as the callbacks. On confirmation, CreateUserData
 * builds the request dictionary and takes one of two routes. If New_Start is false it posts to the
 * server and handles the reply in CreateAccount. Otherwise it hands the dictionary to the object
 * given to ShowWindow and closes.
 */
using UnityEngine;

public class Account_CreateAccount : MonoBehaviour {

	/// <summary>
	/// Chooses the route in CreateUserData: false posts to the server, true sends the data to
	/// title_NewGame.
	/// </summary>
	public bool New_Start;
	
	//SendTo 
	private GameObject title_NewGame;
	
	/// <summary>
	/// input_resetpw2 and input_answer2 are confirmation copies, compared against input_resetpw1
	/// and input_answer.
	/// </summary>
	public UIInput input_userid;
	public UIInput input_resetpw1;
	public UIInput input_resetpw2;
	public UIInput input_question;
	public UIInput input_answer;
	public UIInput input_answer2;
	
	/// <summary>
	/// Cached field text, refreshed by the TypeInput methods and read by the validation and
	/// request-building code.
	/// </summary>
	private string get_userid;
	private string get_reserpw1;
	private string get_reserpw2;
	private string get_question;
	private string get_answer;
	private string get_answer2;
	
	/// <summary>
	/// Found or added on the first registration attempt, not at startup.
	/// </summary>
	private Syderex.Misc.EmailAddressFilter emailAddressFilterComponent;

	
	//show Window
	public void ShowWindow(GameObject a_target = null)
	{
		// Only read by CreateUserData when New_Start is true, so it must be non-null on that
		// route.
		title_NewGame = a_target;
		
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 9 );	
		// The PlayMaker FSM event drives the window's show sequence; close_win in CloseWin is its
		// counterpart.
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");	
	}
	
	
	//close Window
	void CloseWin()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 1 );	
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");		
	}
	
	//BackButton 初期化
	void ResetBackbutton()
	{
		// Clears the shared back-button flag held on Memory.Instance.
		Memory.Instance.BackButton = false;
	}
	
	
	//Update_Event
	public void TypeInputUserID()
	{
		// Public so UI change events can call them; each copies its field's current text into the
		// matching cache.
		get_userid = input_userid.GetComponent<UIInput>().value; 
	}
	public void TypeInputResetPass1()
	{
		get_reserpw1 = input_resetpw1.GetComponent<UIInput>().value; 
	}
	public void TypeInputResetPass2()
	{
		get_reserpw2 = input_resetpw2.GetComponent<UIInput>().value; 
	}
	public void TypeInputQuestion()
	{
		get_question = input_question.GetComponent<UIInput>().value; 
	}
	public void TypeInputAnswer()
	{
		get_answer = input_answer.GetComponent<UIInput>().value; 
	}
	public void TypeInputAnswer2()
	{
		get_answer2 = input_answer2.GetComponent<UIInput>().value; 
	}

	//Update_Event
	void RegistAccount()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID( 2 );	

		// Re-reads every field so validation sees the current text even if no change event fired.
		TypeInputUserID();
		TypeInputResetPass1();
		TypeInputResetPass2();
		TypeInputQuestion();
		TypeInputAnswer();
		TypeInputAnswer2();
		
		// Only the first failing check is reported, because each one alerts and returns.
		if(string.IsNullOrEmpty(get_userid))
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(193), msystem.TextLoad(3) ); //Enter your email address.
			return;		
		}
		
		// Reuses a filter component already on this object, adding one only if none exists.
		emailAddressFilterComponent = this.gameObject.GetComponent<Syderex.Misc.EmailAddressFilter>();
		if(emailAddressFilterComponent == null)
		{
			emailAddressFilterComponent = this.gameObject.AddComponent<Syderex.Misc.EmailAddressFilter>();
		}
		
		if(emailAddressFilterComponent.IsValid(get_userid) == false)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(416), msystem.TextLoad(3) ); //Enter valid email address format
			return;
		}
		
		if(string.IsNullOrEmpty(get_reserpw1))
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3) ); //Please enter your password.		
			return;
		}
		
		// Short passwords reuse the empty-password message: "abc" (3 characters) is rejected,
		// "abcd" continues.
		if(get_reserpw1.Length< 4 )
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(194) , msystem.TextLoad(3) ); //Please enter your password.		
			return;
		}
		
		// A false result from msystem.IsEnableString with the extra characters "!@#$%^&*" rejects
		// the password.
		if(!msystem.IsEnableString(get_reserpw1, "!@#$%^&*"))
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(195) , msystem.TextLoad(3) ); //Passwords can only contain Alphabet and English Numbers.
			return;
		}
		
		// C# string inequality is ordinal, so "Pass" and "pass" do not match.
		if(get_reserpw1 != get_reserpw2)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(208) , msystem.TextLoad(3) ); //Password does not match.
			return;
		}
		
		if(string.IsNullOrEmpty(get_question))
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(209) , msystem.TextLoad(3) ); //Please fill out the event information.
			return;
		}
		
		if(string.IsNullOrEmpty(get_answer))
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(258) , msystem.TextLoad(3) ); //Please Type the answer
			return;
		}
		
		// Exact comparison, the same as for the passwords.
		if(get_answer != get_answer2 )
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(324) , msystem.TextLoad(3) ); //The answer does not match.
			return;
		}

		// The message shows the id and question but only the lengths of the password and answer; a
		// password of "abcd1234" shows as 8. The callback names are passed as strings with this
		// gameObject, so these methods must keep their names.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( string.Format(msystem.TextLoad(327),get_userid, get_reserpw1.Length, get_question,get_answer.Length) , msystem.TextLoad(3), this.gameObject ,"CreateUserDataYes" ,"CreateUserDataNo");	
	}
	
	void CreateUserDataYes()
	{
		// The loading overlay opened here is closed by CreateAccount when the server replies.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		CreateUserData();
	}
	
	/// <summary>
	/// Declining does nothing, leaving the window open with its fields intact.
	/// </summary>
	void CreateUserDataNo()
	{
	}
	
	void CreateUserData()
	{
	    // The type entry is the fixed string "2", the same value stored in Memory.Instance.Account
	    // after a successful registration.
	    System.Collections.Generic.Dictionary<string, string> Data = new System.Collections.Generic.Dictionary<string, string>();
		Data.Add("id"        		, get_userid );          			
		Data.Add("type"      		, "2" );          				   
		Data.Add("uuid"      		, Memory.Instance.uuid );          		   
		Data.Add("user_key"      	, Memory.Instance.userkey );                    
		// The password and answer go through scr_PasswordEnc.GetEncPassword, the question is only
		// URL-escaped, and the id is sent as typed.
		Data.Add("Password"  		, scr_PasswordEnc.GetEncPassword(get_reserpw1) );          			
		Data.Add("Question"  		, WWW.EscapeURL( get_question ) );          			
		Data.Add("Answer"    		, scr_PasswordEnc.GetEncPassword(get_answer) );
		
		if(New_Start == false)
		{
			string url = Memory.Instance.serverUrl + "/ajax_RegistAccount.aspx";
		    // CreateAccount receives the integer result code and message for this request.
		    UnDisposableObjectsManager.m_HttpRequester.Request_None_Data(url, Data, CreateAccount);
		}else
		{
			// DontRequireReceiver means no error is raised if the target has no SetNewAccountInfo
			// method.
			title_NewGame.SendMessage("SetNewAccountInfo", Data, SendMessageOptions.DontRequireReceiver);
			CloseWin();
		}
	
	}
	
	//Recive_WWW
	void CreateAccount(int result, string message)
	{
		// Closed first, so every outcome clears the overlay opened by CreateUserDataYes.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading(); // Loading off
		
		
		// 0 means success and 500 means a duplicate id; any other code is a generic failure.
		if(result == 0)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(212), msystem.TextLoad(3) ); //You have successfully created an account.
			// Only on success are the id and account type stored and the menu refreshed; on
			// failure the window stays open for another attempt.
			Memory.Instance.userid      	= get_userid;	
			Memory.Instance.Account			= 2;
			GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().ShowMenu();
			CloseWin();
		}
		else if(result == 500)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(210), msystem.TextLoad(3) ); //This ID already exists.
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(211), msystem.TextLoad(3) ); //ID Creation unsuccessful.
		}
	}
	
	
	
}
