/*
 * Shared enums and static readonly values for markets, devices, accounts, cooldowns, events, item
 * types, error numbers, system constant keys and receipt checks, plus one calculation,
 * GetMaxFriend, that turns a count of owned characters into a friend cap. The enums all use int as
 * their underlying type, so their values cast to and from plain integers. The friend constants
 * near the top feed GetMaxFriend, which reads no other state.
 */
using System;

using CodeStage.AntiCheat.ObscuredTypes;



public static class GlobalConsts
{  
	/// <summary>
	/// Members without explicit values count up from 0, so Apple is 0 and NStore is 3. Inserting a
	/// member anywhere but the end shifts every later value, and the same holds for DeviceType and
	/// AccountType.
	/// </summary>
	public enum MarketType : int{
		Apple,
		Google,
		TStore,
		NStore,
	}

	public enum DeviceType : int{
		IOS,
		ANDROID,
	}
	
	public enum AccountType : int
	{
		GUEST,
		FACEBOOK,
		SYDEREX,
	}

	public enum ChangeCoolTimeKeyCategoryType : int {
			ITEM_ID = 1,
			EXPIRE_TIME = 2,
			ITEM_ID_ONLY = 3,
		}
	
	/// <summary>
	/// Numbering starts at 1, and Max_CoolDown is 12, one above the last real entry, GainStar at
	/// 11.
	/// </summary>
	public enum CoolDownType : int {
            Sprinkler						= 1,
			GainHeart						= 2,
			EventWildMandrake				= 3,
			CompositeMeterial				= 4,
			Pot_1_Seed						= 5,
			Pot_2_Seed						= 6,
			Pot_3_Seed						= 7,
			Pot_4_Seed						= 8,
			Pot_5_Seed						= 9,
            GainMoney                       = 10,
            GainStar                        = 11,
			Max_CoolDown					= 12
		}

	/// <summary>
	/// Max has no explicit value, so it takes 3, one above Explore.
	/// </summary>
	public enum EventType : int {
			None							= 0,
			CoolTime						= 1,
			Explore							= 2,
			Max
		}
	
	/// <summary>
	/// Parsed with the current culture.
	/// </summary>
	public static readonly DateTime DEFAULT_DATETIME = DateTime.Parse("2000-01-01 00:00:00"); 
	/// <summary>
	/// Parsed the same way as DEFAULT_DATETIME, so both hold midnight at the start of the same day.
	/// </summary>
	public static readonly DateTime DEFAULT_DATE = DateTime.Parse("2000-01-01"); 
	
	/// <summary>
	/// These base and unit values make the cap continuous at the switch-over. At exactly 100 the
	/// lower branch gives 10 + 100/10 = 20, and at 101 the upper branch gives 20 + 1/20 = 20.
	/// </summary>
	public static readonly int DEFAULT_FRIEND_BASE = 10;
	public static readonly int DEFAULT_FRIEND_UPPER_100 = 20;
	/// <summary>
	/// The upper branch reaches this cap at 300 characters, where 20 + 200/20 = 30.
	/// </summary>
	public static readonly int MAX_FRIEND = 30; 
	public static readonly int BONUS_UNIT_BASE = 10;
	public static readonly int BONUS_UNIT_UPPER_100 = 20;
	
	/// <summary>
	/// 72000 seconds is 20 hours.
	/// </summary>
	public static readonly int PRESENT_LIMIT_TIMEPERSECOND = 72000;
	/// <summary>
	/// 0.5 days expressed as 12 hours.
	/// </summary>
	public static readonly double REMOVE_FRIEND_LIMIT_TIMEPERHOUR = 0.5 * 24;
	
	public static readonly int MAX_MATERIAL_COUNT = 99;
	public static readonly int MAX_LIMITED_EXPLORE_ID = 300;
	public static readonly int MAX_UNLIMITED_EXPLORE_ID = 300;
	
