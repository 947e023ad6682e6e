/*
 * Asks the server whether an explore is running and shows its countdown. ShowWindow posts uuid and
 * user_key. A result of 0 sets a local finish time and shows the window. NotExistRunningExpore
 * closes it, and every other result or a failed request also closes it. Update redraws the label
 * each second and fires "complete" once the time passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class main_tamhum_check : MonoBehaviour {


	public tk2dTextMesh label_time;

	DateTime Finish_Time;
	TimeSpan Check_Time;
	bool ShowTamhumTime = false;
	int PrevTamhumTime;

	void Start () {

		ShowWindow();
	}

	public void ShowWindow(){


			ShowTamhumTime = false;
				
			string url = Memory.Instance.serverUrl + "/ajax_GetRunningExploreState.aspx";

			Dictionary<string, string> args = new Dictionary<string, string>();
			args.Add("uuid", Memory.Instance.uuid);
			args.Add("user_key", Memory.Instance.userkey);
			
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetRunningExploreResult>(url,args, TamhumState, Fail_LoadState);
	}

	private void Fail_LoadState (int result , string message){
			GetComponent<PlayMakerFSM>().Fsm.Event ("close_win");
	}

	void TamhumState(GetRunningExploreResult result){
		if (result.result == 0)
		{
			// The finish time is measured on the local clock from the seconds the server reports.
			Finish_Time = System.DateTime.Now.AddSeconds (result.left_complete_in_second);

			GetComponent<PlayMakerFSM>().Fsm.Event ("show_win");
			ShowTamhumTime = true;
		}
		else if (result.result == (int)GlobalConsts.ErrorNumber.NotExistRunningExpore)
		{
			
			GetComponent<PlayMakerFSM>().Fsm.Event ("close_win");
		}else{
			Fail_LoadState(0 ,"error");
		}
	}

	void Update(){
		if (ShowTamhumTime) {
			
			Check_Time = Finish_Time - DateTime.Now;

			// Once the time has passed, the flag is cleared so "complete" fires only once.
			if(Check_Time.TotalSeconds < 0){
					GetComponent<PlayMakerFSM>().Fsm.Event ("complete");
					label_time.text = "00:00:00";
					ShowTamhumTime = false;
			}else{
					// The label is rewritten only when the seconds value changes, not on every
					// frame.
					if (PrevTamhumTime != Check_Time.Seconds) {
							label_time.text = string.Format("{0:D2}:{1:D2}:{2:D2}",Check_Time.Hours,Check_Time.Minutes ,Check_Time.Seconds );
							PrevTamhumTime = Check_Time.Seconds;
					}
			}
		}

	}
}
