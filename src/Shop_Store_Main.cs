/*
 * Runs the shop window and its purchases. ShowList connects the purchase bridge's callbacks to
 * this object, consumes leftover purchases, selects the category button, requests the shop list,
 * shows the watering can count, and loads or hides the promotion banner. GetShopInfo stores the
 * list, and ShowShopList fills the slot pool for the current category. A purchase runs BuyItem,
 * then Confirm, then ConfirmBuyItem. Price type 0 starts a store purchase whose EndIAP reply leads
 * to ProcessChangeMoney; any other price type spends currency held, directly through
 * ProcessChangeMoney. BuyItemComplete applies the payment and the goods locally on success, or
 * syncs currency and cans from the server on failure.
 */
using UnityEngine;
using OwlCodeExtensions;
using System.Collections.Generic;

public class Shop_Store_Main : MonoBehaviour
{
	public GameObject ItemListGrid;             //상품 리스트를 보여주는 그리드
	public GameObject Categori_Group;           //카테고리를 선택하는 버튼의 부모
	public SysFontText Object_Water_Count;      //물뿌리개 갯수를 보여주는 텍스트
	public GameObject CrossBanner_Main;         //크로스 프로모션 배너

	/// <summary>
	/// Filled by GetShopInfo. BuyItem, ConfirmBuyItem and the purchase requests all read it, so
	/// none of them can run before the first reply has arrived.
	/// </summary>
	ShopList_v2 getShopDB;                      //상품 리스트 정보를 받아옴
	int NowCategori;                            //현재 선택된 카테고리
	/// <summary>
	/// An index into getShopDB.shopInfos, not the item's id; see BuyItem.
	/// </summary>
	int Select_id;                              //상품 리스트에서 선택된 아이템 id
	/// <summary>
	/// Set by ConfirmBuyItem and read later by ProcessChangeMoney, which may run only after the
	/// store replies.
	/// </summary>
	string setIAPID;                            //현재 선택된 인앱상품 id
	string setPRODUCTID;                        //현재 선택된 상품코드

	tk2dTextMesh _cointext;
	tk2dTextMesh _erutext;
	
	tk2dSpriteCollectionData col_wf;            // 열쇠 atlas파일
	AssetBundle get_AssetBundle_WF;             // 물뿌리개 에셋번들

	Dictionary<int, Dictionary<string, string>> ShopDataALL;    // 선택된 카테고리의 상품들 정보를 저장
	Dictionary<string, string> ShopData;                        // 선택된 카테고리의 상품 정보를 저장

	/// <summary>
	/// Seven product ids joined by semicolons into one string and handed whole to ConsumeAllItems.
	/// </summary>
	public static string kIAPSUKStrings = "net.syrezo.mandrakeboy.star1" + ";" +
					 				      "net.syrezo.mandrakeboy.star2" + ";" +
					 				      "net.syrezo.mandrakeboy.star3" + ";" +
					 				      "net.syrezo.mandrakeboy.star4" + ";" +
					 				      "net.syrezo.mandrakeboy.star5" + ";" +
					 				      "net.syrezo.mandrakeboy.star6" + ";" +
					 				      "net.syrezo.mandrakeboy.star7";



	public void ShowList( int categori )        // 접속시에 상품리스트가 표시된 상태로 보여주기 위해서 ShowList 실행
	{
		NowCategori = categori;
		
		GameObject.Find( "mainControl" ).GetComponent<Main_Control>().ShowLoading();
		// These assignments replace any handlers set before, so purchase results go to whichever
		// shop last ran ShowList. Both consume outcomes go to ResultConsumeEnd.
		script_bridge_IAP.m_eventhandler_ConsumeItemsOK		= this.ResultConsumeEnd;			// 인앱 소진완료
		script_bridge_IAP.m_eventhandler_ConsumeItemsFailed	= this.ResultConsumeEnd;			// 인앱 소진실패
		script_bridge_IAP.m_eventhandler_PurchaseOK 		= this.EndIAP;						// 인앱 결제완료
		script_bridge_IAP.m_eventhandler_PurchaseFailed 	= this.CancelIAP;					// 인앱 결제실패
		
		ResetConsumeAll();                      // 미소진된 상품 소진
		
		SetCategoriMenu(categori);              // 현재 카테고리 표시
		// The request is asynchronous. The loading view started above stays on until ShowShopList
		// or a failure path closes it.
		ConnectDB();                            // DB 조회
		
		Object_Water_Count.Text = msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID).ToString();
		
