/*
 * Runs the top bar of the main screen. It shows mandrake, illustration, coin and star counts, and
 * a mail button with an unreceived-item count. Start fills the labels and, unless Tutorial_Check
 * is set, asks the server for the mail count. The reply drives the button's FSM through "show_win"
 * and "close_win". MailBtnShow, called by the bottom menu after each switch, hides the button on
 * every menu except "menu1" by scaling it to zero. The remaining handlers play a click sound and
 * open the mail list or the store.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Top : MonoBehaviour
{
    public GameObject label_mandrake;
    public GameObject label_illust;
    public GameObject label_coins;
    public GameObject label_stars;
    public GameObject obj_mail_btn;
    public tk2dTextMesh label_mail_count;

    /// <summary>
    /// When set before Start, the first mail count request is skipped.
    /// </summary>
    public bool Tutorial_Check = false;

	void Start ()
	{
        ShowUserInfo();

        if (!Tutorial_Check) { MainCheckMail(); }
	}

    public void MailBtnShow()
    {
        if (Memory.Instance.SetMenu == "menu1")
        {
            obj_mail_btn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        else
        {
            // Zero scale hides the button while keeping it active, so the FSM events from
            // CheckMailCount can still reach it off the main menu.
            obj_mail_btn.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    public void MainCheckMail()
    {
        string tmp_url = Memory.Instance.serverUrl + "/ajax_GetMailCount_v2.aspx";
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("uuid", Memory.Instance.uuid);
        // The request is keyed by uuid and userkey. After a logout clears userkey, the request is
        // sent with a null value.
        parameter.Add("user_key", Memory.Instance.userkey);

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<MailInfo>(tmp_url, parameter, CheckMailCount, Fail_MainCheckMail);
    }

    /// <summary>
    /// On failure the button is closed rather than left showing an old count.
    /// </summary>
    private void Fail_MainCheckMail(int result, string message)
    {
        obj_mail_btn.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    private void CheckMailCount(MailInfo mcount)
    {
        label_mail_count.text = mcount.item_not_recv_count.ToString();

        // For example, a count of 3 sets the label to "3", shows the button and posts notification
        // text 310 with 50.0f. A count of 0 sets "0" and closes the button.
        if (mcount.item_not_recv_count > 0)
        {
            obj_mail_btn.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
            GameObject.Find("mainControl").GetComponent<Main_Control>().Notifi(msystem.TextLoad(310), 50.0f);
        }
        else
        {
            obj_mail_btn.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
        }
    }

	public void ShowUserInfo()
	{
		label_mandrake.GetComponent<tk2dTextMesh>().text = msystem.GetAllMandrakeCount().ToString();
		label_illust.GetComponent<tk2dTextMesh>().text = msystem.GetIllustHaveCount().ToString();
		// Index 1 of LoadUserData is shown as coins and index 2 as stars; the data is loaded once
		// per label.
		label_coins.GetComponent<tk2dTextMesh>().text = (msystem.LoadUserData())[1].ToString();
		label_stars.GetComponent<tk2dTextMesh>().text = (msystem.LoadUserData())[2].ToString();
	}
    
    void TouchedMail()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Mail_List();
    }

    void OpenStoreCoin()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        // The coin button opens store tab 1 and the star button opens tab 0.
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Shop_Store(1);
    }

    void OpenStoreStar()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Shop_Store(0);
    }
}
