/// <summary>
/// The shop's categories, as Shop_Store_Main.ShowList takes them: 0 stars, 1 money, 2 watering cans.
/// </summary>
public enum eSelectItemType
{
	CATE_MAND = 0,
	CATE_FERTILIZER = 1,
	CATE_GIFT = 2,
}
