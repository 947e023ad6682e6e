/// <summary>
/// What Main_Control.GoShop is told is missing: the price type of the thing the player could not pay
/// for (1 money, 2 stars, 8 hearts, 140 watering cans).
/// </summary>
public enum eShopType
{
	ST_FERTILIZER = 1,
	ST_TAMHUM = 2,
	ST_STATUS_MEDIC = 8,
	ST_TRAVEL = 140,
}
