/*
 * A forgot-password reset and a plain login both end in title_gamestart.LoginAccount with the
 * password passed through scr_PasswordEnc; the reset path also sends the encoded answer as the
 * fourth argument, where a plain login sends null. The question comes from the server first, and
 * PlayMaker events on this object show and hide the window and the question part. Every check
 * alerts through Main_Control and stops at the first failure.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The title's email account window: logs in with the id and password or, when the password is
/// forgotten, with the answer to the account's security question and a new password. Needs an
/// HttpRequester beside it.
/// </summary>
public class Account_ResetPass : MonoBehaviour {
	public UIInput input_userid;
	public UIInput input_password;
	public UIInput input_answer;
	public UIInput input_resetpw1;
	public UIInput input_resetpw2;
	public SysFontText Question_Text;

	/// <summary>
	/// The FSM on this object does the actual showing; this only plays sound 9 and sends it
	/// "show_win".
	/// </summary>
	public void ShowWindow() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}

	/// <summary>
	/// Returns its own condition, so checks chain with ||: the first one that fails shows its alert
	/// and the later ones never run, so only one alert shows.
	/// </summary>
	bool Alert(bool failed, int text_id) {
		if(failed) Main_Control.GetInstance().Alert(msystem.TextLoad(text_id), msystem.TextLoad(3), 0);
		return failed;
	}

	void Login() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		if(Alert(string.IsNullOrEmpty(input_userid.value), 193) || Alert(string.IsNullOrEmpty(input_password.value), 194)) return;
		// The null fourth argument marks a plain login; ResetPassword passes the encoded answer
		// there instead.
		GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoginAccount(input_userid.value, scr_PasswordEnc.GetEncPassword(input_password.value), 2, null);
		CloseWin();
	}

	// "Forgot password": shows the account's question.
	void ShowQuestion() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		if(Alert(string.IsNullOrEmpty(input_userid.value), 193)) return;
		Main_Control.GetInstance().ShowLoading();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("id", input_userid.value);
		form.Add("type", "2");
		// Asynchronous: exactly one of GetQuestion or Fail_Connect runs later, and both close the
		// loading screen opened above.
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetQuestion.aspx", form, GetQuestion, Fail_Connect);
	}

	void GetQuestion(XmlDocument xml) {
		Main_Control.GetInstance().CloseLoading();
		// An answer without a question node shows alert 474 and leaves the window as it was.
		XmlNodeList question = xml.SelectNodes("//question");
		if(Alert(question.Count == 0, 474)) return;
		// The question arrives URL-escaped.
		Question_Text.Text = WWW.UnEscapeURL(question.Item(0).InnerText);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_question");
	}

	void Fail_Connect() {
		Main_Control.GetInstance().CloseLoading();
		Alert(true, 38);
	}

	// The same rules as a new account's password.
	void ResetPassword() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		string pw = input_resetpw1.value;
		if(Alert(string.IsNullOrEmpty(input_userid.value), 193) || Alert(string.IsNullOrEmpty(input_answer.value), 258)
		   || Alert(pw.Length < 4, 194) || Alert(!msystem.IsEnableString(pw, "!@#$%^&*"), 195) || Alert(pw != input_resetpw2.value, 208)) return;
		// The answer is encoded the same way as the password.
		GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoginAccount(input_userid.value, scr_PasswordEnc.GetEncPassword(pw), 2, scr_PasswordEnc.GetEncPassword(input_answer.value));
		CloseWin();
	}
}
