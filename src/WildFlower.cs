/// <summary>
/// Per-slot WildFlower record holding gauge values, two int times and a state stored as short.
/// </summary>
public class WildFlower {

	public enum State {
		Disable					= 0,
		Empty					= 1,
		Exist					= 2,
		RequestedHelping		= 3,
	}
	
	public long				wild_flower_key;
	public int				seed_id;
	public short			slot;

	public short 			need_min_gauge;
	public short			bonus_from_mandrake;
	public short			bonus_from_illust;

	public short			current_gauge;
	public short			max_gauge;

	public int				expire;
	public int				next_start;

	/// <summary>
	/// Stored as short, not State, so cast before comparing, for example (State)state ==
	/// State.Exist when state is 2.
	/// </summary>
	public short			state;

	public int				acquired_mandrake_id;
	public int				acquired_rare;
}
