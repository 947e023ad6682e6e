/*
 * Plays a gacha effect, then reports back: ShowFxGacha stores the target, message and arguments
 * and schedules FxEnd, which wait_time seconds later removes the effect and sends the message to
 * the target, with no receiver required.
 */
using System.Collections.Generic;
using UnityEngine;

public class fx_gacha_wait : MonoBehaviour {
	public float wait_time = 2f;

	private GameObject get_target;
	private List<string> get_arg;
	private string get_msg;

	// type "1" or "2" picks the animation through the FSM event "gacha_<type>".
	public void ShowFxGacha(string type, GameObject a_target, List<string> a_arg, string a_msg) {
		get_target = a_target;
		get_arg = a_arg;
		get_msg = a_msg;
		GetComponent<PlayMakerFSM>().Fsm.Event("gacha_" + type);
		Invoke("FxEnd", wait_time);
	}

	void FxEnd() {
		Destroy(gameObject);
		get_target.SendMessage(get_msg, get_arg, SendMessageOptions.DontRequireReceiver);
	}
}
