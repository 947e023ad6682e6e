/*
 * Versioned catalogue of shop entries, each carrying get, price, iap_id, display and per-platform
 * price fields.
 */
using System.Collections.Generic;

public class ShopList{

	public string               m_Version;
	public List< ShopInfo >		shopInfos;

	public class ShopInfo {
		/// <summary>
		/// idx is a long separate from the int id; ShopList_v2 has no idx.
		/// </summary>
		public long					idx;
		public int					id;
		public	string				icon;
		public	string				description;
		
		public int					get_type;
		public int					get_value;
		public int					price_type;
		public int					price_value;
		
		public string				iap_id;

		public int					dc;
		public int					show_new;

		public int					price_ios;	//	ios가격
		
		public int					price_android;	//	안드로이드가격

		public int					show;
	}
}
