/*
 * Moves a house character around inside a box. PlayAction randomizes facing and height and raises
 * set_action. SetActionState carries out the direction picked on its previous call and then picks
 * the next one. While moving, Update keeps the draw depth tied to height and clamps the position.
 * Any edge hit stops the move and raises set_action again.
 */
using UnityEngine;
using System;

using OwlCodeForUnityFramework;
using OwlCodeExtensions;
using OwlDataAssetComponent;
using owCheckServer;
using HutongGames.PlayMaker;
using AppFrame;

public class House_Chara : MonoBehaviour
{
	public float house_size;
	public int mandrake_type;
	public string mandrake_id;
	public string mandrake_voice;
	
	tk2dAnimatedSprite _chr;
	UIWidget _wg;
	
	PlayMakerFSM _pm;
	
	private int chara_state;
	/// <summary>
	/// 0 stop, 1 move_left, 2 move_right; read before being re-rolled, so the first call always
	/// stops because the field starts at 0.
	/// </summary>
	private int chara_move_direct;
	private Vector3 chara_pos;
	
	/// <summary>
	/// True only while a move event is active; Update does nothing otherwise.
	/// </summary>
	private bool update_action;
	
	
	// Use this for initialization
	public void PlayAction ()
	{
		update_action = false;
		
		_chr = GetComponent<tk2dAnimatedSprite>();
		_pm = GetComponent<PlayMakerFSM>();
		_wg = GetComponent<UIWidget>();
		
		SetInitPos();
		_pm.Fsm.Event("set_action");
	}
	
	
	void SetInitPos ()
	{
		// 방향
		if(UnityEngine.Random.Range(0,2) == 0) {
			transform.localScale = new Vector3(1, 1, 1);
		}
		else {
			transform.localScale = new Vector3(-1, 1, 1);
		}
		
		chara_pos = transform.localPosition;
		// Height is kept in 0..80; z is one tenth of it, and depth = 11 - ceil(z), e.g. y 45 gives
		// z 4.5 and depth 6, so lower characters draw above higher ones.
		chara_pos.y = UnityEngine.Random.Range(0,80f);
		chara_pos.z = chara_pos.y * 0.1f;
		
		_wg.depth = 11 - Mathf.CeilToInt(chara_pos.z);
		
		transform.localPosition = chara_pos;
	}
	
	
	void SetActionState ()
	{
		// A float range, so the speed is any value from -10 to 10 and its sign decides up or down.
		float _speed = UnityEngine.Random.Range(-10,10f);
		_pm.Fsm.Variables.GetFsmFloat("wait_time").Value = UnityEngine.Random.Range(1,8f);
		
		switch(chara_move_direct) {
			case 0 :
				_pm.Fsm.Event("move_stop");
				update_action = false;
				break;
			case 1 :
				_pm.Fsm.Variables.GetFsmFloat("UD_speed").Value = _speed;
				_pm.Fsm.Event("move_left");
				update_action = true;
				break;
			case 2 :
				_pm.Fsm.Variables.GetFsmFloat("UD_speed").Value = _speed;
				_pm.Fsm.Event("move_right");
				update_action = true;
				break;
		}
		// Integer Range excludes the upper bound, so this picks 0, 1 or 2.
		chara_move_direct = UnityEngine.Random.Range(0, 3);
	}
	
	
	public void TouchedChara ()
	{
		// A value of "-" means the character has no voice, and only the touch animation plays.
		if(mandrake_voice != "-") {
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_VoiceDot(mandrake_voice);
		}
		GetComponent<PlayMakerFSM>().Fsm.Event("touched_anime");
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		if(update_action) {
			chara_pos = transform.localPosition;
			chara_pos.z = chara_pos.y * 0.1f;
			_wg.depth = 11 - Mathf.CeilToInt(chara_pos.z);
			
			// Horizontal limits are 10 and house_size-20; each check that hits an edge snaps to
			// it, stops moving and raises set_action.
			if(chara_pos.x <= 10) {
				chara_pos.x = 10;
				update_action = false;
				_pm.Fsm.Event("set_action");
			}
			if(chara_pos.x >= house_size-20) {
				chara_pos.x = house_size-20;
				update_action = false;
				_pm.Fsm.Event("set_action");
			}
			
			if(chara_pos.y >= 80) {
				chara_pos.y = 80;
				update_action = false;
				_pm.Fsm.Event("set_action");
			}
			if(chara_pos.y <= 0) {
				chara_pos.y = 0;
				update_action = false;
				_pm.Fsm.Event("set_action");
			}
			
			transform.localPosition = chara_pos;
		}
	}
	
}
