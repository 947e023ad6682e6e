/// <summary>
/// Holds a mandrake composite answer: result, composite id, money, stars, and up to three materials
/// used, each with its count.
/// </summary>
public class CompositeMandrakeResult
{
	public int		result;
	public int		mandrake_composite_id;
	public int		money;
	public int		star;

	public int		use1_material_id;
	public int		use1_material_count;
	public int		use2_material_id;
	public int		use2_material_count;
	public int		use3_material_id;
	public int		use3_material_count;
}
