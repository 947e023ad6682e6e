/*
 * Edits the player's friend profile: ShowWindow fills the inputs and icons from Memory and
 * attaches a banned-word filter, and the confirm methods read only values that TypeNickName and
 * TypeComment copied from the inputs, so those must run first. A nickname passes a length check,
 * the filter, a star balance check and a confirm box before ajax_ChangeNick; a comment, avatar or
 * illustration goes through SetUserInfo, which posts whatever chosen values are set and reloads
 * Memory from the answer. Every success or known refusal calls ShowWindow again, so the window
 * always shows what Memory holds.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using OwlCodeExtensions;
using Syderex.Misc;

#pragma warning disable

public class Friend_Edit : MonoBehaviour {
	
	public UIInput input_nickname;
	public UIInput input_comment;
	
	public SysFontText default_nickname;
	public SysFontText default_comment;
	
	public tk2dBaseSprite price_icon;
	public tk2dTextMesh price_value;
	
	public tk2dBaseSprite avata_icon;
	public GameObject illust_friend;
	/// <summary>
	/// The get_ values are never cleared after sending, so each later SetUserInfo sends again every
	/// one that is still non-empty, not just the newest choice.
	/// </summary>
	private string get_nickname;
	private string get_comment;
	private string get_avata_id;
	private string get_illust_id;
	/// <summary>
	/// Created or found on the first ShowWindow; the confirm methods use it, so they depend on
	/// ShowWindow having run.
	/// </summary>
	private BannedWordFilter bannedWordFilter;
	private string originalComment;
	private string originalNickname;
	
	public void ShowWindow(){
		// An existing filter is reused, so showing the window again adds no second component.
		bannedWordFilter = gameObject.GetComponent<Syderex.Misc.BannedWordFilter>();
		if(bannedWordFilter == null){
			bannedWordFilter = gameObject.AddComponent<Syderex.Misc.BannedWordFilter>();
			bannedWordFilter.ReferenceFilename = "ngwordlist";
		}			
		
		//기존 닉네임 셋팅
		input_nickname.value = WWW.UnEscapeURL(Memory.Instance.user_nick);
		// Kept so that a text the filter rejects can be put back in both the input and
		// get_nickname.
		originalNickname = input_nickname.value;
		//기존 소감문 셋팅
		input_comment.value = WWW.UnEscapeURL (Memory.Instance.user_comment);
		originalComment = input_comment.value;
		default_nickname.Text = WWW.UnEscapeURL(Memory.Instance.user_nick);
		default_comment.Text = WWW.UnEscapeURL(Memory.Instance.user_comment);
		
		// The price shown comes from the same setting as the star check and the use_star sent, so
		// all three agree.
		price_icon.SetSprite(msystem.GetIconFromPriceType("2"));
		price_value.text = msystem.SettingLoad("friend_nick_change_price");
		
		// Takes the first row whose id matches; with no matching row the [0] index throws. A type
		// other than "mand" or "mix" leaves the icon as it was.
		Dictionary<string, string> getAvata = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id",Memory.Instance.user_avataid)[0];
			
		if(getAvata["type"] == "mand"){
			avata_icon.SetSprite((Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData), getAvata["icon"]);
		}else if(getAvata["type"] == "mix"){
			avata_icon.SetSprite((Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData), getAvata["icon"]);
		}		
		illust_friend.GetComponent<Friend_Illust>().LoadTextureIllustFriend(Memory.Instance.user_illustid);	
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	// -----------------------------------------------------------------------------
	//닉네임 변경--------------------------------------------------------------------
	public void TypeNickName(){
		// The only place get_nickname is set from the input, so a typed nickname counts only after
		// this call.
		get_nickname = input_nickname.value;
	}
	
	private void ConfirmNickName(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if (!string.IsNullOrEmpty(get_nickname))
		{
            //글자수체크
            if (!NicknameFilter.IsValid(get_nickname))
            {
                // A nickname NicknameFilter rejects shows alert 412 and keeps the typed text for
                // editing.
                GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(412), msystem.TextLoad(3), 0, "");
                return;
            }
            //비속어 체크
            if (!bannedWordFilter.IsContains(get_nickname))
            {
                //유저 스타수 체크
                if (msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star] >= msystem.SettingLoad("friend_nick_change_price").ToInt())
                {
                    // Reached only when the star count reaches the price: with a price of 100, 120
                    // stars opens the confirm box, 80 goes to the shop instead. Confirm is given
                    // this object and the names ConfirmNickNameYes and ConfirmNickNameNo to call
                    // back.
                    GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(313), msystem.TextLoad(3), gameObject, "ConfirmNickNameYes", "ConfirmNickNameNo", 0, null);
                }
                else {
                    GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(32), msystem.TextLoad(3), 2);
                }
            }
            else
            {
                // A banned word alerts and restores the nickname shown when the window opened.
                Main_Control.GetInstance().Alert(msystem.TextLoad(426), msystem.TextLoad(3), 0, "");
                get_nickname = originalNickname;
                input_nickname.value = originalNickname;
            }
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(428), msystem.TextLoad(3), 0, "");
		}
	}
	
	/// <summary>
	/// Declining does nothing; the window and typed text stay.
	/// </summary>
	private void ConfirmNickNameNo(){
	}
	
	private void ConfirmNickNameYes(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		//닉네임 변경하러 가즈아
		ConfirmChangeNick();
	}
		
	private void ConfirmChangeNick(){
		string connectUrl = Memory.Instance.serverUrl + "/ajax_ChangeNick.aspx";	
		Dictionary<string,string> connectValue = new Dictionary<string, string>();
		
		connectValue.Add("user_key",Memory.Instance.userkey);
		connectValue.Add("uuid",Memory.Instance.uuid);
		connectValue.Add("use_star",msystem.SettingLoad("friend_nick_change_price"));
		// The nickname is URL-escaped as UTF-8; use_star repeats the price so the star count
		// changes by the shown amount.
		connectValue.Add("nick",WWW.EscapeURL(get_nickname, Encoding.UTF8));

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured <ChangeNickResult> (connectUrl, connectValue, ChangeNickComplete, Fail_Connect);
	}
	/// <summary>
	/// Its (int, string) shape fits the structured request's failure callback, and
	/// ChangeNickComplete also calls it for result codes it does not know.
	/// </summary>
	private void Fail_Connect(int result, string msg){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");
	}

	private void ChangeNickComplete(ChangeNickResult result){
		if (result.result == 0)
		{
			// On success the nick is taken from the answer, not the input, and use_star is applied
			// to the local star count through ChangeUserData before the top bar redraws.
			Memory.Instance.user_nick = result.nick;
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star,result.use_star,false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(171), msystem.TextLoad(3), 0, "");
			ShowWindow();
		}
		else if (result.result == (int)GlobalConsts.ErrorNumber.Duplicated_Nick_Name)
		{
			// A duplicated nickname plays sound 0, alerts with 173 and reloads the window, so the
			// input returns to the stored nickname.
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(0);
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(173), msystem.TextLoad(3), 0, "");
			ShowWindow();
		}
		else if (result.result == (int)GlobalConsts.ErrorNumber.SAME_NICK)
		{
			// Same as the duplicate case, with text 172 for SAME_NICK.
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(0);
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(172), msystem.TextLoad(3), 0, "");
			ShowWindow();
		}else{
			Fail_Connect(0, "error");
		}
	}
	// -----------------------------------------------------------------------------
	// 소감문 변경
	private void SetUserInfo(){ //아바타 ID를 여기로 넘겨줘야 함
		// Sends only the non-empty chosen values; ResetIllust's "0" is non-empty, so it is sent.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		string connectUrl = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";
		
		Dictionary<string,string>connectValue = new Dictionary<string, string>() ;	
			connectValue.Add("uuid",Memory.Instance.uuid);
			connectValue.Add("user_key",Memory.Instance.userkey);	
		if(!string.IsNullOrEmpty(get_comment)){
			connectValue.Add("Comment",WWW.EscapeURL(get_comment, Encoding.UTF8));
		}
		if(!string.IsNullOrEmpty(get_avata_id)){
			connectValue.Add("Avata",get_avata_id);
		}
		if(!string.IsNullOrEmpty(get_illust_id)){
			connectValue.Add("AvataIllust",get_illust_id);
		}
		// Uses the HttpRequester on this object, not the shared one that ConfirmChangeNick uses.
		GetComponent<HttpRequester>().Request_Form(connectUrl, connectValue, ChangeOk, Fail_SetUserInfo);
	}
	
	private void Fail_SetUserInfo(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");
	}
	
	
	private void ChangeOk(XmlDocument xmlData){
		// All five profile values are replaced from the answer, so nickname and badge refresh here
		// too, not only the changed value.
		Memory.Instance.user_nick = xmlData.SelectNodes("//nickname").Item(0).InnerText;
		Memory.Instance.user_comment = xmlData.SelectNodes("//comment").Item(0).InnerText;
		Memory.Instance.user_badge_id = xmlData.SelectNodes("//badge_id").Item(0).InnerText;
		Memory.Instance.user_avataid = xmlData.SelectNodes("//avata").Item(0).InnerText;
		Memory.Instance.user_illustid = xmlData.SelectNodes("//avataillust").Item(0).InnerText;
		// An avatar id of "0" is stored as "1", the id ShowWindow then looks up in the avatar
		// list.
		if(Memory.Instance.user_avataid == "0"){
			Memory.Instance.user_avataid = "1";
		}
		// 타이틀화면의 일러스트 저장
		Save.SaveInt("TITLEILLUST", Memory.Instance.user_illustid.ToInt());
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(171), msystem.TextLoad(3), 0, "");
		ShowWindow();
	}
	
	private void OpenAvataList(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		// The book is given this object and the name of the method that receives the chosen id.
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Mand(this.gameObject, "SelectedAvataID");
	}

	private void SelectedAvataID(string select_id){
		get_avata_id = select_id;
		// A choice is sent at once, with no confirm step.
		SetUserInfo();
	}
	
	private void OpenIllustList(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Illust(this.gameObject, "SelectedIllustID");
	}

	private void SelectedIllustID(string select_id){
		get_illust_id = select_id;
		SetUserInfo();
	}
	
	private void ResetIllust(){
		// Sends the illustration id "0".
		get_illust_id = "0";
		SetUserInfo();
	}	
	
	public void TypeComment(){
		get_comment = input_comment.value;
	}
	/// <summary>
	/// Same flow as ConfirmNickName without the length and star checks or confirm box: empty text
	/// alerts 428, a banned word alerts 426 and restores, anything else is sent.
	/// </summary>
	private void ConfirmComment(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if (!string.IsNullOrEmpty(get_comment))
		{
			
            //비속어 체크
            if (!bannedWordFilter.IsContains(get_comment))
            {
                SetUserInfo();
            }
            else
            {
                Main_Control.GetInstance().Alert(msystem.TextLoad(426), msystem.TextLoad(3), 0, "");
                get_comment = originalComment;
                input_comment.value = originalComment;
            }
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(428), msystem.TextLoad(3), 0, "");
		}
	}
	
	private void CloseWin(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		// Redraws the friend list on the object named "Friend_List(Clone)" before the FSM closes
		// this window.
		GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowList();
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	private void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
}
