/*
 * Drives the material combine screen: it loads cooldown records from the server, then shows either
 * a lock panel or the main panel with ticket counts and gacha prices. It offers three ways to draw
 * a material: a free draw once the cooldown has passed, a paid draw in money or stars, and a draw
 * that spends a ticket item. Every draw first picks a material locally into set_result_mate_id and
 * set_result_mate_count and sends that pick to the server. On success it updates local data, plays
 * an effect chosen by fx_type, and returns through FX_Gacha_End to ShowCombineMain. Confirm and
 * effect callbacks are passed by method name, so renaming them breaks those calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class combine_main : MonoBehaviour
{
	public GameObject Panel_Main;
	public GameObject Panel_Unlock;
	public SysFontText Label_gacha1_time;
	public tk2dBaseSprite Gacha1_Price_Icon;
	public tk2dTextMesh Gacha1_Price_Text;
	public tk2dBaseSprite Gacha2_Price_Icon;
	public tk2dTextMesh Gacha2_Price_Text;
	public GameObject Ticket_B_Icon;
	public tk2dTextMesh Ticket_B_Count;
	public GameObject Ticket_S_Icon;
	public tk2dTextMesh Ticket_S_Count;

	/// <summary>
	/// Set while a cooldown is still running so Update counts it down, and cleared once it runs
	/// out.
	/// </summary>
	bool update_cooltime;
	/// <summary>
	/// End of the combine cooldown, parsed by ShowCombineCooltime. GetMaterialItemRun also reads it
	/// to choose between the free and the paid first gacha.
	/// </summary>
	DateTime coolTime;
	TimeSpan cTime;

	/// <summary>
	/// Seconds since the label was last redrawn, so Update rewrites the countdown at most once per
	/// second.
	/// </summary>
	float check_time;

	/// <summary>
	/// Format text 359, filled with the hours, minutes and seconds of the remaining cooldown.
	/// </summary>
	string get_check_time_text;
	/// <summary>
	/// Result of the last PPOPKI_Material pick. The request builders send these fields, so the pick
	/// must happen before any request is built.
	/// </summary>
	int set_result_mate_id;
	int set_result_mate_count;
	/// <summary>
	/// Effect type for the draw animation. It is set when a gacha or ticket button is pressed and
	/// read by the result handlers.
	/// </summary>
	string fx_type;

	//===============================================================================================

	// 메트리얼 인벤 체크
	bool Check_MateInven()
	{
		// Returns false as soon as any gettable material has reached the combine_getmate_limit
		// setting; with a limit of 99, one such material at 99 blocks every draw. Rows are read by
		// keys 0 to Count-1, and an empty list returns true.
		Dictionary<int,Dictionary<string,string>> mateDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "get", "1");
		for (int i = 0; i < mateDB.Count; i++)
		{
			if(Memory.Instance.MaterialData.Get(mateDB[i]["id"].ToInt()) >= msystem.SettingLoad("combine_getmate_limit").ToInt())
				return false;
		}

		return true;
	}

	// 조합 메인 보여주기
	public void ShowCombineMain()
	{
		// A null record for the combine cooldown keeps the screen on the unlock panel and lets
		// combine_open check its conditions.
		if(msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.CompositeMeterial) == null)
		{
			// Each tutorial runs only while its stored flag is 0. GetTutorialEnd sets the flag to
			// 1 when the tutorial reports back.
			if(((int)Storage.Load("TUTO_ID_20",0)) == 0)
				GameObject.Find("mainControl").GetComponent<Main_Control>().Tutorial(20,this.gameObject,"GetTutorialEnd",30);

			Panel_Main.SetActive(false);
			Panel_Unlock.SetActive(true);
			GetComponent<combine_open>().CheckOpenCondition();
		}
		else
		{
			if(((int)Storage.Load("TUTO_ID_21",0)) == 0)
				GameObject.Find("mainControl").GetComponent<Main_Control>().Tutorial(21,this.gameObject,"GetTutorialEnd",30);

			get_check_time_text = msystem.TextLoad(359);

			Panel_Unlock.SetActive(false);
			Panel_Main.SetActive(true);

			// A ticket icon appears only when at least one of its item (141 for Ticket_B, 142 for
			// Ticket_S) is owned.
			int ticketBCount = msystem.GetItemHaveCount(141);
			if(ticketBCount > 0)
			{
				Ticket_B_Icon.SetActive(true);
				Ticket_B_Count.text = ticketBCount.ToString();
			}
			else
				Ticket_B_Icon.SetActive(false);

			int ticketSCount = msystem.GetItemHaveCount(142);
			if(ticketSCount > 0)
			{
				Ticket_S_Icon.SetActive(true);
				Ticket_S_Count.text = ticketSCount.ToString();
			}
			else
				Ticket_S_Icon.SetActive(false);

			// The list is refreshed first, then the cooldown display, which also sets both gacha
			// prices.
			GetComponent<combine_list>().ShowCombineList();
			ShowCombineCooltime();
		}
	}

	void GetTutorialEnd(int tuto_id)
	{
		// Builds the key from the id, so 21 becomes TUTO_ID_21, the same key that ShowCombineMain
		// checks.
		Storage.Save(String.Format("TUTO_ID_{0}",tuto_id),1);
	}
	


	//========================================================================================================
	
	// 쿨타임 보여주기 시작 
	public void CheckCoolTime()
	{
		// Success goes to LoadCooltimeData and failure to Fail_CooltimeData. The screen is drawn
		// only after the response arrives.
		string url  = Memory.Instance.serverUrl + "/ajax_GetCooltimeData_v2.aspx";
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("UUID",Memory.Instance.uuid);
		form.Add("user_key", Memory.Instance.userkey);
		GetComponent<HttpRequester>().Request_Form(url, form, LoadCooltimeData, Fail_CooltimeData);
	}

	void Fail_CooltimeData()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}

	// 쿨타임 데이터
	void LoadCooltimeData(System.Xml.XmlDocument xmldata)
	{
		// Each row must carry the id, endtime_scalar_origin, resttime_scalar and item_id
		// attributes. If one is missing, GetNamedItem returns null and reading its Value throws.
		System.Xml.XmlNodeList nodes = xmldata.SelectNodes("//row");

		for (int i = 0 ; i < nodes.Count ; i++)
		{
			string cooltime_id = nodes.Item(i).Attributes.GetNamedItem("id").Value;
			string endtime_origin = nodes.Item(i).Attributes.GetNamedItem("endtime_scalar_origin").Value;
			string resttime_scalar = nodes.Item(i).Attributes.GetNamedItem("resttime_scalar").Value;
			string item_id = nodes.Item(i).Attributes.GetNamedItem("item_id").Value;

			msystem.SaveCoolTimeFromServer(cooltime_id.ToInt(),resttime_scalar,endtime_origin,item_id);
		}

		// ShowCombineMain runs after all rows are saved, so it reads the fresh cooldown records.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		ShowCombineMain();
	}
	//========================================================================================================

	void Update()
	{
		if(update_cooltime)
		{
			check_time += Time.deltaTime;
			// Recomputed every frame from the clock, so the remaining time stays exact even though
			// the label changes only once a second.
			cTime = coolTime - DateTime.Now;

			if(cTime.TotalSeconds > 0)
			{
				if(check_time >= 1)
				{
					// With 1 h 5 min 9 s left, the format is filled with 1, 5 and 9.
					Label_gacha1_time.Text = string.Format(get_check_time_text,cTime.Hours,cTime.Minutes,cTime.Seconds);
					check_time = 0;
				}
			}
			else
			{
				// When time runs out, the display is rebuilt, which switches the first gacha price
				// to 0.
				ShowCombineCooltime();
				update_cooltime = false;
			}
		}
	}
	
	void ShowCombineCooltime()
	{
		// Index 2 of the record holds the end time as text for DateTime.Parse.
		string[] loadData = msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.CompositeMeterial);
		if(loadData == null)
			Label_gacha1_time.Text = string.Empty;
		else
		{
			coolTime = DateTime.Parse(loadData[2]);
			cTime = coolTime - DateTime.Now;

			// An expired cooldown makes the first gacha free: text 358 is shown, the price reads 0
			// and no countdown runs.
			if(cTime.TotalSeconds <= 0)
			{
				Label_gacha1_time.Text = msystem.TextLoad(358);
				Gacha1_Price_Text.text = "0";
				update_cooltime = false;
			}
			else
			{
				// While the cooldown runs, the first gacha shows its configured price and Update
				// starts the countdown.
				Gacha1_Price_Text.text = msystem.SettingLoad("combine_gacha1_price");
				update_cooltime = true;
			}

			Gacha1_Price_Icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("combine_gacha1_type")));

			Gacha2_Price_Icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("combine_gacha2_type")));
			Gacha2_Price_Text.text = msystem.SettingLoad("combine_gacha2_price");
		}
	}
	
	void OpenMaterialInven()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Combine_Inven();
	}
	
	/// <summary>
	/// The button's name picks the ticket branch. The inventory limit is checked first, so no draw
	/// starts while a material is at the limit.
	/// </summary>
	void GetMaterialItemTicket(GameObject arg_Btn)
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);

		// 메트리얼을 한계치 이상 가지고 있는경우
		if(!Check_MateInven())
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(395),msystem.TextLoad(3),0,string.Empty);
		else
			GetMaterialItemRunFromTicket(arg_Btn.name);
	}

	void GetMaterialItemRunFromTicket(string menu)
	{
		// Names other than Ticket_B and Ticket_S do nothing. fx_type is set before the count
		// check, so it changes even when only the alert is shown.
		switch (menu) 
		{
		case "Ticket_B":
			fx_type = "1";
			if(msystem.GetItemHaveCount(141) > 0)
				GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(390),msystem.TextLoad(3), gameObject,"Confirm_Ticket_B","CancelCombineGacha");
			else
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(389),msystem.TextLoad(3),0,string.Empty);
			break;
		case "Ticket_S":
			fx_type = "2";
			if(msystem.GetItemHaveCount(142) > 0)
				GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(391),msystem.TextLoad(3), gameObject,"Confirm_Ticket_S","CancelCombineGacha");
			else
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(389),msystem.TextLoad(3),0,string.Empty);
			break;
		}
	}

	void Confirm_Ticket_B()
	{
		// The material is picked from ppopki type 1 before the request is built, because
		// ConfirmGachaItem sends the picked id and count.
		PPOPKI_Material("1");
		ConfirmGachaItem("141");
	}
	
	void Confirm_Ticket_S()
	{
		PPOPKI_Material("2");
		ConfirmGachaItem("142");
	}

	/// <summary>
	/// Applies the same limit check as the ticket path, then the button's name selects Gacha_1 or
	/// Gacha_2.
	/// </summary>
	void GetMaterialItem(GameObject arg_Btn)
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);

		// 메트리얼을 한계치 이상 가지고 있는경우
		if(!Check_MateInven())
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(395),msystem.TextLoad(3),0,string.Empty);
		else
			GetMaterialItemRun(arg_Btn.name);
	}

	void GetMaterialItemRun(string menu)
	{
		List<string> setPriceList = new List<string>();

		switch (menu) 
		{
		case "Gacha_1":
			fx_type = "1";
			
			// Uses the coolTime last parsed by ShowCombineCooltime: time left leads to a paid
			// draw, and no time left leads to a free one.
			cTime = coolTime - DateTime.Now;
			if(cTime.TotalSeconds > 0)
			{
				// Compares the user data entry at the configured price type with the price. Enough
				// funds open a confirm listing type, price and ppopki type 1. Otherwise GoShop
				// opens with text id type plus 30, so type 2 gives text 32.
				if(msystem.LoadUserData()[msystem.SettingLoad("combine_gacha1_type").ToInt()] >= msystem.SettingLoad("combine_gacha1_price").ToInt())
				{
					setPriceList.Add(msystem.SettingLoad("combine_gacha1_type"));
					setPriceList.Add(msystem.SettingLoad("combine_gacha1_price"));
					setPriceList.Add("1");
					GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(setPriceList,msystem.TextLoad(361),msystem.TextLoad(3),gameObject,"ConfirmGachaPrice","CancelCombineGacha");
				}
				else
					GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(msystem.SettingLoad("combine_gacha1_type").ToInt() + 30),msystem.TextLoad(3),msystem.SettingLoad("combine_gacha1_type").ToInt());
			}
			else
			{
				// The free confirm lists the price type and 0. Its callback, ConfirmGachaFree,
				// does not read the list.
				setPriceList.Add(msystem.SettingLoad("combine_gacha1_type"));
				setPriceList.Add("0");
				GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(setPriceList,msystem.TextLoad(360),msystem.TextLoad(3),gameObject,"ConfirmGachaFree","CancelCombineGacha");
			}
			break;
		case "Gacha_2":
			// The second gacha never checks the cooldown, and fx_type is set only when the user
			// can pay.
			if(msystem.LoadUserData()[msystem.SettingLoad("combine_gacha2_type").ToInt()] >= msystem.SettingLoad("combine_gacha2_price").ToInt())
			{
				fx_type = "2";
				setPriceList.Add(msystem.SettingLoad("combine_gacha2_type"));
				setPriceList.Add(msystem.SettingLoad("combine_gacha2_price"));
				setPriceList.Add("2");
				GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(setPriceList,msystem.TextLoad(362),msystem.TextLoad(3),gameObject,"ConfirmGachaPrice","CancelCombineGacha");
			}
			else
				GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(msystem.SettingLoad("combine_gacha2_type").ToInt() + 30),msystem.TextLoad(3),msystem.SettingLoad("combine_gacha2_type").ToInt());
			break;
		}
	}

	void CancelCombineGacha()
	{

	}

	/// <summary>
	/// Copies each row's id and mate_prob into parallel arrays in row order, using keys 0 to
	/// Count-1, and returns the id that ProbCalc2.GetNext gives.
	/// </summary>
	string GetProbId(Dictionary<int,Dictionary<string,string>> getGachaDB)
	{
		string[] id_list = new string[getGachaDB.Count];
		int[] prob_list = new int[getGachaDB.Count];

		for (int i = 0; i < getGachaDB.Count; i++)
		{
			id_list[i] = getGachaDB[i]["id"];
			prob_list[i] = getGachaDB[i]["mate_prob"].ToInt();
		}

		ProbCalc2 t_pb = new ProbCalc2(id_list, prob_list);

		return t_pb.GetNext();
	}

	void PPOPKI_Material(string a_type)
	{
		// Picks among the rows of the given type, then reads that row's mate_id and mate_cnt into
		// the shared result fields.
		string calc_ppopki_id = GetProbId(OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_combine_mate_ppopki","type",a_type));

		set_result_mate_id = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_ppopki","mate_id",calc_ppopki_id).ToInt();
		set_result_mate_count = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_ppopki","mate_cnt",calc_ppopki_id).ToInt();
	}

	void Fail_Connect(int result, string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38),msystem.TextLoad(3),0,string.Empty);
	}

	void ConfirmGachaFree(List<string> setPriceList)
	{
		Debug.Log("ConfirmGachaFree");
		PPOPKI_Material("1");

		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		var url = Memory.Instance.serverUrl + "/ajax_GainMaterialForCooltime.aspx";
		var form = new Dictionary<string, string>();
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("uuid", Memory.Instance.uuid);
		form.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(set_result_mate_id).ToString());
		form.Add("material_id", set_result_mate_id.ToString());
		form.Add("material_count", set_result_mate_count.ToString());
		// endtime is the combine_gacha_cooltime setting multiplied by 60, so 30 becomes 1800.
		form.Add("endtime", (msystem.SettingLoad("combine_gacha_cooltime").ToInt() * 60).ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GainMaterialForCoolTimeResult>(url, form, this.ConfirmGachaFreeResult, Fail_Connect);
	}

	/// <summary>
	/// Expects the list built by GetMaterialItemRun: price type, price, then ppopki type 1 or 2, so
	/// each paid gacha draws from its own table.
	/// </summary>
	void ConfirmGachaPrice(List<string> setPriceList)
	{
		// PPOPKI 작동
		PPOPKI_Material(setPriceList[2]);

		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		var url = Memory.Instance.serverUrl + "/ajax_AcquireMaterialForCurrency.aspx";
		var form = new Dictionary<string, string>();
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("uuid", Memory.Instance.uuid);
		// Sends the local star and money balances along with the cost.
		form.Add("current_star", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString());
		form.Add("current_money", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString());

		// Price type 1 charges money and type 2 charges stars. Any other type adds neither field.
		if(setPriceList[0] == "1")
		{
			form.Add("star",0.ToString());
			form.Add("money",setPriceList[1]);
		}
		else if(setPriceList[0] == "2")
		{
			form.Add("star",setPriceList[1]);
			form.Add("money",0.ToString());
		}

		form.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(set_result_mate_id).ToString());
		form.Add("material_id", set_result_mate_id.ToString());
		form.Add("material_count", set_result_mate_count.ToString());
		form.Add("endtime", (msystem.SettingLoad("combine_gacha_cooltime").ToInt() * 60).ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AcquireMaterialForCurrencyResult>(url, form, this.ConfirmGachaPaidResult, Fail_Connect);
	}
	
	void ConfirmGachaItem(string USE_ITEM_ID)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		var url = Memory.Instance.serverUrl +"/ajax_AcquireMaterialForItem.aspx";
		var form = new Dictionary<string, string>();
		form.Add("user_key", Memory.Instance.userkey);
		form.Add("uuid", Memory.Instance.uuid);
		// Sends the ticket's current count and table key, with a use of exactly one.
		form.Add("current_item_count", msystem.GetItemHaveCount(USE_ITEM_ID.ToInt()).ToString());
		form.Add("item_table_key", msystem.GetItemKey(USE_ITEM_ID.ToInt()).ToString());
		form.Add("item_id", USE_ITEM_ID);
		form.Add("item_count", 1.ToString());
		form.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(set_result_mate_id).ToString());
		form.Add("material_id", set_result_mate_id.ToString());
		form.Add("material_count", set_result_mate_count.ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AcquireMaterialForItemResult>(url, form, this.ConfirmGachaItemResult, Fail_Connect);
	}

	void ConfirmGachaFreeResult(GainMaterialForCoolTimeResult result)
	{
		// A result of 0 is success. Convert.ToUInt16 throws if the count is negative or above
		// 65535.
		if (result.result == 0)
		{
			Memory.Instance.MaterialData.Inc(result.material_id, Convert.ToUInt16(result.material_count));
			// The server's endtime is stored as both the rest value and the end value, with item
			// "0", so ShowCombineCooltime reads the new cooldown.
			msystem.SaveCoolTimeFromServer((int)GlobalConsts.CoolDownType.CompositeMeterial, result.endtime.ToString(), result.endtime.ToString(), "0");

			List<string> combine_result = new List<string>();
			combine_result.Add(result.material_id.ToString());
			combine_result.Add(result.material_count.ToString());

			// fx_type selects the animation, and the effect then calls FX_Gacha_End by name with
			// the id and count list.
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_GachaWaitShow(fx_type,gameObject,combine_result,"FX_Gacha_End");
		}
		else
		{
			// Fail
			Fail_Connect(0,"0");
		}
	}

	void ConfirmGachaPaidResult(AcquireMaterialForCurrencyResult result)
	{
		if (result.result == 0)
		{
			Memory.Instance.MaterialData.Inc(result.material_id, Convert.ToUInt16(result.material_count));
			// Money and star are set to the server's returned values.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money,false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star,false);
			
			List<string> combine_result = new List<string>();
			combine_result.Add(result.material_id.ToString());
			combine_result.Add(result.material_count.ToString());

			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_GachaWaitShow(fx_type,gameObject,combine_result,"FX_Gacha_End");
		}
		else
		{
			// Fail
			Fail_Connect(0,"0");
		}
	}
	
	void ConfirmGachaItemResult(AcquireMaterialForItemResult result)
	{
		if (result.result == 0)
		{
			Memory.Instance.MaterialData.Inc(result.material_id, Convert.ToUInt16(result.material_count));
			// Applies the server's used ticket count to the item.
			msystem.ChangeItemCount(result.item_id,false, result.item_count);

			List<string> combine_result = new List<string>();
			combine_result.Add(result.material_id.ToString());
			combine_result.Add(result.material_count.ToString());

			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_GachaWaitShow(fx_type,gameObject,combine_result,"FX_Gacha_End");
		}
		else
		{
			// Fail
			Fail_Connect(0,"0");
		}
	}

	// 연출 끝나고 처리
	void FX_Gacha_End(List<string> a_arg)
	{
		// Closes the loading shown by the request methods and opens the new material popup with id
		// a_arg[0] and count a_arg[1]. It then redraws this screen so the tickets and cooldown
		// update.
		GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("material",a_arg[0],a_arg[1]);

		ShowCombineMain();
	}
}
