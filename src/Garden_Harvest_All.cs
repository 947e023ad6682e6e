/*
 * Collects the ready flags of four flower slots and shows one harvest icon when any is set, or the
 * seeding icon when pot_cooltime_end is true. SetCheck only marks changed, so the icon is
 * recomputed in the next Update.
 */
using UnityEngine;

public class Garden_Harvest_All : MonoBehaviour 
{
	public bool pot_cooltime_end = false;
	public bool changed = false;
	public bool[] harvest_check = new bool[4];
	private tk2dBaseSprite harvest_icon;

	// Use this for initialization
	void Start () 
	{
		this.harvest_icon = this.transform.FindChild("Harvest").GetComponent<tk2dBaseSprite>();
	}

	public void SetCheck(int index, bool flag)
	{
		// index must be 0–3; other values throw.
		this.harvest_check[index] = flag;
		this.changed = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(pot_cooltime_end == true)
		{
			this.harvest_icon.gameObject.SetActive(true);
			this.harvest_icon.SetSprite("UI_Pot_Seeding");
		}
		else if(this.changed == true)
		{
			this.harvest_icon.SetSprite("UI_btn_flower_ok");
			this.harvest_icon.gameObject.SetActive(this.CheckHarvest());		
			this.changed = false;
		}
	}

	public bool CheckHarvest()
	{
		for(int i = 0; i < 4; i++)
		{
			if(this.harvest_check[i] == true)
				return true;
		}
		return false;
	}

	void HarvestAllRun(int sel_index)
	{
		// sel_index is 1-based: 1 checks harvest_check[0] and child Flower1. The FSM gets
		// next_wait after a harvest starts, and next_pass when the slot is not ready.
		if(this.harvest_check[sel_index - 1] == true)
		{
			GameObject flower = this.transform.FindChild(string.Format("Flower{0}", sel_index)).gameObject;
			flower.GetComponent<Garden_Harvest>().GetMandrake(flower.GetComponent<Garden_Flower>().Flower_id);
			this.GetComponent<PlayMakerFSM>().Fsm.Event("next_wait");
		}
		else
		{
			this.GetComponent<PlayMakerFSM>().Fsm.Event("next_pass");
		}
	}
}
