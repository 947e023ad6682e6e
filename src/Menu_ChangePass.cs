/*
 * Runs a two-step password reset window. ShowWindow shows a security question and clears the
 * verified flag. Check_Answer validates the typed answer and sends it, encrypted, to the server;
 * CheckAnswer_Complete sets check_answer and the check icon. Only after that does ResetPassword
 * validate the new password twice and ask for confirmation. ConfirmPassword then posts the change,
 * and ResetPass_Complete closes the window on success. Both requests share Fail_Connect, and each
 * request shows a loading overlay that its completion or failure callback closes.
 */
using UnityEngine;

public class Menu_ChangePass : MonoBehaviour
{
    public tk2dBaseSprite Icon_Check;
    public SysFontText Question_Text;
    public UIInput input_answer;
    public UIInput input_resetpw1;
    public UIInput input_resetpw2;
    
    /// <summary>
    /// These cache the input text. The TypeInput methods refresh them from the UIInput fields, and
    /// the request builders read the cache, not the inputs.
    /// </summary>
    string get_answer;
    string get_reserpw1;
    string get_reserpw2;

    /// <summary>
    /// True only after the server accepted the answer. ShowWindow resets it, so each opening of the
    /// window must verify again before a new password can be sent.
    /// </summary>
    bool check_answer;

    public void ShowWindow(string a_questring)
    {
        Question_Text.Text = a_questring;
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
        check_answer = false;
    }

    void CloseWin()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
        GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    public void TypeInputAnswer()
    {
        get_answer = input_answer.GetComponent<UIInput>().value;
    }

    public void TypeInputResetPass1()
    {
        get_reserpw1 = input_resetpw1.GetComponent<UIInput>().value;
    }

    public void TypeInputResetPass2()
    {
        get_reserpw2 = input_resetpw2.GetComponent<UIInput>().value;
    }

    /// <summary>
    /// Shared failure path for both requests, and also for a server-side rejection in
    /// ResetPass_Complete. It ignores result and msg and always shows text 38.
    /// </summary>
    void Fail_Connect(int result, string msg)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
    }

    void Check_Answer()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        // The input is re-read here, so typed text counts even if the input's change event never
        // fired.
        TypeInputAnswer();

        if (string.IsNullOrEmpty(get_answer))
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0 , string.Empty);
            return;
        }

        // This loading overlay is closed by CheckAnswer_Complete or Fail_Connect.
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        IsCorrectAnswer();
    }

    void IsCorrectAnswer()
    {
        string tmp_url = Memory.Instance.serverUrl + "/ajax_IsItCorrectAnswer.aspx";
        System.Collections.Generic.Dictionary<string, string> parameter = new System.Collections.Generic.Dictionary<string, string>();
        parameter.Add("id", Memory.Instance.userid);
        parameter.Add("type", "2");
        // The answer is sent through scr_PasswordEnc.GetEncPassword, not as typed. ChangePassword
        // sends the same "type" value of "2".
        parameter.Add("Answer", scr_PasswordEnc.GetEncPassword(get_answer));

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>(tmp_url, parameter, CheckAnswer_Complete, Fail_Connect);
    }

    void CheckAnswer_Complete(SimpleResult result)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

        // A wrong answer clears the flag, so an earlier accepted answer does not carry over after
        // a failed retry.
        if (!result.is_success)
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(213), msystem.TextLoad(3),0,string.Empty);
            check_answer = false;
            Icon_Check.SetSprite("UI_check_nick_2");
        }
        else
        {
            GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
            check_answer = true;
            Icon_Check.SetSprite("UI_check_nick_1");
        }
    }

    void ResetPassword()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        // Without a verified answer, the else branch shows text 340 and sends nothing.
        if (check_answer)
        {
            TypeInputResetPass1();
            TypeInputResetPass2();

            // Checks run in a fixed order: empty, shorter than 4, disallowed characters, then
            // mismatch. The first two share text 194, so for example both "" and "abc" show the
            // same alert, while "abcd" passes to the character check.
            if (string.IsNullOrEmpty(get_reserpw1))
            {
                GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
                return;
            }

            if(get_reserpw1.Length < 4)
            {
                GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
                return;
            }

            // The character set "!@#$%^&*" is passed to msystem.IsEnableString. A failure shows
            // text 195.
            if(!msystem.IsEnableString( get_reserpw1 ,"!@#$%^&*"))
            {
                GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(195), msystem.TextLoad(3), 0, string.Empty);
                return;
            }

            // Only the first field goes through the length and character checks; the second must
            // simply equal it.
            if ( get_reserpw1 != get_reserpw2 )
            {
                GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(208), msystem.TextLoad(3), 0, string.Empty);
                return;
            }

            // Text 344 is formatted with the user id and the new password's length, not the
            // password itself.
            string tmp_question = string.Format(msystem.TextLoad(344) , Memory.Instance.userid, get_reserpw1.Length);

            // The dialog calls back by method name on this GameObject, so ConfirmPassword and
            // CancelPassword must keep these names.
            GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(tmp_question, msystem.TextLoad(3), gameObject, "ConfirmPassword", "CancelPassword");
        }
        else
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(340), msystem.TextLoad(3), 0, string.Empty);
        }
    }

    /// <summary>
    /// Cancelling leaves the window open and the typed fields unchanged, so the user can edit and
    /// submit again.
    /// </summary>
    void CancelPassword()
    {
    }

    void ConfirmPassword()
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        ChangePassword();
    }

    void ChangePassword()
    {
        string tmp_url = Memory.Instance.serverUrl + "/ajax_ChangePassword.aspx";
        System.Collections.Generic.Dictionary<string, string> parameter = new System.Collections.Generic.Dictionary<string, string>();
        parameter.Add("id", Memory.Instance.userid);
        parameter.Add("type", "2");
        parameter.Add("uuid", Memory.Instance.uuid);
        // Unlike the answer check, this request also carries the device uuid.
        parameter.Add("Password", scr_PasswordEnc.GetEncPassword(get_reserpw1));

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>(tmp_url, parameter, ResetPass_Complete, Fail_Connect);
    }

    void ResetPass_Complete(SimpleResult result)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        if (result.is_success)
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(341), msystem.TextLoad(3), 0, string.Empty);
            CloseWin();
        }
        else
        {
            // A server refusal ends in the same alert 38 as a connection failure.
            Fail_Connect(0, "error");
        }
    }
}
