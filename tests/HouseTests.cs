/*
 * Covers the house, the collection books, the detail and new-find windows and trip stories. State
 * comes from the server: Mails puts gift mails on the player's record and takes each one through
 * the mailbox, collecting every new-find window's text in seen, while Trip starts a trip on the
 * server, ends it at once and completes it in the client, unlocking an illust or a story. The
 * remaining helpers open windows, wait for their show_win state and check shown text, absent
 * objects or a played clip.
 */
using System;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

// The house, books, viewers, detail and new-find windows; mandrakes come by mail, trips unlock.
public class HouseTests : GameTest
{
    Account a;
    /// <summary>
    /// Text of every new-find window shown by Mails, for checks made after those windows are
    /// closed.
    /// </summary>
    string seen = "";

    // Mails of (type, id, count) taken in the mailbox: 1 currency, 2 item, 3..5 a mandrake.
    void Mails(params int[] m)
    {
        // Mails are added under the server's lock, as its records are shared with the running
        // server; keys step by 3 from 900, one per triple.
        lock (Server.Game)
            for (int i = 0; i < m.Length; i += 3) a.mails.Add(new Account.Mail { key = 900 + i, text = "Gift", item_type = m[i], item_id = m[i + 1], item_count = m[i + 2] });
        Tap("main_top", "TouchedMail");
        for (int left = m.Length / 3; left > 0; left--)
        {
            // Waits until exactly left gifts are listed before taking the first, so each take is
            // seen to land; every take opens a new-find window that must be closed.
            FramesUntil(() => Host.Show().Split("\"Gift\"").Length == left + 1);
            Tap("Mail(Clone)", "RecvMail", "0");
            Shown("NewFind_Mandrake");
            seen += Host.Show();
            Tap("NewFind_Mandrake(Clone)", "CloseWin");
        }
        Tap("Mail(Clone)", "CloseWin");
    }

    // Mandrakes 1..9 normal, 11.. rare, 21.. mix.
    void Mail(params int[] mand) { Mails(mand.SelectMany(x => new[] { 3 + x / 10, x % 10, 1 }).ToArray()); }

    // A trip started on the server and over, completed by the player.
    void Trip(int id)
    {
        lock (Server.Game)
        {
            // Starting and ending the trip in one locked step means the client only ever sees it
            // complete.
            Server.Game.Answer("ajax_StartExplore", new Form("explore_id=" + id + "&uuid=" + a.uuid + "&user_key=" + a.user_key));
            a.explore.end = DateTime.Now;
        }
        Tap("main_bottom", "TouchedBtn", "menu3");
        Until("Main_Button_Complete");
        Tap("Tamhum_Gogo(Clone)", "TamhumCompleteTouched");
        Until("Welcome back!");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
    }

    void House(string menu = null, string shown = null)
    {
        Tap("main_bottom", "TouchedBtn", "menu4");
        Shown("House_Panel");
        if (menu != null) { Tap("House_Panel(Clone)", "TouchedMenu", menu); Until(shown); }
    }

    static bool Played(string clip, string target, string method)
    {
        // Only clips on channels 1 to 30 started at or after the tap count, so a sound left from
        // earlier cannot pass.
        float t = Time.time;
        Tap(target, method);
        return Enumerable.Range(1, 30).Select(SoundManager.GetSingleton().GetChannel).Any(c => c != null && c.clip != null && c.clip.name == clip && c.startTime >= t);
    }

    static void Shown(string window) { Until(window + "(Clone): fsm show_win"); }

    // A profile's picker, as Friend_Edit opens it.
    static void Pick(string list, string book)
    {
        Tap("sceneControl", "Open_FriendEdit_Panel");
        Tap("Friend_Edit(Clone)", list);
        Shown(book);
    }

    static void Has(params string[] texts) { string s = Host.Show(); foreach (string t in texts) Assert.Contains(t, s); }

    static void Gone(params string[] names) { Assert.True(names.All(n => GameObject.Find(n) == null)); }

