/*
 * Harvests one flower through the server. GetMandrake shows a wait effect and calls HarvestFlower,
 * which reads the flower and pot records. It then decides locally what grows next (normal, rare or
 * id "0") and for how long, and posts everything to ajax_Harvest_v3.aspx. SaveServerComplete
 * stores the returned next timer, pays coins, counts the mandrake, queues discovery notices and
 * reloads the Garden_Flower; Fail_Connect alerts and reloads the old state. While the wait effect
 * is active, a second harvest is blocked.
 */
using UnityEngine;
using OwlCodeExtensions;
using OwlDataAssetComponent;

public class Garden_Harvest : MonoBehaviour 
{
	private int FlowerID;
	private string[] PotCoolTime;

	private GameObject waitFX;
	private Vector3 waitFxPos;

	private string HarvestMandrakeVoice;

	private sceneControl _sceneControl;
	private Main_Control _mainControl;
	private System_Sound _soundControl;

	void Start() 
	{
		this._sceneControl = GameObject.Find( "sceneControl" ).GetComponent< sceneControl >();
		this._mainControl = GameObject.Find( "mainControl" ).GetComponent<Main_Control>();
		this._soundControl = GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>();

		// One wait effect per flower is made here and reused, so GetMandrake requires Start to
		// have run.
		this.waitFX = (GameObject)Instantiate(this._sceneControl.obj_FlowerWaitFx, new Vector3(0, 0, 0), Quaternion.identity);
		this.waitFX.SetActive(false);
	}

	public void GetMandrake(int Flower_id)
	{
		// The active wait effect doubles as an in-flight flag; a second call while the request is
		// pending is ignored.
		if(!this.waitFX.activeSelf)
		{				
			this.FlowerID = Flower_id;
			// Pot_id from the parent Garden_Pot indexes Memory.pot_id to load the pot record. That
			// record is used later for the seed id at index 3 and the pot end time at index 2.
			this.PotCoolTime = msystem.LoadCoolTime(Memory.Instance.pot_id[this.transform.parent.GetComponent<Garden_Pot>().Pot_id]);
			this._soundControl.PlaySE_ID((int)System_Sound.SE_LIST.SE_SEED_COMPLETE);

			this.waitFxPos = this.transform.position;
			this.waitFxPos.y += 100.0f;
			this.waitFxPos.z -= 5;
			this.waitFX.SetActive(true);
			this.waitFX.transform.position = waitFxPos;
			// Hands this flower to the effect's PlayMaker FSM through its FlowerObj variable.
			this.waitFX.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmGameObject("FlowerObj").Value = this.gameObject;

			this.HarvestFlower();
		}
	}

	/// <summary>
	/// Reads mid_1..mid_3 and mid_prob_1..mid_prob_3 from the row for the pot's seed, and lets
	/// ProbCalc2 pick one of the three ids.
	/// </summary>
	int GetNextMandrakeID()
	{
		var result = OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", PotCoolTime[3]);

		string[] mandItems = new string[3]; 
		int[] mandProbs = new int[3]; 
		for(int i = 0; i < 3; i++)
		{
			mandItems[i] = result[0][string.Format("mid_{0}", i + 1)];
			mandProbs[i] = result[0][string.Format("mid_prob_{0}", i + 1)].ToInt(); 
		}

		ProbCalc2 cal = new ProbCalc2(mandItems, mandProbs);
		return cal.GetNext().ToInt();
	}	

	int GetRareMandrakeID(int a_normal_ID)
	{
		var rare_list = OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "parent_id", a_normal_ID.ToString());
		string[] rare_id = new string[rare_list.Count];
		int[] rare_prob = new int[rare_list.Count];

		int count = 0;

