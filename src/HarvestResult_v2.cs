/// <summary>
/// The harvested mandrake (harvest_id 0 for a weed) and the next flower of the same pot slot.
/// </summary>
public class HarvestResult_v2
{
	public bool		is_success;

	public long		pod_key;
	public int		pod_id;

	public int		harvest_id;
	public int		harvest_rare;
	public int		inc_money;

	public int		next_id;
	public int		next_rare;
	public int		next_seed_type;
	public int		next_endTime_scalar;
}