    [Fact]
    public void HouseShowsOwnedGroupsWalkersInBoundsAndInfo()
    {
        a = BootToGarden();
        // Normal 1, rare 1 and normal 4 make houses 1 and 2 appear; house 3 and its walker stay
        // out.
        Mail(1, 11, 4);
        House();
        Has("house_1_1\n      label_group: \"Meadow House\"\n      label_chr_name: \"Pip\nNo.002 ???", "house_2: sprite house_2_1", "chara_2: fsm move_stop");
        Gone("house_3", "chara_3");
        PlayMakerFSM fsm = GameObject.Find("chara_1").GetComponent<PlayMakerFSM>();
        Assert.Equal("n01_2", fsm.Fsm.Variables.GetFsmString("ani_move").Value);
        Assert.True(Played("v_dot_n01", "chara_1", "TouchedChara"));
        Tap("house_1", "TouchedHouse");
        Shown("House_Info");
        Has("info_mand_1: sprite mand_n_01\n    info_mand_2: sprite mandrake_n_empty", "info_mand_4: sprite mand_r_01");
        Tap("House_Info(Clone)", "CloseWin");
        Gone("House_Info(Clone)", "house_1/obj_Focus");

        while (!new[] { "move_left", "move_right" }.Contains(fsm.Fsm.LastEvent)) Tap("chara_1", "SetActionState");
        fsm.Fsm.SentEvents.Clear();
        // A walker pushed far right is pulled back to x = 720 - 80 - 20 = 620 at y 80, then asks
        // for a new action. The scroll ending at 1 shows only the left arrow.
        fsm.transform.localPosition = new Vector3(5000f, 120f, 0f);
        Frames(1);
        Assert.Equal(new Vector2(720 - 80 - 20, 80), (Vector2)fsm.transform.localPosition);
        Assert.Equal("set_action", fsm.Fsm.SentEvents[0]);
        UIScrollBar bar = GameObject.Find("ScrollBar").GetComponent<UIScrollBar>();
        foreach (float v in new[] { 0f, 1f, 0.5f, 1f }) { bar.value = v; Tap("House_Panel(Clone)", "OnScroll"); }
        Assert.NotNull(GameObject.Find("Object_Arrow_Left"));
        Gone("Object_Arrow_Right");
    }

    [Fact]
    public void MixHouseShowsOwnedBlocksAndCounts()
    {
        a = BootToGarden();
        // Mixed mandrake 1 gives grade 1/3 and a block collected 1 of 2; closing the mix panel
        // returns to the house panel.
        Mail(1, 21);
        House("Menu_Icon_4", "House_Panel_Mix(Clone): fsm show_win");
        Has("obj_gradeText: \"1/3\"", "block_01\n        object_1: sprite obj_mix_01\n    block_2", "house_chara_m01: fsm move_stop");
        Tap("block_1", "TouchedBlock");
        Until("Object_CountTxt: \"Collected 1/2\"");
        Tap("mix_icon_1", "ShowDetail");
        Until("No.M01 Mixed Mandrake");
        Tap("House_Panel_Mix(Clone)", "CloseWin");
        Shown("House_Panel");
        Gone("House_Panel_Mix(Clone)");
        Tap("house_1", "TouchedHouse");
        Shown("House_Info");
    }

    [Fact]
    public void MandrakeBookShowsOwnedIconsAndPicksAvatars()
    {
        a = BootToGarden();
        Mail(1, 11);
        // Mandrakes 1 and 11 make 2 of 21 in the book.
        House("Menu_Icon_1", "Object_Count_Label: \"2/21\"");
        Tap("ListController", "ScrollTo", "1");
        Has("2: sprite mandrake_n_empty\n    ItemTemplate(Clone)");
        Tap("CollectionBook_Mandrake(Clone)", "CloseWin");

        Pick("OpenAvataList", "CollectionBook_Mandrake");
        Transform row = GameObject.Find("ListController").transform.GetChild(1);
        // Two taps in the picker's second row set the avatar, after which the book and detail
        // close.
        Host.Tap(row.FindChild("2").gameObject, "ShowDetail", null);
        Host.Tap(row.FindChild("4").gameObject, "ShowDetail", null);
        FramesUntil(() => a.avata == 10);
        Gone("CollectionBook_Mandrake(Clone)", "Detail_Mandrake(Clone)");
    }