	public static readonly int EXPLORE_HELP_REWEARD_MONEY = 10;
	
	public static readonly int EXPLORE_HELP_INTERVAL_HOUR = 6;
	
	public static readonly String facebookCertifyURL = "https://graph.facebook.com/me/?access_token=";

	public static readonly int MAX_INC_SHORT_EVENT_MONEY = 200;
	
	public static readonly int MAX_INC_SHORT_EVENT_STAR = 20;

	public enum ItemType : int {	
		None 	= 0,
		UserData = 1,
		Inventory = 2,
		
		Mandrake_Normal   = 3,
		Mandrake_Rare     = 4,
		Mandrake_Composite	= 5,
		
		Material	=	6,
		Explore		=	7,
		BADGE		=	8,
		Illust		=	9,
		
		/// <summary>
		/// Values from 100 upward are a separate range from the item values 0 to 9.
		/// </summary>
		CoolDown  = 100,
		EVENTSYSTEM = 101,
		FLOWER = 102,
		TUTORIAL = 103,
	    FLOWER_TIME = 104,
	    POT_LEVEL = 105,
	}
	
	/// <summary>
	/// Negative values name exceptions, 0 is success and positive values are failures. The
	/// numbering has gaps, with groups starting at 500, 601 and 1300.
	/// </summary>
	public enum ErrorNumber : int {
		ASP_Exception = -2,
		SQL_Exception = -1,
		Success = 0,
		SQL_Unkown									= 1,
		UnkownFailed								= 2,
		SQL_NotExist_Owner							= 10,
		Invalid_UUID								= 201,
		Invalid_InputParammeter						= 202,
		NotAValidPurchaseToken						= 203,
		InsufficientAmountOfPayment					= 204,
		NotExistAccountFromID						= 500,
		IsExistAccountFromID						= 501,
		NotExistAccountFromUUID						= 502,
		IsExistAccountFromUUID						= 503,
		WrongPassword								= 504,
		WrongMandrakeTableKey						= 505,
		/// <summary>
		/// The sync codes run from 510 to 522 with 516 absent, and two more, 535 and 537, sit later
		/// in the list.
		/// </summary>
		NEED_SYNC									= 510,
		NEED_SYNC_CURRENCY							= 511,
		NEED_SNYC_FLOWERS							= 512,
		NEED_SNYC_MAIL								= 513,
		NEED_SYNC_TUTORIAL							= 514,
		NEED_SYNC_INVENTORY							= 515,
		NEED_SYNC_ILLUST							= 517,
		NEED_SYNC_POD_LEVEL							= 518,
		NEED_SYNC_FRIEND							= 519,
		NEED_SYNC_SHOP								= 520,
		NEED_SYNC_DAILYREWARD						= 521,
		NEED_SYNC_USERPUBLICDATA					= 522,
		SHOP_SAME_VERSION							= 530,
		DAILYREWARD_SAME_VERSION					= 531,
		SAME_NICK									= 532,
		FRIEND_FULL									= 533,
		FRIEND_TARGET_FULL							= 534,
		NEED_SYNC_MATERIAL							= 535,
		INVALID_TABLE_KEY							= 536,
		NEED_SYNC_COOLTIME							= 537,
		NOT_EXIST_REQUEST_FRIEND					= 538,
		NOT_ENOUGH_FRIEND_REMOVE_TIME				= 539,
		INVITED_FRIEND								= 540,
		ALREAY_INVITE_FRIEND						= 541,
		NOT_EXIST_FRIEND							= 542,
		ALREAY_PRESENT								= 543,
		Failed_DELETE_ACCOUNT						= 544,
		Duplicated_Nick_Name						= 545,
		InvalidExplorationID						= 546,
		ExistRunningExplore							= 547,
		NotExistRunningExpore						= 548,
		CannotHelpedExploreFriend					= 549,
		CannotSuccessExplore						= 550,
		AlradyCompletedExplore						= 551,
		NotExistExploreReward						= 552,
		INVALID_REWARD_ITEM							= 553,
		DUPLICATED_SERVICE_SERIAL					= 554,
		INVALID_ILLUST_ID							= 555,
		EXIST_ILLUST								= 556,
		NOT_EXIST_COOLTIME							= 557,
		INVALID_EVENT_INFO							= 558,
		NEED_SYNC_EVENT								= 559,
		DUPLICATED_EVENT_TERM						= 560,
		COUPON_INVALID								= 601,
		COUPON_NOTEXIST_REWARD						= 602,
		COUPON_ALREADY_EXPIRED						= 603,
		COUPON_ALREADY_USED_SAME_EVENT				= 604,
		COUPON_ALREADY_USED							= 605,
		RECOMMAND_FAILED_REGISTER_PUBLIC_SERIAL		= 611,
		RECOMMAND_FAIELD_REGISTER_TARGET_NOT_EXISTS	= 612,
		RECOMMEND_FAIELD_REGISTER_TARGET_ALREADY_RECOMMENDED = 613,
		UnkownException								= 1300,
		WrongRequest_WrongBrower					= 1302,
		/// <summary>
		/// These values fall below 1300, out of step with the surrounding numbers.
		/// </summary>
		WrongRequest_GET							= 1033,
		Failed_IOSPush								= 1034,
		Failed_AndroidPush							= 1035,
		Failed_Regist_Facebook						= 1036,
		INSERT_BLOCK_USER							= 1037,
		REQUEST_FROM_BLOCK_USER						= 1038,
		FAILED_CERTIFY_FACEBOOK						= 1039,
		Failed_Excute_SQL							= 1040
	}
	
