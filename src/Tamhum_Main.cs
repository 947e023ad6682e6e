/*
 * Shows the area map for trips, after first asking the server whether a trip is already running. A
 * running trip opens the trip scene. If no trip is running, ShowMap lays out one marker per map
 * row, names each marker after its area id, and counts that area's trips whose condition is met.
 * Tapping a marker passes that name to open the area's list.
 */
using UnityEngine;
using OwlDataAssetComponent;
using OwlCodeExtensions;

public class Tamhum_Main : MonoBehaviour {

    /// <summary>
    /// Marker sprites: index 0 when an area has at least one trip whose condition is met, index 1
    /// when it has none.
    /// </summary>
    private static readonly string[] kSignIconImage = new[]
    {
        "UI_Point_Red",
        "UI_Point_Red_off"
    };
	public GameObject area_list; 
	void TouchedArea(GameObject touch_area)
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// The marker's name was set to the area id in ShowMap, so this opens the list for that
		// area.
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Tamhum_List(touch_area.name);
	}

    void complete_GetRunningExploreState(GetRunningExploreResult result)
    {
        // 탐험중이시면 탐험 중 보여줌
        if (result.result == 0)
        {
            //탐험중 탐험 연출 출력
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Tamhum_Gogo (result);
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.NotExistRunningExpore)
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
            ShowMap();
        }
        else
            error_GetRunningExploreState(0, "error");

    }
    /// <summary>
    /// Any failure lets the user retry, which calls ShowWindow again, or cancel, which calls
    /// ConfirmCancel.
    /// </summary>
    void error_GetRunningExploreState(int result, string message)
    {

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(278), msystem.TextLoad(279), gameObject, "ShowWindow", "ConfirmCancel");
    }

	private void ConfirmCancel()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(280), msystem.TextLoad(3), 3, "menu1");
	}

    void Fail_Connect(int result, string message)
    {
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();

        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
    }
    
	public void ShowWindow()
	{
        
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        Veltalor.NetworksUtility.QueryToServer<GetRunningExploreResult>("ajax_GetRunningExploreState.aspx",
            this.complete_GetRunningExploreState,
            this.error_GetRunningExploreState,
            new[] { "uuid", Memory.Instance.uuid, "user_key", Memory.Instance.userkey });
	}

    void ShowMap()
    {
        var pos_world_db = OwlDataAssetManager.Instance.FindData("db_tamhum_map", "get", "1");
        // 지역별로 표시해야할 정보를 가져온다
        for (int i = 0; i < area_list.transform.childCount; i++)
        {
            var current_go = area_list.transform.GetChild(i).gameObject;

            // Markers are matched to rows by child order. Children beyond the last row are hidden
            // and skipped.
            if (i < pos_world_db.Count)
            { current_go.name = pos_world_db[i]["id"]; } //1,2,3
            else
            { 
                current_go.SetActive(false);
                continue;
            }
            //border가 1024기준과 2048기준이 다르므로 2배곱하여 업데이트를 맞춰준다
            current_go.transform.localPosition = new Vector3(pos_world_db[i]["pos_x"].ToSingle() * 2, pos_world_db[i]["pos_y"].ToSingle() * 2, -10);
            //지역별로 exact한 갯수를 체크한다
            var area_tamhum_db = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "area_id", pos_world_db[i]["id"]);
            var count = 0;
            for (int j = 0; j < area_tamhum_db.Count; j++)
            {
                if (msystem.CheckJoGun(area_tamhum_db[j]))
                    count++;
            }

            // Both the marker icon and the count come from the number of trips in the area that
            // pass CheckJoGun.
            current_go.GetComponent<tk2dSprite>().SetSprite(count == 0 ? kSignIconImage[1] : kSignIconImage[0]);
            current_go.transform.FindChild("count").GetComponent<tk2dTextMesh>().text = count.ToString();
            current_go.transform.FindChild("Area_Name").transform.FindChild("Name").GetComponent<SysFontText>().Text = pos_world_db[i]["area_name"];

        }

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

}