		// 크로스 프로모션을 보여줄 것인가 말 것인가
		if ( msystem.SettingLoad("cross_promotion_show_android") == "0")
		{
			CrossBanner_Main.SetActive(false);
		}
		else
		{
			// The banner URL is the resource server, then the logo folder, then the image name
			// with ".png" added.
			string prURL = string.Format( "{0}/{1}/{2}.png", 
			                             Memory.Instance.serverUrl_Resource, 
			                             msystem.SettingDevLoad("LogoResourceFolder"), 
			                             msystem.SettingLoad("cross_promotion_image_url_android"));
			                             
			// On success, dlg_ReloadTexture puts the texture into the banner FSM's "Texture"
			// variable and sends show_win; on failure the banner is hidden.
			GetComponent<WebImageDownLoader>().Load(prURL, this.dlg_ReloadTexture, this.dlg_Fail);
		}

		///광고팝콘이 상점에 안보이게 함
		if(msystem.SettingLoad("adpopcorn_menu_view_android") == "0"){
			// The free star button is hidden when this setting is "0".
			Categori_Group.transform.FindChild("Button_FreeStar").gameObject.SetActive(false);
		}
	}
	
	private void dlg_ReloadTexture(UnityEngine.Texture2D arg_Texture)
	{
		CrossBanner_Main.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
		CrossBanner_Main.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	private void dlg_Fail( string arg_error )                         // 텍스쳐 불러오기 실패
	{
		CrossBanner_Main.SetActive(false);
	}
	
	private void OpenCrossPromotionURL()                              // 크로스 프로모션 배너 클릭
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 2 );
		IgaworksUnityPluginAOS.Promotion.showAD( msystem.SettingLoad("cross_promotion_key_android"));
	}
	
	private void ResetConsumeAll()                          // 미소진 상품 전체 소진
	{
		script_bridge_IAP.ConsumeAllItems( kIAPSUKStrings );
	}
	
	private void ResultConsumeAll( string data )
	{
	}
	
	private void ResultConsumeEnd( string data )
	{
	}
	
	void SetCategoriMenu(int cate)                          // 카테고리 선택버튼 표시 change
	{
		// Category buttons must be named "Button_0" to "Button_2" to match the index passed in.
		Categori_Group.transform.FindChild( string.Format("Button_{0}", cate)).GetComponent<UIToggle>().value = true;
	}    
	
	void CloseWin()                                         // 창 닫기
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 1 );
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	void ResetBackbutton()                                  // 상점 닫기 버튼을 눌렀을때만 닫기
	{
		Memory.Instance.BackButton = false;
	}
	
		/// <summary>
		/// Closes only the free star view, through its own FSM event, not the shop.
		/// </summary>
		void CloseFreeStarShop()                                // FreeStar 창 닫기
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 1 );
		GetComponent<PlayMakerFSM>().Fsm.Event("close_FreeStarShop");
	}
	void OpenStarShop()
	{
		OpenAdPopcorn();
	}
	
	/// <summary>
	/// Asks the server for the items for sale. Store_Name picks market_type: "G" gives 1, "T" gives
	/// 2, "N" gives 3, and anything else gives 0.
	/// </summary>
	void ConnectDB()                                        // 서버의 DB에 접속하여 판매중인 아이템 목록 받아오기
	{
		string WWWUrl = string.Format("{0}" + "/ajax_GetShopInfo_v2.aspx", Memory.Instance.serverUrl);
		Dictionary<string, string> wf = new Dictionary<string, string>();
		wf.Add("UserKey", Memory.Instance.userkey);
		
		string marketType = "0";
		if (msystem.SettingDevLoad("Store_Name") == "G")
			marketType = "1";
		else if (msystem.SettingDevLoad("Store_Name") == "T")
			marketType = "2";
		else if (msystem.SettingDevLoad("Store_Name") == "N")
			marketType = "3";
		
		wf.Add("market_type", marketType);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ShopList_v2>( WWWUrl, wf, GetShopInfo, Fail_GetShopInfo);
	}
	
	/// <summary>
	/// A failed request just calls ConnectDB again, so the shop keeps asking until a reply arrives,
	/// with the loading view still on.
	/// </summary>
	void Fail_GetShopInfo(int result, string msg)
	{
		ConnectDB();
	}
	
	void GetShopInfo(ShopList_v2 result)
	{
		getShopDB = result;
		
		ShowShopList();
	}
	
	void ViewCate(GameObject btn)                      // 카테고리 선택
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 2 );
		
		// A button with any other name leaves NowCategori as it was, but the list is still
		// redrawn.
		switch(btn.name)
		{
		case "Button_0" : NowCategori = 0; break;
		case "Button_1" : NowCategori = 1; break;
		case "Button_2" : NowCategori = 2; break;
		}
		
		ShowShopList();
	}
	
	void ShowShopList()                                     // 카테고리별 상품 표시하기
	{
		int Categori = 0;
		// Maps the tab index to the get_type value of the items: tab 0 to 2, tab 1 to 1, tab 2 to
		// 140.
		switch(NowCategori)
		{
		case 0 : Categori = 2; break;        // 캐쉬
		case 1 : Categori = 1; break;        // 물뿌리개
		case 2 : Categori = 140; break;      // 특별상품
		}
		
		// cnt gives the kept rows dense keys 0, 1, 2, …, so that ShopDataALL[i] in the next loop
		// matches slot i. For example, with get_types [1, 2, 2] and Categori 2, the second and
		// third rows get keys 0 and 1.
		int cnt = 0;
		
		ShopDataALL = new Dictionary<int, Dictionary<string, string>>();
		
		for( int i = 0; i < getShopDB.shopInfos.Count; i++)
		{
			ShopData = new Dictionary<string, string>();
			
			if(Categori == getShopDB.shopInfos[i].get_type)
			{
				ShopData.Add("id", getShopDB.shopInfos[i].id.ToString());
				ShopData.Add("icon", getShopDB.shopInfos[i].icon);
				ShopData.Add("get_type", getShopDB.shopInfos[i].get_type.ToString());
				ShopData.Add("get_value", getShopDB.shopInfos[i].get_value.ToString());
				ShopData.Add("discript", getShopDB.shopInfos[i].description);
				ShopData.Add("price_type", getShopDB.shopInfos[i].price_type.ToString());
				
				// The price shown comes from price_android.
				ShopData.Add("price_value", getShopDB.shopInfos[i].price_android.ToString());
				
				ShopData.Add("dc", getShopDB.shopInfos[i].dc.ToString());
				ShopData.Add("show_new", getShopDB.shopInfos[i].show_new.ToString());
				ShopData.Add("iap_id", getShopDB.shopInfos[i].iap_id);
				ShopData.Add("product_id", getShopDB.shopInfos[i].product_id);
				
				ShopDataALL.Add(cnt, ShopData);
				
				cnt = cnt + 1;
			}
		}
		// The same slot-pool pattern as the friend list: extra slots are hidden, and items beyond
		// the number of slots are not shown.
		for(int i = 0; i < ItemListGrid.transform.childCount; i++)
		{
			GameObject ItemPanel = ItemListGrid.transform.GetChild(i).gameObject;
			
			if( i < ShopDataALL.Count )
			{
				ItemPanel.SetActive(true);
				
				tk2dBaseSprite sprite_item = ItemPanel.transform.FindChild("get_icon").GetComponent<tk2dBaseSprite>();
				sprite_item.SetSprite(ShopDataALL[i]["icon"]);
				ItemPanel.transform.FindChild("get_count").GetComponent<tk2dTextMesh>().text = ShopDataALL[i]["get_value"];
				// The literal two characters "/n" in descriptions become real line breaks.
				ItemPanel.transform.FindChild("item_text").GetComponent<SysFontText>().Text = ShopDataALL[i]["discript"].Replace("/n", System.Environment.NewLine);
				
				tk2dBaseSprite sprite_price = ItemPanel.transform.FindChild("price_icon").GetComponent<tk2dBaseSprite>();
				
				sprite_price.SetSprite(msystem.GetIconFromPriceType(ShopDataALL[i]["price_type"]));
				// "#,###" groups thousands: 1200 shows as "1,200", and a price of 0 shows as an
				// empty string.
				ItemPanel.transform.FindChild("price_value").GetComponent<SysFontText>().Text = string.Format("{0:#,###}", ShopDataALL[i]["price_value"].ToInt());
				ItemPanel.transform.FindChild("price_value_shadow").GetComponent<SysFontText>().Text = string.Format("{0:#,###}", ShopDataALL[i]["price_value"].ToInt());
				
				if(ShopDataALL[i]["dc"] == "0")
				{
					ItemPanel.transform.FindChild("sale").gameObject.SetActive(false);
				}
				else
				{
					ItemPanel.transform.FindChild("sale").gameObject.SetActive(true);
					ItemPanel.transform.FindChild("sale").GetComponent<tk2dTextMesh>().text = ShopDataALL[i]["dc"];
				}
				
				// Values 1, 2 and 3 pick the new, hot and best sprites, and 0 hides the icon. Any
				// other value leaves the icon as a previous fill of this reused slot left it.
				switch(ShopDataALL[i]["show_new"])
				{
				case "0" : {
						{
							ItemPanel.transform.FindChild("hot_icon").gameObject.SetActive(false);
						}
						break;
					}
				case "1" : {
						{
							ItemPanel.transform.FindChild("hot_icon").gameObject.SetActive(true);
							ItemPanel.transform.FindChild("hot_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_new");
						}
						break;
					}
				case "2" : {
						{
							ItemPanel.transform.FindChild("hot_icon").gameObject.SetActive(true);
							ItemPanel.transform.FindChild("hot_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_hot");
						}
						break;
					}
				case "3" : {
						{
							ItemPanel.transform.FindChild("hot_icon").gameObject.SetActive(true);
							ItemPanel.transform.FindChild("hot_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_best");
						}
						break;
					}
				}
				
				// The item's id as text, which comes back to BuyItem.
				ItemPanel.GetComponent<Shop_Store_List>().shopItemId = ShopDataALL[i]["id"];
			}
			else
			{
				ItemPanel.SetActive(false);
			}
		}
		ItemListGrid.GetComponent<UIGrid>().repositionNow = true;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID( 9 );
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	public void BuyItem(string shopItemid)
	{
		// The id is treated as a 1-based position in shopInfos: id 5 selects shopInfos[4]. This
		// holds only while ids run from 1 in the list's own order.
		Select_id = shopItemid.ToInt() - 1;
		
		// ConfirmBuyItem and CancelBuyItem are passed to Confirm as strings, so renaming either
		// method means changing these strings.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(string.Format(msystem.TextLoad(29), getShopDB.shopInfos[Select_id].description.Replace("/n", System.Environment.NewLine)), msystem.TextLoad(3), gameObject, "ConfirmBuyItem", "CancelBuyItem" );
	}
	
	void CancelBuyItem()
	{
		
	}
	
	void ConfirmBuyItem()
	{
		setIAPID = getShopDB.shopInfos[Select_id].iap_id.ToString();
		
		// 결제수단 : 구글인앱
		if(getShopDB.shopInfos[Select_id].price_type == 0)
		{
			setPRODUCTID = getShopDB.shopInfos[Select_id].product_id.ToString();

			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			
			// The loading view stays on until the store replies: EndIAP leads to BuyItemComplete,
			// and CancelIAP closes it.
			script_bridge_IAP.Purchase( setPRODUCTID );
		}
		else
		{
			// price_type serves as an index into the user data and as an offset into the text ids.
			// For example, type 2 checks LoadUserData()[2] and, if too little is held, shows text
			// 32 with shop type 2.
			int pricetype = getShopDB.shopInfos[Select_id].price_type;
			
			// Both conditions must hold, so a zero balance is refused even for a price of 0.
			if(msystem.LoadUserData()[pricetype] >= getShopDB.shopInfos[Select_id].price_value && msystem.LoadUserData()[pricetype] > 0)
			{
				GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
				
				ProcessChangeMoney();
			}
			else
			{
				GameObject.Find ("mainControl").gameObject.GetComponent<Main_Control> ().GoShop (msystem.TextLoad (30 + pricetype), msystem.TextLoad (3), pricetype);
				
			}
		}
	}
	
	void EndIAP( string IAPToken )
	{
		ProcessChangeMoney( IAPToken );
	}
	
	/// <summary>
	/// Every failure result closes the loading view and shows text 114.
	/// </summary>
	void CancelIAP( string result )
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		
		if( result == "2" )
		{
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(114), msystem.TextLoad(3), 0, string.Empty );
		}
		else
		{
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(114), msystem.TextLoad(3), 0, string.Empty );
		}
	}
	
	/// <summary>
	/// Sends the same form as ProcessChangeMoney, but always with an empty ReceiptToken and the
	/// order id given by the caller.
	/// </summary>
	public void ProcessChangeMoneyNStore( string order_id )         // 결제 처리
	{
		string WWWUrl = string.Format("{0}" + "/ajax_Purchase_v2.aspx", Memory.Instance.serverUrl);
		Dictionary<string, string> wf = new Dictionary<string, string>();
		wf.Add("ID", Memory.Instance.userid);
		wf.Add("UUID", Memory.Instance.uuid);
		wf.Add("UserKey", Memory.Instance.userkey);
		// Balances are sent from user data index 2 as Star, 8 as Heart and 1 as Money.
		wf.Add("Star", msystem.LoadUserData()[2].ToString());
		wf.Add("Heart", msystem.LoadUserData()[8].ToString());
		wf.Add("Money", msystem.LoadUserData()[1].ToString());
		wf.Add("MarketType", getShopDB.market_type.ToString());
		wf.Add("IAPID", setIAPID);
		wf.Add("ShopVersion", getShopDB.m_Version);
		
		//GPV8 nStore 영수증 처리
		wf.Add("ReceiptToken", string.Empty);

		wf.Add("OrderId", order_id);
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<PurchaseInfo>( WWWUrl, wf, BuyItemComplete, Fail_ProcessChangeMoney);
	}
	
	void ProcessChangeMoney( string IAPToken = null )         // 결제 처리
	{
		string WWWUrl = string.Format("{0}" + "/ajax_Purchase_v2.aspx", Memory.Instance.serverUrl);
		Dictionary<string, string> wf = new Dictionary<string, string>();
		wf.Add("ID", Memory.Instance.userid);
		wf.Add("UUID", Memory.Instance.uuid);
		wf.Add("UserKey", Memory.Instance.userkey);
		wf.Add("Star", msystem.LoadUserData()[2].ToString());
		wf.Add("Heart", msystem.LoadUserData()[8].ToString());
		wf.Add("Money", msystem.LoadUserData()[1].ToString());
		wf.Add("MarketType", getShopDB.market_type.ToString());
		wf.Add("IAPID", setIAPID);
		wf.Add("ShopVersion", getShopDB.m_Version);
		
		// A currency purchase has no token and sends no receipt fields. A store token must hold
		// the receipt and the order id separated by ';': for "A;B", the escaped A becomes
		// ReceiptToken and B becomes OrderId.
		if(string.IsNullOrEmpty(IAPToken) == false)
		{
			var obj = IAPToken.Split(';');

			// 한글은 인코딩을 해야 전송이 가능하네요
			wf.Add("ReceiptToken", WWW.EscapeURL(obj[0]));
			wf.Add("OrderId", obj[1]);
		}

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<PurchaseInfo>( WWWUrl, wf, BuyItemComplete, Fail_ProcessChangeMoney);
	}

	void BuyItemComplete(PurchaseInfo result)
	{	
		// m_Result 0 is the only success value.
		if(result.m_Result == 0)
		{
			// 자체분석
			if( msystem.SettingDevLoad("release_state") == "1" )
			{
				IgaworksUnityPluginAOS.Adbrix.buy(result.m_str_Product_ID);
			}
			
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID( 5 );
			
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().MsgBox(msystem.TextLoad(111), msystem.TextLoad(3), 0, string.Empty );
			
			// On the payment side, cans are removed with ChangeItemCount(…, false, …), and any
			// other nonzero type is taken from the user data. Type 0, a store purchase, changes
			// nothing locally.
			if(result.m_PaymentType == ItemType.WATERINGCAN)
			{
				msystem.ChangeItemCount((int)result.m_PaymentType, false, result.m_PaymentAmount);
				Object_Water_Count.Text = msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID).ToString();
			}
			else
			{
				if((int)result.m_PaymentType != 0)
				{
					msystem.ChangeUserData((int)result.m_PaymentType, result.m_PaymentAmount, false);
					GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
				}
			}
			
			// On the goods side, cans are added with true; any other type is added to the user
			// data.
			if(result.m_MerchandiseType == ItemType.WATERINGCAN)
			{
				msystem.ChangeItemCount((int)result.m_MerchandiseType, true, result.m_MerchandiseAmount);
				Object_Water_Count.Text = msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID).ToString();
			}
			else
			{
				msystem.ChangeUserData((int)result.m_MerchandiseType, result.m_MerchandiseAmount, true);
				GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
			}
			
			// Success then checks the account. ResultBlockUser either closes the loading view or,
			// on 201, clears the key and leaves the scene.
			CheckBlockUser();
		}
		else
		{
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(112), msystem.TextLoad(3), 0, string.Empty );
			
			// Failure chains SyncDataNow, GetUserDataResult, GetItemData and GetItemDataResult;
			// the last of these closes the loading view.
			SyncDataNow();
		}
		
		// Runs on success and on failure, right after the follow-up requests above have been sent.
		ResetConsumeAll();
	}
	
	void CheckBlockUser()
	{
		string WWWUrl = string.Format("{0}" + "/ajax_CheckValidate.aspx", Memory.Instance.serverUrl);
		Dictionary<string, string> wf = new Dictionary<string, string>();
		wf.Add("uuid", Memory.Instance.uuid);
		wf.Add("user_key", Memory.Instance.userkey );
		
		UnDisposableObjectsManager.m_HttpRequester.Request_None_Data( WWWUrl, wf, ResultBlockUser);
	}
	
	void ResultBlockUser(int result, string message)
	{
		// On 201 the user key is cleared and the scene "1_update" is loaded; any other result only
		// closes the loading view.
		if(result == 201)
		{
			Memory.Instance.userkey = null;
			Application.LoadLevelAsync("1_update");
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		}
	}
	
	void Fail_ProcessChangeMoney(int result, string msg)
	{
		if( result == 1 )               // 이미 사용되었거나 잘못된 인앱아이템임
		{
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0, string.Empty );
			
			// Reloading the list also closes the loading view, because ShowShopList ends by
			// closing it.
			ConnectDB();
		}
		else
		{
			// Any other failure consumes leftover purchases and then takes currency and cans from
			// the server.
			ResetConsumeAll();
			
			SyncDataNow();
		}
	}
	
	/// <summary>
	/// The failure handler for both sync requests: it closes the loading view and shows text 443.
	/// </summary>
	void Fail_Connection(int result, string msg)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(443), msystem.TextLoad(3), 0, string.Empty );
	}
	
	void SyncDataNow()          //강제로 돈 동기화
	{
		string WWWUrl = string.Format("{0}" + "/ajax_GetCurrency.aspx", Memory.Instance.serverUrl);
		Dictionary<string, string> wf = new Dictionary<string, string>();
		wf.Add("user_key", Memory.Instance.userkey);
		wf.Add("uuid", Memory.Instance.uuid);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetCurrencyResult>( WWWUrl, wf, GetUserDataResult, Fail_Connection);
	}
	
	void GetUserDataResult(GetCurrencyResult result)
	{		
		// Only the money, star and heart slots of the array are overwritten before the whole array
		// is saved back.
		int[] UserData = msystem.LoadUserData();
		
		UserData[(int)GlobalConsts.ItemType_1_ItemNumber.Money] = result.money;
		UserData[(int)GlobalConsts.ItemType_1_ItemNumber.Star] = result.star;
		UserData[(int)GlobalConsts.ItemType_1_ItemNumber.Heart] = result.heart;
		
		msystem.SaveUserData(UserData);
		GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();
		GetItemData();
	}
	
	/// <summary>
	/// Only the watering can's count is requested, by its item key and id.
	/// </summary>
	void GetItemData()             // 서버에서 물뿌리개 갯수만 받아옴.
	{
		string WWWUrl = string.Format("{0}" + "/ajax_GetInventoryValue.aspx", Memory.Instance.serverUrl);
		Dictionary<string, string> wf = new Dictionary<string, string>();
		wf.Add("user_key", Memory.Instance.userkey);
		wf.Add("uuid", Memory.Instance.uuid);
		wf.Add("item_table_key", msystem.GetItemKey(Memory.Instance.WateringPotItemID));
		wf.Add("item_id", Memory.Instance.WateringPotItemID.ToString());
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetInventoryResult>( WWWUrl, wf, GetItemDataResult, Fail_Connection);
	}
	
	void GetItemDataResult(GetInventoryResult result)
	{
		// The server's count replaces the local one, and text 105 is shown at the end of the sync
		// path.
		msystem.SetInventory( result.item_id, result.item_count);
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert( msystem.TextLoad(105), msystem.TextLoad(3), 0, string.Empty );
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	private void OpenAdPopcorn()
	{
		Debug.Log("OpenAdPopcorn");

		// The offerwall opens only when adpopcorn_view is "1"; otherwise text 309 is shown.
		if(msystem.SettingLoad("adpopcorn_view") == "1")
		{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID( 2 );
			IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();
		}
		else{
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(309), msystem.TextLoad(3), 0, string.Empty );
		}


	}
}
