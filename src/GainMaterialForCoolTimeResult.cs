/// <summary>
/// A plain holder of integer result fields, with no logic of its own.
/// </summary>
public class GainMaterialForCoolTimeResult
{
	public int		result;
	public int		material_id;
	public int		material_count;
	public int		endtime;
	public int		money;
	public int		star;
	public int		item_id;
	public int		item_count;
}