    [Fact]
    public void DetailShowsMasteryLogoAndVoices()
    {
        const string D = "Detail_Mandrake(Clone)";
        a = BootToGarden();
        Mail(1);
        House();
        Tap("house_1", "TouchedHouse");
        Tap("info_mand_1", "ShowDetail");
        Until("logo_image: fsm set_texture");
        Has("Mandrake\nA sunny field", "(harvested 1 times)", "Mastery 1/10", "A. Reed");
        Tap(D, "OpenLogoLink");
        Assert.Equal("https://example.com/meadow", Application.OpenedURLs.Last());
        Assert.True(Played("voice_detail_001", D, "VoicePlay"));
        Assert.True(Played("v_harvest_n01", D, "VoiceHarvest"));
        Tap(D, "CloseWin");
        Gone(D);
    }

    [Fact]
    public void NewFindShowsMailedCoinsItemsAndMandrakes()
    {
        a = BootToGarden();
        // Three mails: 50 coins, 2 cans of item 140 and normal mandrake 1, each window checked
        // through seen.
        Mails(1, 1, 50, 2, 140, 2, 3, 1, 1);
        Assert.Contains("icon_coin_04\n  Object_info_no: \"You got it!\"\n  Object_info_title: \"50\"\n  Object_info_name: \"Coins", seen);
        Assert.Contains("icon_water_01\n  Object_info_no: \"You got it!\"\n  Object_info_title: \"x2", seen);
        Assert.Contains("Title_Mand\n  Object_background2\n  Object_mandrake: sprite mand_n_01", seen);
        Gone("NewFind_Mandrake(Clone)", "panel_loading(Clone)");
    }

    [Fact]
    public void TripIllustShowsNewThenFromTheBookWhichPicks()
    {
        a = BootToGarden();
        // Trip 201 shows its illust as new once; reopened from the book it is not new, and picking
        // it in the profile sets avata_illust to 2.
        Trip(201);
        Shown("IllustScene");
        Assert.NotNull(GameObject.Find("Object_new_title"));
        Tap("IllustScene(Clone)", "CloseWin");
        House("Menu_Icon_2", "Object_Count_Label: \"1/4\"");
        Has("illust_2: sprite illust_02\n    illust_3: sprite mandrake_r_empty\n  Object_Title");
        Tap("illust_2", "ShowDetail");
        Shown("IllustScene");
        Gone("Object_new_title");
        Tap("IllustScene(Clone)", "CloseWin");
        Tap("CollectionBook_Illust(Clone)", "CloseWin");

        Pick("OpenIllustList", "CollectionBook_Illust");
        Tap("illust_1", "ShowDetail");
        Tap("illust_2", "ShowDetail");
        FramesUntil(() => a.avata_illust == 2);
        Gone("CollectionBook_Illust(Clone)", "IllustScene(Clone)");
    }

    [Fact]
    public void TripStoryPlaysBeforeItsIllustAndAgainWithVoices()
    {
        const string S = "Story_Panel(Clone)";
        a = BootToGarden();
        Trip(102);
        Shown("Story_Panel");
        Tap(S, "StartStory");
        Has("story_bg_1", "story_n03 fsm default", "Name: \"Clover\"");
        Tap(S, "StoryNext");
        Has("\"Let us sing along!\nLa la");
        Tap(S, "StorySkip");
        Has("Object_Finish_Panel: fsm start");
        Tap(S, "CloseWin");
        Shown("IllustScene");
        Assert.NotNull(GameObject.Find("Object_new_title"));
        Gone(S);

        // Marking voices fully downloaded and restarting lets the book replay the story with
        // voice; closing the replay opens no illust and releases the story voice bundle.
        Storage.Save("VOICE_FILE_FULL_DOWN", true);
        Restart();
        a = BootToGarden(false);
        House("Menu_Icon_3", "Object_Count_Label: \"1/5\"");
        Has("1: sprite story_n_0\n        2: sprite story_n_1\n          cnt: \"Ep.2\"");
        Tap("CollectionBook_Story(Clone)", "ViewCate", "Button_2");
        Until("title: \"Forest Tales\"");
        Tap("CollectionBook_Story(Clone)", "ViewCate", "Button_1");
        Until("2: sprite story_n_1");
        Host.Tap(GameObject.Find("ListController").transform.GetChild(2).FindChild("grid/2").gameObject, "ShowDetail", null);
        Shown("Story_Panel");
        Assert.True(Played("v_st02_1", S, "StartStory"));
        Tap(S, "StoryClose");
        Gone(S, "IllustScene(Clone)");
        Assert.True(Memory.Instance.get_AssetBundle_StoryVoice == null);
    }
}
