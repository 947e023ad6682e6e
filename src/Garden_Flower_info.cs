/*
 * Runs the flower info popup. ShowFlowerInfo caches the popup's components, reads the flower
 * record, watering-pot count and WateringTime setting, fills the title and fires the PlayMaker
 * "show_win" event; it also hands the flower object to Garden_UseWater. Only while showWin is set
 * does Update refresh a progress bar, the remaining-time text and the waterings needed. Once the
 * end time passes, the popup closes itself.
 */
using UnityEngine;
using System;
using OwlCodeExtensions;
using OwlDataAssetComponent;

public class Garden_Flower_info : MonoBehaviour 
{
	public int Flower_id;

	private DateTime nTime;
	private DateTime dTime;
	private TimeSpan rTime;

	private string[] loadFtime;
	private float tTime = 0f;

	public GameObject Object_titleTxt;
	public GameObject Object_timebar;
	public GameObject Object_timeTxt;
	private tk2dSlicedSprite _gagebar;
	private SysFontText _timeTxt;
	public bool showWin = false;
	private string prevTime = string.Empty;

	public GameObject Object_have_watercount;
	public GameObject Object_need_watercount;
	public GameObject Object_need_label;
	private tk2dTextMesh _need_watercount;
	private SysFontText _need_label;

	public int WaterNeedCount = 0;
	private int WaterHaveCount = 0;
	private double water_time = 0;
	private string get_need_label_text = string.Empty;

	public GameObject[] hide_panel = new GameObject[3];
	public GameObject jabcho_flower1;
	public GameObject jabcho_flower2;

	public void ShowFlowerInfo(GameObject get_flower, int flowerid) 
	{
		this.GetComponent<Garden_UseWater>().Object_flower = get_flower;
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID((int)System_Sound.SE_LIST.SE_POPUP_OPEN);

		this.Flower_id = flowerid;
		this.showWin = true;
		this._gagebar = this.Object_timebar.GetComponent<tk2dSlicedSprite>();
		this._timeTxt = this.Object_timeTxt.GetComponent<SysFontText>();
		this._need_watercount = this.Object_need_watercount.GetComponent<tk2dTextMesh>();
		this._need_label = this.Object_need_label.GetComponent<SysFontText>();
		this.get_need_label_text = msystem.TextLoad(76);
		this.water_time = msystem.SettingLoad("WateringTime").ToDouble();
		this.WaterHaveCount = msystem.GetItemHaveCount(Memory.Instance.WateringPotItemID); 

		loadFtime = msystem.LoadFlowerTime(Flower_id.ToString());
		dTime = System.DateTime.Parse(loadFtime[2]);
		rTime = dTime - nTime;
		tTime = loadFtime[6].ToSingle();

		this.Object_have_watercount.GetComponent<tk2dTextMesh>().text = this.WaterHaveCount.ToString();

		// Id "0" uses fixed flower_jabcho sprites and text 91. Otherwise the title is the
		// seed-list name for the mandrake's group.
		if(loadFtime[3] == "0")
		{
			this.jabcho_flower1.GetComponent<tk2dBaseSprite>().SetSprite("flower_jabcho_0");
			this.jabcho_flower2.GetComponent<tk2dBaseSprite>().SetSprite("flower_jabcho_4");
			this.Object_titleTxt.GetComponent<SysFontText>().Text = msystem.TextLoad(91);
		}
		else
		{
			this.Object_titleTxt.GetComponent<SysFontText>().Text 
				= OwlDataAssetManager.Instance.FindData( "db_seed_list", 
				                         "item_id", 
				                         msystem.GetMandrakeData(this.loadFtime[4], this.loadFtime[3])["group"] )[0]["name"];        
		}

		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");			
	}

	public void CloseWin()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseEventFocus();
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID((int)System_Sound.SE_LIST.SE_POPUP_CLOSE);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void Update() 
	{
		if(this.showWin == true)
		{
			nTime = System.DateTime.Now; // now time
			rTime = dTime - nTime; // rest time
			
			if(rTime.TotalSeconds <= 0) // grow complete
			{
				// showWin is cleared before CloseWin, so this branch runs only once per opening.
				this._timeTxt.Text = "0day 00:00:00";
				this.prevTime = string.Empty;
				this.showWin = false;
				GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID((int)System_Sound.SE_LIST.SE_POPUP_CLOSE);				

				this.CloseWin();
			}
			else
			{
				float maxWidth = 450;
				float minWidth = 20;
				// The bar grows as time passes. With tTime 600 and 300 s left, restWidth is 225
				// and the bar is 450 - 225 = 225 wide; the result is clamped to 20–450.
				int restWidth = (int)(System.Math.Floor(rTime.TotalSeconds) / tTime * maxWidth);
				int timebarWidth = (int)maxWidth - restWidth;
				if(timebarWidth < minWidth) timebarWidth = (int)minWidth;
				else if(timebarWidth > maxWidth) timebarWidth = (int)maxWidth;
				
				this._gagebar.dimensions = new Vector2(timebarWidth, 20);

				// Text work is done only when the seconds field changes, about once a second
				// rather than every frame.
				if(this.prevTime != string.Format("{0:d2}", rTime.Seconds))
				{
					// Waterings needed rounds up: 25 minutes left with WateringTime 10 gives 3.
					// The label is then formatted with 3 * 10 = 30.
					this.WaterNeedCount = (int)( Math.Ceiling( rTime.TotalMinutes / this.water_time ) * 1.0 );
					this._need_watercount.text = this.WaterNeedCount.ToString();
					this._need_label.Text = string.Format(this.get_need_label_text, this.WaterNeedCount * this.water_time);
					this._timeTxt.Text = string.Format("{0}day {1:d2}:{2:d2}:{3:d2}", rTime.Days, rTime.Hours, rTime.Minutes, rTime.Seconds);
					this.prevTime = string.Format("{0:d2}", rTime.Seconds);
				}
			}
		}
	}
}
