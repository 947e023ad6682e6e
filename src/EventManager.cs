/*
 * Keeps the server's active events split into seed (cooldown) events and exploration events.
 * GetEventListFromServer requests the list. On success, Deploy clears both lists and refills them
 * by event_type, while a failed request leaves the previous lists unchanged. Callers can then
 * check whether an id has an event, get its key, or remove an event by key.
 */
using UnityEngine;
using Veltalor;
using System;

public class EventManager : MonoBehaviour {
	public enum TYPE {
		Seed,
		Explore
	}

	public System.Collections.Generic.List<EventState> m_list_evtstate_Seed = new System.Collections.Generic.List<EventState>();
	public System.Collections.Generic.List<EventState> m_list_evtstate_Explore = new System.Collections.Generic.List<EventState>();

	public void GetEventListFromServer() {
		NetworksUtility.QueryToServer<EventEnableListResult>(
			"ajax_GetEventEnableList.aspx",
			delegate (EventEnableListResult arg_Result) {
				Deploy( arg_Result.event_state_list );
			},
			delegate (int arg_Result, string arg_Msg) {
			},
			"user_key", Memory.Instance.userkey,
			"uuid", Memory.Instance.uuid );
	}

	public bool IsItEventSeed(int arg_ID) {
		for(int n=0;n<m_list_evtstate_Seed.Count;n++) {
			if( m_list_evtstate_Seed[n].excute_id == arg_ID ) {
				return true;
			}
		}
		return false;
	}
	public bool IsItEnabledExploration(int arg_ID) {
		for(int n=0;n<m_list_evtstate_Explore.Count;n++) {
			if( m_list_evtstate_Explore[n].excute_id == arg_ID ) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Returns the key of the first seed event whose excute_id matches, or 0 when none does.
	/// </summary>
	public int GetEventKey_Seed(int arg_ID) {
		for(int n=0;n<m_list_evtstate_Seed.Count;n++) {
			if( m_list_evtstate_Seed[n].excute_id == arg_ID ) {
				return m_list_evtstate_Seed[n].event_key;
			}
		}
		return 0;
	}
	public int GetEventKey_Explore(int arg_ID) {
		for(int n=0;n<m_list_evtstate_Explore.Count;n++) {
			if( m_list_evtstate_Explore[n].excute_id == arg_ID ) {
				return m_list_evtstate_Explore[n].event_key;
			}
		}
		return 0;
	}


	/// <summary>
	/// Any type other than Seed selects the explore list. Only the first event with that key is
	/// removed, and an unknown key changes nothing.
	/// </summary>
	public void RemoveEvent(TYPE arg_Type, int arg_EventKey) {
		System.Collections.Generic.List<EventState>	evtState;
		if(arg_Type == TYPE.Seed) {
			evtState = m_list_evtstate_Seed;
		}
		else {
			evtState = m_list_evtstate_Explore;
		}

		for(int n=0;n<evtState.Count;n++) {
			if( evtState[n].event_key == arg_EventKey ) {
				evtState.RemoveAt(n);
				break;
			}
		}
	}

	private void Deploy(System.Collections.Generic.List<EventState> arg_EventStateList) {
		m_list_evtstate_Seed.Clear();
		m_list_evtstate_Explore.Clear();

		DebuggingUtility.Log( "Count of events => " + arg_EventStateList.Count );
		for(int i=0;i<arg_EventStateList.Count;i++) {
			switch( arg_EventStateList[i].event_type ) {
			// Cooldown events go to the seed list; other types are logged but kept in neither
			// list.
			case (short)GlobalConsts.EventType.CoolTime:
				m_list_evtstate_Seed.Add( arg_EventStateList[i] );
				break;
			case (short)GlobalConsts.EventType.Explore:
				m_list_evtstate_Explore.Add( arg_EventStateList[i] );
				break;
			}

			DebuggingUtility.Log( "Event info",
			                            "Name => " + arg_EventStateList[i].name,
			                            "Type => " + arg_EventStateList[i].event_type,
			                            "ID   => " + arg_EventStateList[i].excute_id,
			                            "EventKey ==> " + arg_EventStateList[i].event_key
			                            );
		}
	}
	
}
