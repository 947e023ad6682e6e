/// <summary>
/// Holds the result, the material used and gained with counts, money and stars.
/// </summary>
public class AcquireMaterialForMaterialResult
{
	public int		result;
	public int		use_material_id;
	public int		use_material_count;
	public int		material_id;
	public int		material_count;
	public int		money;
	public int		star;
}
