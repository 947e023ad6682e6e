/*
 * Drives one flower slot under a pot. LoadFlower reads the stored record for Flower_id (end time
 * at index 2, id at 3, table type at 4, total grow seconds at 6), and Update then recomputes the
 * remaining time each frame to choose a growth sprite and countdown badge. When the time runs out
 * it flags its slot on the parent Garden_Harvest_All and stops updating until LoadFlower runs
 * again. Touching a grown flower hands harvesting to Garden_Harvest; otherwise the info window
 * opens.
 */
using UnityEngine;
using System;

public class Garden_Flower : MonoBehaviour
{
	public int Flower_id;
	public int Flower_index;
	public bool TouchedEnable;
	public bool growComplete{get; protected set;}
	public tk2dBaseSprite _time_bg;
	public tk2dBaseSprite _time_show;
	public tk2dTextMesh _time_value;

	private DateTime dTime;
	private DateTime nTime;
	private TimeSpan rTime;

	private Vector3 hide_time = new Vector3(0f, 0f, 0f);
	private Vector3 show_time = new Vector3(1f, 1f, 1f);
	private float growTime = 0f;
	private int nowGrowLevel = 0;
	private string prevSpriteName = string.Empty;
	private string[] loadFtime;
	private tk2dBaseSprite _sprite;
	private string prevTimeshow = string.Empty;

	void Start() 
	{
		this._sprite = this.GetComponent<tk2dBaseSprite>();
		this._time_bg.transform.localScale = this.show_time;
		this._time_bg.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
		this.TouchedEnable = true;
		this.LoadFlower();
	}

	public void LoadFlower()
	{
		loadFtime = msystem.LoadFlowerTime(Flower_id.ToString());
		// This slot's ready flag is cleared first, so the parent's harvest icon drops it until
		// Update sees the new timer expire.
		this.transform.parent.GetComponent<Garden_Harvest_All>().SetCheck(Flower_index, false);

		growComplete = false;
		growTime = Convert.ToSingle(loadFtime[6]);
		nTime = System.DateTime.Now; // now time	
		dTime = System.DateTime.Parse(loadFtime[2]); // end time		

		// An id of "0" hides the countdown badge and later selects the flower_jabcho sprites.
		if(loadFtime[3] != "0")
		{
			rTime = dTime - nTime; // rest time
			if(rTime.TotalHours >= 1)
			{
				this._time_bg.transform.localScale = this.show_time;
				this._time_show.SetSprite("UI_time_h");
			}
			else if(rTime.TotalHours < 1)
			{   
				this._time_bg.transform.localScale = this.show_time;
				this._time_show.SetSprite("UI_time_m");
			}
			else if(rTime.TotalSeconds < 0)
			{
				this._time_bg.transform.localScale = this.hide_time;
			}

			this._time_bg.transform.localScale = this.show_time;
			this._time_bg.SetSprite(string.Format("time_seed_{0}", msystem.GetMandrakeData(loadFtime[4], loadFtime[3])["group"]));
		}

		else
		{
			this._time_bg.transform.localScale = this.hide_time;
		}
		this.ShowFlowerInfo();
	}

	void ShowTimeIcon()
	{
		if(loadFtime[3] != "0")
		{
			if(rTime.TotalHours >= 1)
			{
				// The "#" pattern rounds, so subtracting 0.5 roughly floors: 2.3 h becomes 1.8 and
				// prints "2". The minutes branch adds 0.5 instead, so 12.2 min prints "13".
				// prevTimeshow skips the update until the printed value changes.
				string convertStr = string.Format("{0:#}", rTime.TotalHours - 0.5);	
				if(this.prevTimeshow != convertStr)
				{
					this._time_show.SetSprite("UI_time_h");
					this._time_value.text = convertStr;
					this.prevTimeshow = convertStr;
				}
			}
			else
			{
				string convertStr = string.Format("{0:#}", rTime.TotalMinutes + 0.5);
				if(this.prevTimeshow != convertStr)
				{
					this._time_show.SetSprite("UI_time_m");
					this._time_value.text = convertStr;
					this.prevTimeshow = convertStr;
				}
			}
		}
	}

	void ShowFlowerInfo()
	{
		if(growComplete)
		{
			nowGrowLevel = 4;
		}
		else
		{
			// Maps the elapsed share to levels 0–3. With growTime 400, 250 s left gives 250/400*4
			// = 2.5, floored to 2, so level 1. 50 s left gives level 3, and anything at or above
			// growTime clamps to 0.
			nowGrowLevel = 
				(int)(3f - Mathf.Floor(Mathf.Floor((float)rTime.TotalSeconds) / Mathf.Floor(growTime) * 4f));	

			if(nowGrowLevel < 0)
			{
				nowGrowLevel = 0;
			}
			else if(nowGrowLevel > 4)
			{
				nowGrowLevel = 4;
			}
		}

		if(loadFtime[3] == "0")
		{
			this.ChangeSprite(string.Format("flower_jabcho_{0}", nowGrowLevel));
		}
		else
		{
			this.ChangeSprite(string.Format("flower_{0}_{1}", loadFtime[4], nowGrowLevel));
		}
	}

	void ChangeSprite(string spriteName)
	{
		// SetSprite is called only when the name changes, since ShowFlowerInfo runs every frame.
		if(prevSpriteName != spriteName)
		{
			this._sprite.SetSprite(spriteName);
			this.prevSpriteName = spriteName;
		}
	}

	void Update() 
	{
		if(!growComplete)
		{
			nTime = System.DateTime.Now; // now time
			rTime = dTime - nTime; // rest time
			
			if(rTime.TotalSeconds < 0) // grow complete
			{
				// ShowFlowerInfo runs while rTime is still negative, so -1 s gives 3 - (-1) =
				// level 4. growComplete is set afterwards and freezes Update.
				this.transform.parent.GetComponent<Garden_Harvest_All>().SetCheck(Flower_index, true);
				ShowFlowerInfo();
				
				this._time_bg.transform.localScale = this.hide_time;
				growComplete = true;
			}
			else 
			{
				ShowTimeIcon();
				ShowFlowerInfo();
			}
		}
	}

	public void TouchedFlower()
	{
		GameObject.Find("sceneControl").GetComponent<sceneControl>().CloseAllWin();	

		// TouchedEnable is set back only by Garden_Harvest's callbacks, so taps during the request
		// open the info window instead.
		if(growComplete && this.TouchedEnable == true)
		{
			this.TouchedEnable = false;
			this.GetComponent<Garden_Harvest>().GetMandrake(Flower_id);
		}
		else
		{
			this.ViewFlowerInfo();				
		}		 
	}

	void ViewFlowerInfo()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowEventFocus(
				this.transform.position, 0.0f, 40.0f, -50.0f);			
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_FlowerInfo(this.gameObject, Flower_id);
	}
}
