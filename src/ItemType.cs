/// <summary>
/// What a purchase pays with or gives: an index of msystem.LoadUserData (1 money, 2 stars, 8 hearts)
/// or the watering can's item id.
/// </summary>
public enum ItemType
{
	WATERINGCAN = 140,
}
