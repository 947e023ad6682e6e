/// <summary>
/// Plain record of one event's key, type, repeat flag, name and two left_enable times.
/// </summary>
public class EventState
{
	public int 			event_key;
	public short 		event_type;
	
	public int 			excute_id;
	public bool 		is_repeat;

	public string 		name;
	
	public int 		left_enable_start_time;
	public int			left_enable_end_time;
}
