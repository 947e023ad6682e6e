/*
 * Spawns visual effects at given positions. Most effects are instantiated fresh from prefabs
 * assigned to the public fields. Harvest dust and the mandrake pop-up instead come from a fixed
 * pool of 16 pairs, built in Start and reused in turn. Fx_Mandrake draws its sprite from the
 * collection that assetbundleControl stores in Memory, so that bundle must already be loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class effectControl : MonoBehaviour {
	public GameObject Fx_IconCoin;
	public GameObject Fx_IconStar;
	public GameObject Fx_mandrake_get;
	public GameObject Fx_SprinklerRain;
	public GameObject Fx_WaterCan;
	public GameObject Fx_HarvestDust;
	public GameObject Fx_GachaWait;

	private GameObject _fx_mandrake;


	private EffectPool m_EffectPool = new EffectPool ();

	void Start () {
		m_EffectPool.Load (Fx_HarvestDust, Fx_mandrake_get);
	}

	/// <summary>
	/// a_type 0 spawns a coin, 1 spawns a star, and any other value spawns nothing.
	/// </summary>
	public void Fx_Money(Vector3 gen_pos,int a_type){
			if(a_type ==0){
					Instantiate(Fx_IconCoin ,gen_pos ,Quaternion.identity);
			}else if(a_type ==1){
					Instantiate(Fx_IconStar ,gen_pos ,Quaternion.identity);
			}
	}

public void Fx_Dust (Vector3 gen_pos)
{
					Instantiate (Fx_HarvestDust, gen_pos, Quaternion.identity);
}



	public void Fx_Mandrake(Transform pos_transform , string sprite_name){
				
				// The slot advances before it is read, so the first call uses slot 1 and slot 0
				// comes back on the 16th call.
				m_EffectPool.Prepare ();

				// The effect is placed 200 units toward negative z from the target.
				Vector3 pos_created = pos_transform.position + new Vector3 (0, 0, -200);

				GameObject _fx_ps_dust= m_EffectPool.GetObject_Dust();
				GameObject _fx_mandrake = m_EffectPool.GetObject_Mandrake();

				tk2dSpriteCollectionData tmp_col = Memory.Instance.Asset_mand_fx_asset_col as tk2dSpriteCollectionData;

				_fx_ps_dust.transform.position = pos_created;
				// The emitter was switched off in Load, so this gives a single burst at the new
				// position.
				_fx_ps_dust.particleEmitter.Emit();

				if(_fx_mandrake != null){
						_fx_mandrake.SetActive(true);
						// Scale starts at zero, and the "harvest" event then drives the pop-up on
						// the object's PlayMakerFSM.
						_fx_mandrake.transform.localScale = new Vector3(0,0,1);
						_fx_mandrake.transform.position = pos_created;
						_fx_mandrake.GetComponent<tk2dSprite> ().SetSprite (tmp_col, sprite_name);
						_fx_mandrake.GetComponent<PlayMakerFSM> ().Fsm.Event ("harvest");
				}else{
						Debug.Log("Nani suru?");
				}
	}

public void Fx_Rain(){
		Instantiate (Fx_SprinklerRain, new Vector3 (0, 500, -80), Quaternion.identity);
}

public void Fx_WaterCanUse(Transform pos_transform , float pos_up){
				Vector3 pos_created = pos_transform.position;
			// The can is raised 20 units, and pos_up moves it toward negative z.
			pos_created.y += 20;
			pos_created.z -= pos_up;

			GameObject tmp_watercan = Instantiate (Fx_WaterCan, pos_created, Quaternion.identity) as GameObject;
			tmp_watercan.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	public void Fx_GachaWaitShow(string type , GameObject a_target , List<string> a_arg , string a_msg){
			GameObject tmp_FxGachawait = Instantiate(Fx_GachaWait ,new Vector3(0,0,-30),Quaternion.identity) as GameObject;
			tmp_FxGachawait.GetComponent<fx_gacha_wait> ().ShowFxGacha(type , a_target , a_arg , a_msg);
	}

	/// <summary>
	/// Holds paired dust and mandrake clones at matching indices. A caller must run Prepare and
	/// then both getters to use one pair.
	/// </summary>
	private class EffectPool
	{
		public void Load(GameObject m_arg_prefab_Dust,GameObject m_arg_prefab_Madrake){
			for(int i=0;i<MAX_EFFECT;i++){
				Veltalor.DebuggingUtility.Log("Load Effect",i.ToString());
					GameObject _clone_ps_dust = (GameObject)Instantiate (m_arg_prefab_Dust,new Vector3(0,0,0),Quaternion.identity);
					GameObject _clone_ps_mandrake = (GameObject)Instantiate (m_arg_prefab_Madrake, new Vector3 (0, 0, 0), Quaternion.identity);

					// Turning off autodestruct keeps the dust clone alive after emitting, so it
					// can be reused.
					_clone_ps_dust.GetComponent<ParticleAnimator>().autodestruct = false;
					_clone_ps_dust.particleEmitter.emit = false;
					m_list_effect_Dust.Add(_clone_ps_dust);
					m_list_effect_Mandrake.Add (_clone_ps_mandrake);
			}
		}
		public void Prepare(){
			// The counter cycles from 0 to 15. For example, 15 becomes 16 and resets to 0.
			m_Counter++;
			if(m_Counter>=MAX_EFFECT){
				m_Counter=0;
			}
			Veltalor.DebuggingUtility.Log("Counter" , m_Counter.ToString());
		}

		public GameObject GetObject_Dust(){

			// Index access fails if Load has not filled the lists yet.
			return m_list_effect_Dust[m_Counter];
		}

		public GameObject GetObject_Mandrake(){

			return m_list_effect_Mandrake[m_Counter];
		}

		private List<GameObject> m_list_effect_Dust = new List<GameObject>();
		private List<GameObject> m_list_effect_Mandrake = new List<GameObject>();

		private int m_Counter;

		private const int MAX_EFFECT = 16;
	}

}
