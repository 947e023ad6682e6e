/*
 * Shows rotating tips from the tip table rows of one type, with the PlayMaker FSM driving the
 * timing. Each shown tip sets the FSM's "wait" to that row's time and sends "next". Type "2" shows
 * a random tip with a "[TIP] " prefix. Other types go through the rows in order, wrapping at the
 * end, and play the row's voice clip when one is listed.
 */
using UnityEngine;
using System.Collections.Generic;

using OwlDataAssetComponent;
using OwlCodeExtensions;

public class tip_script : MonoBehaviour
{
	public AudioClip[] voice_tip = new AudioClip[0];
	public string Tip_Type ;
	private int tip_count = 0;
	private Dictionary<int, Dictionary<string, string>> getTip = new Dictionary<int, Dictionary<string, string>>();
	// Use this for initialization
	void Start ()
    {
        getTip = OwlDataAssetManager.Instance.FindData("db_tip", "type", Tip_Type);
		
		GetComponent<PlayMakerFSM>().FsmVariables.GetFsmFloat("wait").Value = getTip[tip_count]["time"].ToSingle();

		string put_text = string.Empty;
		if (Tip_Type == "2")
			put_text = "[TIP] " + getTip[UnityEngine.Random.Range(0,getTip.Count)]["tip"];
		else
			put_text = getTip[tip_count]["tip"];
        GetComponent<SysFontText>().Text = put_text.Replace("/n", System.Environment.NewLine);

		GetComponent<PlayMakerFSM>().Fsm.Event("next");
	}
	public void ShowTip ()
	{
		// Wraps back to the first tip after the last one.
		if (tip_count >= getTip.Count)
			tip_count = 0;
		GetComponent<PlayMakerFSM>().FsmVariables.GetFsmFloat("wait").Value = getTip[tip_count]["time"].ToSingle();

		string put_text = string.Empty;
		if (Tip_Type == "2")
			put_text = "[TIP] " + getTip[UnityEngine.Random.Range(0,getTip.Count)]["tip"];
		else
		{
			put_text = getTip[tip_count]["tip"];
			if (getTip[tip_count]["voice"] != "-")
			{
				// The row's "voice" value is used as an index into voice_tip. The clip then plays
				// at the sound-effect volume.
				int soundPlayerNum = SoundManager.GetSingleton().PlayClip(voice_tip[getTip[tip_count]["voice"].ToInt()], false);
				SoundManager.GetSingleton().SetVolume(soundPlayerNum,Memory.Instance.VolumeSE);
			}
			// Only sequential types advance tip_count. The random type never moves it.
			tip_count = tip_count + 1;

		}

        GetComponent<SysFontText>().Text = put_text.Replace("/n", System.Environment.NewLine);

		GetComponent<PlayMakerFSM>().Fsm.Event("next");
    }
	
	void ShowNext ()
	{
		// Hands control back to the FSM through the "start_voice" event.
		GetComponent<PlayMakerFSM>().Fsm.Event("start_voice");
	}
}
