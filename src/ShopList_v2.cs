/*
 * Second shop catalogue shape that adds market_type and product_id, drops idx, and otherwise keeps
 * ShopList's fields.
 */
using System.Collections.Generic;

public class ShopList_v2 {
	
	public string               m_Version;
	/// <summary>
	/// One market_type covers the whole list, while price_ios and price_android sit on each entry.
	/// </summary>
	public int						market_type;
	public List< ShopInfo >		shopInfos;
	
	public class ShopInfo {
		public int					id;
		public	string				icon;
		public	string				description;
		
		public int					get_type;
		public int					get_value;
		public int					price_type;
		public int					price_value;
		
		public string				iap_id;
		public string				product_id;
		
		public int					dc;
		public int					show_new;

        public int                  price_ios;

        public int                  price_android;

        public int					show;


	}
}
