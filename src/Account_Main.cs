/*
 * Runs the account-choice window, opened in "title" or "menu" mode. The mode held in get_type
 * selects the label text, the confirmation message ids and where a Facebook login result goes.
 * Title mode sends it to title_gamestart.LoginAccount and menu mode to Menu_Panel.RegistFacebook.
 * The other choice opens a reset-password panel in title mode or a create-account panel in menu
 * mode. Facebook results arrive either through delegates that ShowWindow installs on
 * script_bridge_Facebook or as a string passed to ResultFacebook, and both parse the same format.
 * ShowWindow must therefore run before either login path.
 */
using UnityEngine;

public class Account_Main : MonoBehaviour {

	/// <summary>
	/// Only "title" and "menu" are acted on; any other value leaves the label unchanged and the
	/// message id at 0.
	/// </summary>
	private string get_type;
	
	public GameObject obj_ChangePass_Panel;
    public GameObject obj_CreateAccount_Panel;
	
	public SysFontText label_alert;

	//show Window
	public void ShowWindow(string a_type)
	{
		// Assigned with "=", so each ShowWindow replaces earlier handlers with ones bound to this
		// instance.
		script_bridge_Facebook.m_eventhandler_LoginSuccessed 	= delegate(string arg_Result ){
			// The result is split on '?', and parts 1 and 2 are passed on: "x?A?B" yields "A" and
			// "B". At least three parts are required.
			string[] sApllit = arg_Result.Split('?');
			
			if(get_type == "title")
			{
			    GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoginAccount(sApllit[1], sApllit[2], 1, null);
			 CloseWin();
		    }
			else if(get_type == "menu")
			{
				GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().RegistFacebook(sApllit[1], sApllit[2]);
				CloseWin();
			}			
		};		
		script_bridge_Facebook.m_eventhandler_LoginFailed 		= delegate( string arg_Result ){
			// The failure and logout handlers close the loading overlay opened by ConfirmLoginFB,
			// alert, then close the window.
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();  
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3) ); 
			CloseWin();  
		};
		script_bridge_Facebook.m_eventhandler_Logout 			= delegate( string arg_Result ){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();  
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3) ); 
			CloseWin();  
		};	
		
		
		
		
		
		// The handlers read get_type when they run, not when they are created, so setting it after
		// assigning them still works.
		get_type = a_type;
		if(get_type == "title")
		{
			label_alert.Text = msystem.TextLoad(178);
		}else if(get_type == "menu")
		{
			label_alert.Text = msystem.TextLoad(207);
		}
		
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 9 );	
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");	
	}
	
	
	//close Window
	void CloseWin()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 2 );	
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");		
	}
	
	//BackButton 初期化
	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}
	
	//キャンセル
	void CancelLogin()
	{
		// Restores the window hidden by Login_Facebook or Login_Syderex when the user cancels
		// their confirmation.
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");	
	}
	
	void Login_Facebook()
	{
		// Hidden rather than closed, so CancelLogin can bring it back.
		GetComponent<PlayMakerFSM>().Fsm.Event("hide_win");	
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 2 );	
		
		// Stays 0 if the mode is neither "title" nor "menu".
		int sMsgID = 0;
		
		if(get_type == "title")
		{
			sMsgID = 180;
		}
		else if(get_type == "menu")
		{
			sMsgID = 206;
		}
		
		// Callbacks are passed by name with this gameObject, so ConfirmLoginFB and CancelLogin
		// must keep their names.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(sMsgID), msystem.TextLoad(3), this.gameObject ,"ConfirmLoginFB" ,"CancelLogin");	
	}
	
	void ConfirmLoginFB()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();	
		// The overlay shown here is closed by the failure and logout paths.
		script_bridge_Facebook.Login();
	}
	
	void Login_Syderex()
	{
		GetComponent<PlayMakerFSM>().Fsm.Event("hide_win");	
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 2 );	
		
		int sMsgID = 0;
		
		if(get_type == "title")
		{
			sMsgID = 179;
		}
		else if(get_type == "menu")
		{
			sMsgID = 205;
		}
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(sMsgID), msystem.TextLoad(3), this.gameObject ,"ConfirmLoginOWL" ,"CancelLogin");	
	}
	
	void ConfirmLoginOWL()
	{
		// Closes this window, creates the mode's panel at z = 80 and stores it in
		// Memory.Instance.UI_Layer_2. ShowWindow is called without a target, so
		// Account_CreateAccount's title_NewGame stays null.
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");	
		if(get_type == "title")
		{
			
			Memory.Instance.UI_Layer_2 = Instantiate(obj_ChangePass_Panel, new Vector3(0,0,80) , Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_2.GetComponent<Account_ResetPass>().ShowWindow();
		}else if(get_type == "menu")
		{
			Memory.Instance.UI_Layer_2 = Instantiate(obj_CreateAccount_Panel, new Vector3(0,0,80) , Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_2.GetComponent<Account_CreateAccount>().ShowWindow();
		}
	}
	
	void ResultFacebook(string result)
	{		
		// Only the exact strings "LoginFailed" and "Logout" are special; any other string is
		// parsed as a success payload.
		if( result == "LoginFailed"  )
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();  
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3) ); 
			CloseWin();  
		}else if( result == "Logout"  )
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();  
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3) ); 
			CloseWin();  
		}else
		{		
			string[] sApllit = result.Split('?');
			
			if(get_type == "title")
			{
			    GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoginAccount(sApllit[1], sApllit[2], 1, null);
				CloseWin();
			}else if(get_type == "menu")
			{
				GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().RegistFacebook(sApllit[1], sApllit[2]);
				CloseWin();
			}
		}
	}

	void Facebook_Logout()
	{
		script_bridge_Facebook.Logout();
	}
}
