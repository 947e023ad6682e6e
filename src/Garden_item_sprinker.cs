/*
 * Drives the garden sprinkler: it reads the sprinkler's cool-time record, polls each frame until
 * the stored end time passes, and then starts the ready animation and particles. Touching it when
 * ready sends a reduce-time request to the server. The reply rewrites each listed flower's time
 * and reloads that flower, and on success the cool time is reset and the rain effect plays. When
 * not ready, touching opens the item info panel instead. A second request path, FindNewReduceTime,
 * applies a different setting with type 4. It updates flowers the same way but leaves the
 * sprinkler's cool time alone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

using OwlCodeForUnityFramework;
using OwlCodeExtensions;
using OwlDataAssetComponent;
using owCheckServer;
using AppFrame;

public class Garden_item_sprinker : MonoBehaviour
{
	public ParticleSystem fx_splinker;
	/// <summary>
	/// Filled by Start in pot-major order: Pot j, Flower a lands at index (j-1)*4 + (a-1), so
	/// Pot2/Flower3 is index 6; server pod ids 1..16 index it as podid-1.
	/// </summary>
	public GameObject[] flowerObj = new GameObject[16];
	/// <summary>
	/// Set false when the record is loaded and true once the end time has passed; RainBtnTouch only
	/// sends the request while it is true.
	/// </summary>
	private int totalTime;
	
	private DateTime rainTimeStart;
	private DateTime rainTime;
	private DateTime nTime;
	private TimeSpan cTime;
	
	private bool resetOk = false;
	/// <summary>
	/// True once the ready state has been entered; Update stops polling while it is set, so
	/// start_ani is raised once per cycle.
	/// </summary>
	private bool nowFull = false;
	private tk2dSprite _water;
	private int prevHour;

	// Use this for initialization
	void Start ()
	{
		int i = 0;
		for(int j=1; j<=4; j++) {
			GameObject pot = GameObject.Find(string.Format("Pot{0}",j)).gameObject;
			for(int a=1; a<=4; a++) {
				flowerObj[i] = pot.transform.FindChild(string.Format("Flower{0}",a)).gameObject;
				i++;
			}
		}
		
		nowFull = false;
		fx_splinker.enableEmission = false;
		LoadGardenItem();
	}
	
	
	public void LoadGardenItem ()
	{
		resetOk = false;
		
		// Record fields used here: [1] start time, [2] end time, [3] garden item id, which keys
		// the db_garden_items lookups.
		string[] item = msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.Sprinkler);
		
		if(item == null) {
			
			// With no record yet, the cool time starts for the first sprinkler, garden item 1.
			msystem.ResetCoolTime((int)GlobalConsts.CoolDownType.Sprinkler, 1);
			item = msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.Sprinkler);
		}
		
		rainTimeStart = DateTime.Parse(item[1]);
		rainTime = DateTime.Parse(item[2]);
		
		string _img = OwlDataAssetManager.Instance.GetDataById("db_garden_items", "image", item[3]);
		GetComponent<tk2dBaseSprite>().SetSprite(_img);
		
		ShowRainTime();
	}
	
	
	void ShowRainTime ()
	{
		nTime = DateTime.Now;
		// Negative or zero once the end time has passed, e.g. end 10:00:00 at 10:00:05 gives -5
		// seconds and enters the ready state.
		cTime = rainTime-nTime;
		
		if (cTime.TotalSeconds <= 0) {
			resetOk = true;
			nowFull = true;
			GetComponent<PlayMakerFSM>().Fsm.Event("start_ani");
			fx_splinker.enableEmission = true;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(!nowFull) {
			ShowRainTime();
		}
	}
	
	
	public void RainBtnTouch ()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		
		if(resetOk) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			SetReduceTime();
		}
		else {
			// Field [3] is re-read from storage here, not taken from a cached value, so the panel
			// opens for whichever garden item the record currently holds.
			GameObject.Find("sceneControl").gameObject.GetComponent<sceneControl>().Open_Garden_ItemInfo(gameObject, msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.Sprinkler)[3].ToInt() );
		}
	}
	
	
	public void SetReduceTime ()
	{
		string _url = Memory.Instance.serverUrl + "/ajax_ReduceTime_v2.aspx";
		
		Dictionary<string,string> _data = new Dictionary<string, string>();
		_data.Add("user_key", Memory.Instance.userkey);
		_data.Add("uuid", Memory.Instance.uuid);
		_data.Add("reduce_time", msystem.SettingLoad("garden_item_sprinkler_reduce") );
		_data.Add("type","1");
		
		// regen_time is in minutes and is sent in seconds, e.g. 30 becomes "1800".
		var _next_time = (Convert.ToInt32(OwlDataAssetManager.Instance.GetDataById("db_garden_items", "regen_time", msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.Sprinkler)[3])) * 60).ToString();
		_data.Add("next_sprinkler_time",_next_time);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ReduceTimeResult>(_url, _data, RainTimeAccept, Fail_Connect);
	}
	
	/// <summary>
	/// Clearing nowFull lets Update poll again; if the stored end time is still past, the next
	/// frame raises start_ani and re-enables emission.
	/// </summary>
	private void Fail_Connect(int result, string message)
	{
		GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
		nowFull = false;
	}
	
	
	private void RainTimeAccept (ReduceTimeResult reduce)
	{
		for(int i=0;i<reduce.flowerDatas.Count;i++) {
			string _key = reduce.flowerDatas[i].pod_key.ToString();
			string _podid = reduce.flowerDatas[i].podid.ToString();
			int _mandrakeid = reduce.flowerDatas[i].mandrakeid;
			int _rare = reduce.flowerDatas[i].rare;
			int _seedtype = reduce.flowerDatas[i].seedtype;
			int _end = reduce.flowerDatas[i].endtime_scalar;
			string _end_origin = reduce.flowerDatas[i].endtime_scalar_origin.ToString();
			int _rest = reduce.flowerDatas[i].resttime;
			// The server's remaining seconds are turned into a start time in the past, e.g.
			// resttime 120 gives now minus two minutes.
			DateTime nTime = DateTime.Now.AddSeconds(_rest*-1);
			
			msystem.ChangeFlowerTime(_key, _podid, nTime.ToString(),_end,_mandrakeid,_rare,_seedtype,_end_origin);
			flowerObj[Convert.ToInt32(_podid)-1].GetComponent<Garden_Flower>().LoadFlower();
		}
		
		if(reduce.is_success) {
			ResetCoolTimeData();
		}
		else {
			Fail_Connect(0, "error");
		}
	}
	
	
	void ResetCoolTimeData ()
	{
		// Reloading after the reset picks up the new end time; ShowRainTime may set nowFull there,
		// but the next line clears it and the animation is stopped anyway.
		msystem.ResetCoolTime((int)GlobalConsts.CoolDownType.Sprinkler, msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.Sprinkler)[3].ToInt() );
		LoadGardenItem();
		nowFull = false;
		GetComponent<PlayMakerFSM> ().Fsm.Event ("stop_ani");
		
		fx_splinker.enableEmission = false;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		
		RainFx();
	}
	
	
	void RainFx ()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(10);
		GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Rain();
	}
	
	
	public void FindNewReduceTime ()
	{
		string _url = Memory.Instance.serverUrl + "/ajax_ReduceTime_v2.aspx";
		Dictionary<string,string> _data = new Dictionary<string, string>();
		_data.Add("user_key", Memory.Instance.userkey);
		_data.Add("uuid", Memory.Instance.uuid);
		_data.Add("reduce_time", msystem.SettingLoad("new_mandrake_rain_time") );
		_data.Add("type","4");
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ReduceTimeResult>(_url, _data, FindNewReduceTimeAccept, Fail_Connect_Rain);
	}
	
	private void Fail_Connect_Rain (int result, string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3),0,"");
	}
	
	
	/// <summary>
	/// Same per-flower update as RainTimeAccept, but the sprinkler's cool time is not touched;
	/// success and failure both close the loading overlay.
	/// </summary>
	private void FindNewReduceTimeAccept (ReduceTimeResult reduce)
	{
		for(int i=0;i<reduce.flowerDatas.Count;i++) {
			string _key = reduce.flowerDatas[i].pod_key.ToString();
			string _podid = reduce.flowerDatas[i].podid.ToString();
			int _mandrakeid = reduce.flowerDatas[i].mandrakeid;
			int _rare = reduce.flowerDatas[i].rare;
			int _seedtype = reduce.flowerDatas[i].seedtype;
			int _end = reduce.flowerDatas[i].endtime_scalar;
			string _end_origin = reduce.flowerDatas[i].endtime_scalar_origin.ToString();
			int _rest = reduce.flowerDatas[i].resttime;
			DateTime nTime = DateTime.Now.AddSeconds(_rest*-1);
			
			msystem.ChangeFlowerTime(_key, _podid, nTime.ToString(),_end,_mandrakeid,_rare,_seedtype,_end_origin);
			flowerObj[Convert.ToInt32(_podid)-1].GetComponent<Garden_Flower>().LoadFlower();
		}
		
		if(reduce.is_success) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			RainFx();
		}
		else {
			Fail_Connect_Rain(0, "error");
		}
	}
}