		// A rare row with check_rare_id "0" is always a candidate; otherwise it counts only if the
		// mandrake it names has been collected at least once. Returning 0 when none qualify makes
		// the caller fall back to the normal id.
		for(int i = 0; i < rare_list.Count; i++)
		{
			// 아하이존 체크
			if(rare_list[i]["check_rare_id"] == "0")
			{
				rare_id[i] = rare_list[i]["id"];
				rare_prob[i] = rare_list[i]["prob"].ToInt();
				count++;
			}
			
			// 아하이존 체크
			else if(msystem.GetMandCount(1, rare_list[i]["check_rare_id"].ToInt()) > 0)
			{
				rare_id[i] = rare_list[i]["id"];
				rare_prob[i] = rare_list[i]["prob"].ToInt();
				count++;
			}
		}

		if(count > 0)
		{
			ProbCalc2 cal1 = new ProbCalc2(rare_id, rare_prob);
			return cal1.GetNext().ToInt();
		}
		else
		{
			return 0;
		}
	}	

	void HarvestFlower()
	{
		string[] loadFtime = msystem.LoadFlowerTime(FlowerID.ToString());
		
		string url = Memory.Instance.serverUrl + "/ajax_Harvest_v3.aspx";
		System.Collections.Generic.Dictionary<string, string> query = new System.Collections.Generic.Dictionary<string, string>();
		query.Add( "uuid", Memory.Instance.uuid );
		query.Add( "user_key", Memory.Instance.userkey );	
		query.Add( "pod_key", loadFtime[0] );		
		query.Add( "pod_id", this.FlowerID.ToString() );
		query.Add( "harvest_id", loadFtime[3] );	

		// harvest_id, harvest_rare and mandrake_table_type describe the plant being picked now;
		// the next_* fields added below describe the one replacing it.
		query.Add( "harvest_rare", loadFtime[4] );	
		
		query.Add( "harvest_total_count", "1" );	
		query.Add( "mandrake_table_type", loadFtime[4] );	

		// 만드라 음성
		if(loadFtime[3] == "0")
			this.HarvestMandrakeVoice = "null";
		
		else if(loadFtime[4] == "0")
			this.HarvestMandrakeVoice =
					OwlDataAssetManager.Instance.GetDataById("db_mand_list_normal", "voice", loadFtime[3]);

		else if(loadFtime[4] == "1")
			this.HarvestMandrakeVoice = 
					OwlDataAssetManager.Instance.GetDataById("db_mand_list_rare", "voice", loadFtime[3]);

		// 만드라 테이블 키
		if(loadFtime[3] == "0")
		{
			// Id "0" yields no coins and no table key; otherwise the coin value comes from the
			// mandrake's data row.
			query.Add( "mandrake_table_key", "0" );	
			query.Add( "inc_money", "0" );	
		}
		else
		{
			query.Add( "mandrake_table_key", 
			          msystem.GetMandrakeTableKey(loadFtime[4].ToInt(), loadFtime[3].ToInt()) );	
			query.Add( "inc_money", 
			          msystem.GetMandrakeData(loadFtime[4], loadFtime[3])["coin"] );	
		}
		
		query.Add( "inc_heart_exp", "0" );	
		query.Add( "max_heart_exp", "100" );		
	
		int nextMandID = this.GetNextMandrakeID(); // 다음에 나올 만드라 ID
		var getMND = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>>();

		// 다음에 나올 만드라가 각성되어 있으면 레어 만드라 체크
		if(msystem.GetMandMasterCheck(nextMandID))
		{
			// 만드라 레어 확률을 주사위로 결정
			int prob = (int)(OwlDataAssetManager.Instance.GetDataById("db_mand_list_normal", "rare_chance", nextMandID.ToString()).ToSingle() * 100f);
			int randComp = Random.Range(1, 10001); // 1 ~ 10000

			// 레어가 나왔으면
			if(randComp <= prob) 
			{
				// 레어 만드라 ID 체크
				int nextRareMandID = this.GetRareMandrakeID(nextMandID); 
				
				if(nextRareMandID > 0)
				{
					getMND = OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "id", nextRareMandID.ToString());
					query.Add( "next_rare", "1" );	
				}
				else
				{
					getMND = OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "id", nextMandID.ToString());
					query.Add( "next_rare", "0" );	
				}
			}
			
			// 레어가 안나왔으면
			else
			{
				getMND = OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "id", nextMandID.ToString());
				query.Add( "next_rare", "0" );	
			}
		}
		else 
		{
			getMND = OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "id", nextMandID.ToString());
			query.Add( "next_rare", "0" );	
		}		

		// 생성 시간 체크

		int nextMandTime = Random.Range( 
				msystem.SettingLoad("garden_flower_growtime_min").ToInt(), getMND[0]["time"].ToInt() * 60 + 1);
		
		// 화분 기한이 끝난 후 가꾸기를 했으면
		if(((System.DateTime.Parse(this.PotCoolTime[2]) - System.DateTime.Now).TotalSeconds <= 0) 
		   && (this.PotCoolTime[4] == "1"))
		{
			// 설정된 퍼센트를 주사위로 결정
			if( UnityEngine.Random.Range( 0, 10000 ) < msystem.SettingLoad("pot_jobcho_timelimit_prob_1").ToInt() * 100 ) 
			{
				getMND[0]["id"] = "0";
				nextMandTime = UnityEngine.Random.Range( 
						msystem.SettingLoad("pot_jabcho_grow_time_min").ToInt(), msystem.SettingLoad("pot_jabcho_grow_time_max").ToInt() + 1);
			}
		}
		else
		{
			// 설정된 퍼센트를 주사위로 결정
			if( UnityEngine.Random.Range( 0, 10000 ) < msystem.SettingLoad("pot_jobcho_timelimit_prob_2").ToInt() * 100 ) 
			{
				getMND[0]["id"] = "0";
				nextMandTime = UnityEngine.Random.Range( 
						msystem.SettingLoad("pot_jabcho_grow_time_min").ToInt(), msystem.SettingLoad("pot_jabcho_grow_time_max").ToInt() + 1);
			}
		}

		query.Add( "next_id", getMND[0]["id"] );
		query.Add( "next_endTime_scalar", nextMandTime.ToString() );	
		query.Add( "next_seed_type", "0" );

		// Stored timers change only in the success callback, so until then local state keeps the
		// unharvested flower.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured< HarvestResult_v2 >( url, query, SaveServerComplete, Fail_Connect );		
	}

	private void Fail_Connect( int result, string msg )
	{
		this._mainControl.Alert(msystem.TextLoad(38), msystem.TextLoad(3));
				
		// Reloading from local storage, which still holds the unharvested record, shows the flower
		// as grown again so it can be retried.
		this.GetComponent<Garden_Flower>().TouchedEnable = true;
		this.GetComponent<Garden_Flower>().LoadFlower();
		
		this.waitFX.SetActive(false);
	}

	private void SaveServerComplete( HarvestResult_v2 flowerData )
	{
		if( flowerData.is_success == true )
		{				
			// The new end time is now plus next_endTime_scalar seconds, so the local timer starts
			// when the response arrives.
			msystem.SaveFlowerTime(
				flowerData.pod_key.ToString(),
				flowerData.pod_id.ToString(), 
				System.DateTime.Now.AddSeconds(flowerData.next_endTime_scalar).ToString(), 
				flowerData.next_id, 
				flowerData.next_rare, 
				flowerData.next_seed_type,
				flowerData.next_endTime_scalar.ToString() );

			if(flowerData.harvest_id > 0 ) // 만드라일 경우
			{
				msystem.ChangeUserData((int)UserInfoType.COIN, flowerData.inc_money, true);
				msystem.SaveMandrakeCount(flowerData.harvest_rare, flowerData.harvest_id, 1);

				GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo();

				// 풍경모드가 아니라면
				if(Memory.Instance.SetMenu == "menu1")
				{
					this._soundControl.PlaySE_Mandrake(this.HarvestMandrakeVoice);
					GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Mandrake(
							this.gameObject.transform, 
							msystem.LoadMandrakeSpriteName(flowerData.harvest_rare, flowerData.harvest_id));

					// 만드라 각성
					if(flowerData.harvest_rare == 0 
					   && msystem.GetMandCount(flowerData.harvest_rare, flowerData.harvest_id) 
					       == msystem.GetMandrakeData("0", flowerData.harvest_id.ToString())["master_count"].ToInt())
					{
						// Counts are read after SaveMandrakeCount added this harvest. Reaching
						// master_count queues info_type 1 for a normal mandrake, and a count of 1
						// below queues info_type 0. Both are pushed when master_count is 1.
						System.Collections.Generic.Dictionary<string, int> tempStackInfo
							 = new System.Collections.Generic.Dictionary<string, int>();
						tempStackInfo.Add("mand_type", flowerData.harvest_rare);
						tempStackInfo.Add("mand_id", flowerData.harvest_id);
						tempStackInfo.Add("info_type", 1);
						this._mainControl.CheckNewFind.Push(tempStackInfo);
					}
					
					// 새로운 만드라
					if(msystem.GetMandCount(flowerData.harvest_rare, flowerData.harvest_id) == 1)
					{
						System.Collections.Generic.Dictionary<string, int> tempStackInfo
							 = new System.Collections.Generic.Dictionary<string, int>();
						tempStackInfo.Add("mand_type", flowerData.harvest_rare);
						tempStackInfo.Add("mand_id", flowerData.harvest_id);
						tempStackInfo.Add("info_type", 0);
						this._mainControl.CheckNewFind.Push(tempStackInfo);
					}
				}
			}
			else // 설탕을 얻었을경우
			{
				// Harvests with harvest_id 0 pay nothing and only spawn obj_FlowerJabchoFx at the
				// wait effect's offset.
				waitFxPos = this.transform.position;
				waitFxPos.y += 100.0f;
				waitFxPos.z -= 5;
				Instantiate(_sceneControl.obj_FlowerJabchoFx, waitFxPos, Quaternion.identity);
			}

			// Restoring touch, reloading from the newly saved record and hiding the wait effect
			// releases the GetMandrake lock.
			this.GetComponent<Garden_Flower>().TouchedEnable = true;
			this.GetComponent<Garden_Flower>().LoadFlower();
			this.waitFX.SetActive(false);
		}
		else
		{
			// A reply with is_success false is handled exactly like a connection failure.
			this.Fail_Connect(0, "error");			
		}	
	}

	private void SyncFlower()
	{
		// Asks ajax_GetFlowerValue.aspx for this pot's values, keyed by the pod key at index 0 of
		// the flower record.
		string url = Memory.Instance.serverUrl + "/ajax_GetFlowerValue.aspx";
		System.Collections.Generic.Dictionary<string, string> query = new System.Collections.Generic.Dictionary<string, string>();
		
		query.Add( "user_key", Memory.Instance.userkey );
		query.Add( "uuid", Memory.Instance.uuid );
		query.Add( "pod_key", msystem.LoadFlowerTime(this.FlowerID.ToString())[0] );

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured< GetFlowersResult >( url, query, SyncSuccesFlower, Fail_Connect_Sync );
	}

	private void SyncSuccesFlower( GetFlowersResult result )
	{
		string pod_key = result.flower.pod_key.ToString();
		string pod_id = result.flower.podid.ToString();
		int mandrakeid = result.flower.mandrakeid;
		int rare = result.flower.rare;
		int seedtype = result.flower.seedtype;
		int endtime_scalar = result.flower.endtime_scalar;
		string endtime_scalar_origin = result.flower.endtime_scalar_origin.ToString();
		int resttime = result.flower.resttime;
		System.DateTime resultEndTime = System.DateTime.Now.AddSeconds(resttime * -1);

		// Overwrites the local flower record with the server's values, then alerts, reloads the
		// flower and releases the wait-effect lock as the harvest callbacks do.
		msystem.ChangeFlowerTime(pod_key, pod_id, resultEndTime.ToString(), 
		                         endtime_scalar, mandrakeid, rare, seedtype, endtime_scalar_origin);

		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3));		

		this.GetComponent<Garden_Flower>().TouchedEnable = true;
		this.GetComponent<Garden_Flower>().LoadFlower();
		
		this.waitFX.SetActive(false);	
	}
	
	private void Fail_Connect_Sync( int result, string msg )
	{
	}
}
