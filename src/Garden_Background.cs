/*
 * Picks the garden's day or night look from the server hour. Inside [day_start_time,
 * night_start_time) it shows the day sprite with sunshine; otherwise it shows the night sprite
 * with flying bugs. It also picks the matching main BGM id.
 */
using UnityEngine;
using OwlCodeExtensions;

public class Garden_Background : MonoBehaviour 
{
	public GameObject Fx_Garden_Sunshine;
	public GameObject Fx_Garden_BugFly;
	public tk2dBaseSprite obj_bg = null;

	void Start() 
	{
		this.ChangeBackground();
	}

	public void ChangeBackground()
	{
		// The range is half-open: with settings 6 and 18, hour 17 counts as day and hour 18 as
		// night.
		if(msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour 
		   && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt())
		{ // 낮 BGM
			Memory.Instance.MainBGM_Play_ID = (int)Main_Sound.MainBGM_list.Sub_bgm_0;
			this.obj_bg.SetSprite("Garden_BG_0");
			this.Fx_Garden_Sunshine.SetActive(true);
			this.Fx_Garden_BugFly.SetActive(false);
		}
		else 
		{   
			Memory.Instance.MainBGM_Play_ID = (int)Main_Sound.MainBGM_list.Sub_bgm_5;			
			this.obj_bg.SetSprite("Garden_BG_1");
			this.Fx_Garden_Sunshine.SetActive(false);
			this.Fx_Garden_BugFly.SetActive(true);
		}

		// The BGM is restarted only when the chosen id differs from MainBGM_Prev.
		if(Memory.Instance.MainBGM_Prev != Memory.Instance.MainBGM_Play_ID)
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_Main(Memory.Instance.MainBGM_Play_ID);
	}

}
