/*
 * Drives the bottom menu bar of the main screen. On start it marks "menu1" as the current menu,
 * plays the camera's "screen_in" transition and runs a content version check. Every button touch
 * goes through ShowMainMenu, using the button's name as the menu key. A switch to a different menu
 * first tears down the current screen: it stops effects, closes windows and destroys asset
 * bundles. It then opens the chosen screen and stores the key in Memory.Instance.SetMenu, which
 * the next switch compares against.
 */
using UnityEngine;

public partial class Menu_Bottom : MonoBehaviour
{
    /// <summary>
    /// Cached in Start and used by every case of ShowMainMenu, so ShowMainMenu must not run before
    /// Start has set it.
    /// </summary>
    GameObject MainCamera;

    void Start()
    {
        // Marking "menu1" current here means a touch on the menu1 button right after start is
        // ignored by the equality guard in ShowMainMenu.
        Memory.Instance.SetMenu = "menu1";

        MainCamera = Camera.main.gameObject;
        MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event("screen_in");

        CheckContentVersion();
    }

    void CheckContentVersion()
    {
        // The URL is "{serverUrl_Resource}/{AssetBundlesFolder}/Android/". It is checked against
        // the locally stored "Version_contents" setting, and CheckVersionEnd receives the result.
        GetComponent<VersionChecker>().IsAvailableConVersion(string.Format("{0}/{1}/Android/", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder), msystem.SettingLoad("Version_contents"), CheckVersionEnd);
    }

    void ShowUpdateAlert()
    {
        // Text 260 with title 3, and the scene name "1_update", which is the same scene the
        // "title" case loads.
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(260), msystem.TextLoad(3), 1, "1_update");
    }

    void TouchedBtn(GameObject arg_Btn)
    {
        // The button's GameObject name is the menu key, so buttons must be named exactly like the
        // case labels, such as "menu1" or "exit".
        ShowMainMenu(arg_Btn.name);
    }

    public void ShowMainMenu(string menu)
    {
        // Touching the menu that is already current does nothing at all: no sound, no version
        // check and no teardown.
        if(menu != Memory.Instance.SetMenu)
        {
            // Leaving menu4, which switches to BGM track 1, restores the stored main track. This
            // check must run before SetMenu is overwritten at the end.
            if (Memory.Instance.SetMenu == "menu4")
            {
                GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_Main(Memory.Instance.MainBGM_Play_ID);
            }
            msystem.LoadUUID();
            CheckContentVersion();

            GameObject[] tmp_mandrakeFX = GameObject.FindGameObjectsWithTag("mandrakeFx");
            for(int i = 0; i < tmp_mandrakeFX.Length; i++)
            {
                tmp_mandrakeFX[i].SetActive(false);
            }
            
            GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
            
            sceneControl _sceneControl = GameObject.Find("sceneControl").GetComponent<sceneControl>();
            assetbundleControl _assetbundleControl = GameObject.Find("sceneControl").GetComponent<assetbundleControl>();
            // Windows are closed and bundles destroyed before the switch, so the new screen's
            // bundles (SetAssetBundleFx, SetAssetBundleFriendIllust) are loaded after the old ones
            // are gone.
            _sceneControl.CloseAllWin();
            _assetbundleControl.GetComponent<assetbundleControl>().DestroyAssetBundle();

            // There is no default case. An unrecognised name still gets the full teardown and is
            // then stored as the current menu.
            switch (menu)
            {
                case "menu1":
                    // menu1 is the only case that sends "screen_in"; every other screen case sends
                    // "screen_out".
                    MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event("screen_in");
                    
                    _sceneControl.CheckDailyReward();
                    _assetbundleControl.SetAssetBundleFx();
                    
                    _sceneControl.CheckDayNight();
                    _sceneControl.CheckGardenTamhum();

                    GameObject.Find("main_top").GetComponent<Menu_Top>().MainCheckMail();
                    break;

                case "menu2":
                    _assetbundleControl.SetAssetBundleFx();
                    MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event("screen_out");
                    _sceneControl.Open_Combine_Main();
                    break;

                case "menu3":
                    MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event("screen_out");
                    _sceneControl.Open_Tamhum_Main();
                    break;

                case "menu4":
                    MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event("screen_out");
                    GameObject.Find("soundControl").GetComponent<System_Sound>().PlayBGM_Main(1);
                    _sceneControl.Open_House_Main();
                    break;

                case "menu5":
                    MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event("screen_out");

                    _assetbundleControl.SetAssetBundleFriendIllust();
                    // A stored 0 means tutorial 19 has not finished. GetTutorialEnd is passed by
                    // name as the callback and writes 1, so the tutorial starts only once.
                    if ((int)Storage.Load("TUTO_ID_19")== 0)
                    {
                        GameObject.Find("mainControl").GetComponent<Main_Control>().Tutorial(19, gameObject, "GetTutorialEnd", 30);
                    }
                    break;

                case "menu6":
                    MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event("screen_out");
                    _sceneControl.Open_Menu_Panel();

                    if ((int)Storage.Load("TUTO_ID_18") == 0)
                    {
                        GameObject.Find("mainControl").GetComponent<Main_Control>().Tutorial(18, gameObject, "GetTutorialEnd", 30);
                    }
                    break;

                case "title":
                    // 로그인 정보 파기
                    Memory.Instance.userid = null;
                    Memory.Instance.userkey = null;
                    Memory.Instance.user_nick = null;

                    Memory.Instance.Account = 0;
                    Application.LoadLevelAsync("1_update");
                    break;

                case "exit":
                    Application.Quit();
                    break;
            }
            // Stored even for "title" and "exit", before the asynchronous load or the quit takes
            // effect.
            Memory.Instance.SetMenu = menu;
            // The top bar reads the just-stored SetMenu to decide whether the mail button shows.
            GameObject.Find("main_top").gameObject.GetComponent<Menu_Top>().MailBtnShow();
        }
    }

    private void GetTutorialEnd(int tuto_id)
    {
        // For example, tuto_id 18 writes "TUTO_ID_18" = 1, which is the key and value ShowMainMenu
        // checks for that tutorial.
        Storage.Save( string.Format("TUTO_ID_{0}", tuto_id) , 1);
    }
}
