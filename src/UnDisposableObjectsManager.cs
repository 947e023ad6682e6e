/*
 * Keeps its object alive across scene loads and exposes its HttpRequesterManager and EventManager
 * children and their components as static fields for code such as NetworksUtility.
 */
using UnityEngine;

public class UnDisposableObjectsManager : MonoBehaviour {
	public static GameObject		m_obj_HttpRequester;
	public static GameObject		m_obj_EventManager;
	public static HttpRequester_ForStructure	m_HttpRequester;
	public static EventManager		m_EventManager;
	
	void Awake() {
		DontDestroyOnLoad( transform.gameObject );

		m_obj_HttpRequester = transform.FindChild("HttpRequesterManager").gameObject;
		m_obj_EventManager	= transform.FindChild("EventManager").gameObject;

		m_HttpRequester	= m_obj_HttpRequester.GetComponent<HttpRequester_ForStructure>();
		m_EventManager	= m_obj_EventManager.GetComponent<EventManager>();
	}
}
