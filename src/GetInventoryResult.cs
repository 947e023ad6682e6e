/// <summary>
/// One item's id and count, which GetItemDataResult stores through msystem.SetInventory.
/// </summary>
public class GetInventoryResult
{
	public int		item_id;
	public int		item_count;
}
