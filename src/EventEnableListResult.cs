/*
 * Wraps the EventState list that an event-enable answer carries, in the order received.
 */
using System.Collections.Generic;

public class EventEnableListResult
{
	public List<EventState>		event_state_list;
}