	public enum ItemType_1_ItemNumber : int {
		Money	= 1,
		Star = 2,
		Heart = 8
	}
	
	public enum ItemType_2_ItemNumber : int {
		Watering	= 140,
	}
	
	public enum SystemConstants : int {
		 SHOP_VERSION				= 1,
		 ANDROID_ACCESS_TOKEN		= 2,
		 IOS_ACCESS_TOKEN			= 3,
		 DAILYREWARD_VERSION		= 4
	}
	
	/// <summary>
	/// Success is 0 here, as in ErrorNumber, but other values overlap: 1 means Unknown here and
	/// SQL_Unkown there, so a code can only be read together with its enum.
	/// </summary>
	public enum VerifyReceiptErrorCode : int {
		Success 				= 0,
		Unknown					= 1,
		NotExistConfigInfo		= 2,
		InvalidReceiveData		= 3,
		InvalidReceiptData		= 4
	}

	public class Messages
	{
	}
	

	/// <summary>
	/// Friend cap from the number of characters owned, never above MAX_FRIEND (30).
	/// </summary>
	public static int GetMaxFriend(int mandrakeCount) {
		
		// This start value is always replaced by one of the two branches below.
		int maxFriend = DEFAULT_FRIEND_BASE;

		if(mandrakeCount > 100) {
			// For more than 100 characters: 20 plus one for every 20 above 100. For example, 150
			// gives 22 and 300 gives 30.
			maxFriend =	DEFAULT_FRIEND_UPPER_100 + ((mandrakeCount - 100) / BONUS_UNIT_UPPER_100);
		} else {
			// For up to 100 characters: 10 plus one for every 10. For example, 45 gives 14 and 100
			// gives 20. A negative count below -9 lowers the result below 10.
			maxFriend = DEFAULT_FRIEND_BASE + (mandrakeCount / BONUS_UNIT_BASE);
		}
		
		// Counts above 300 exceed the cap. For example, 400 gives 20 + 300/20 = 35, which returns
		// 30. Integer division truncates, so 119 still gives 20.
		if(maxFriend > MAX_FRIEND) return MAX_FRIEND;
		
		return maxFriend;
	
	}
}
