/*
 * Plays the garden's menus through the running game booted by GameTest. The helpers either tap a
 * named object or send a window the message its button would send, then wait with Until for text
 * in Host.Show's dump of the screen. Mail, accounts and events are written straight into the
 * server-side Player or Server.Game under a lock on Server.Game. The tests cover the mail badge
 * and gifts, the bottom tabs, the menu's windows, kept configuration, new content, the daily
 * reward, events and the title tips.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Servers;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// The mail count reading 0 shows the garden has loaded. A new player must also see the
    /// first-day login message before the test acts.
    /// </summary>
    void Garden(bool newPlayer = true)
    {
        BootToGarden(newPlayer);
        Until("label_mail_count: \"0\"");
        if (newPlayer) Until("msg: \"You have played 1 days");
    }


    static void Mail(long key, int type, int id, int count)
    {
        // The mail is only added to the server's list, so the client shows it only after it next
        // fetches mail.
        lock (Server.Game) Player.mails.Add(new Account.Mail { key = key, text = "Gift " + key, item_type = type, item_id = id, item_count = count });
    }

    static bool Toggled(string button)
    {
        // GameObject.Find returns null while no shop is open, so this throws rather than returning
        // false. Callers poll it only after asking for the shop.
        return GameObject.Find("Shop_Store(Clone)").transform.FindChild("Categori_Group").FindChild(button).GetComponent<UIToggle>().value;
    }

    // A button of a window, as its collider sends itself to the window.
    static void Press(string window, string method, string child)
    {
        GameObject w = GameObject.Find(window);
        // First takes the first descendant with that name in hierarchy order and throws if none
        // matches. The two frames let the window react before the caller looks.
        w.SendMessage(method, w.GetComponentsInChildren<Transform>().First(t => t.name == child).gameObject);
        Frames(2);
    }

    static void Tab(string tab) { Tap("main_bottom", "TouchedBtn", tab); }

    /// <summary>
    /// Unlike Tab, which taps the bottom bar, Menu sends the button's object to the menu panel as
    /// Press does.
    /// </summary>
    static void Menu(string button) { Press("Menu_Panel(Clone)", "TouchMenuBtn", button); }

    [Fact]
    public void TopBarTellsOfMailAndOpensTheShopAtACategory()
    {
        Garden();
        Mail(9001, 1, 1, 50);
        Tab("menu6");
        // Leaving the menu tab and coming back makes the garden look at mail again. That shows the
        // unopened-gifts notice, puts the mail button into show_win and sets the count to 1.
        Tab("menu1");
        Until("You have unopened gifts in your mailbox.");
        Until("obj_mail_btn: fsm show_win");
        Until("label_mail_count: \"1\"");
        // The coin button opens the shop on Button_1. GoShop with the travel shop type, once it is
        // confirmed, moves the toggle to Button_2.
        Tap("main_top", "OpenStoreCoin");
        FramesUntil(() => Toggled("Button_1"));
        Main_Control.GetInstance().GoShop("Need cans", "OK", (int)eShopType.ST_TRAVEL);
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        FramesUntil(() => Toggled("Button_2"));
    }

    [Fact]
    public void MailGivesCoinsAndPlantsASeedInAPot()
    {
        Garden();
        Mail(9001, 1, 1, 50);
        Mail(9002, 9, 2, 1);
        Tap("main_top", "TouchedMail");
        Until("mail_text: \"Gift 9002\"");
        // Row 0 is the 50-coin mail, so receiving it takes the new player's 1000 coins to 1050.
        Press("Mail(Clone)", "RecvMail", "0");
        Until("label_coins: \"1050\"");
        Assert.Equal(1050, Player.money);
        // The received mail leaves the list, which makes the seed mail the new row 0.
        FramesUntil(() => !Host.Show().Contains("Gift 9001"));

        // The type 9 mail with id 2 is a seed. Receiving it opens pot selection, and planting in
        // pot 1 stores seed id 2 as the fourth field of cool-time slot 5.
        Press("Mail(Clone)", "RecvMail", "0");
        Until("Object_SeedName: \"Forest Seed\"");
        Press("Select_Pot(Clone)", "SelectPot", "1");
        Until("Plant the Forest Seed in pot 1?");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("Forest Seed has been planted!");
        Assert.Equal("2", msystem.LoadCoolTime(5)[3]);
        Assert.Equal(2, Player.cooltimes[5].item_id);
    }

    [Fact]
    public void TabsOpenPanelsTutorialsShowOnceTitleLogsOut()
    {
        Garden();
        Tab("menu6");
        // The first visit to the menu tab shows tutorial page 18. After it is closed, reopening
        // the tab shows the panel without the tutorial.
        Until("Sprite_Page: sprite tutorial_18");
        Assert.Contains("Object_Account: \"Guest account\"", Host.Show());
        Tap("panel_tutorial(Clone)", "CloseWin");
        Tab("menu1");
        // Switching to another tab destroys the menu panel.
        Assert.Null(GameObject.Find("Menu_Panel(Clone)"));
        Tab("menu6");
        Assert.NotNull(GameObject.Find("Menu_Panel(Clone)"));
        Assert.Null(GameObject.Find("panel_tutorial(Clone)"));

        Tab("title");
        Until("TitlePanel");
        // Returning to the title and booting again as a returning player, so no first-day message
        // is awaited. The exit tab only sets Application.QuitRequested.
        Garden(false);
        Tab("exit");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void NewContentSendsThePlayerBackToUpdate()
    {
        Garden();
        string data = Directory.CreateDirectory(Path.Combine(Folder, "data", "Bundles", "Android")).FullName;
        // A second server serves a version.txt saying version 2. Pointing the resource URL at it
        // makes opening the menu tab announce new data, and confirming loads the 1_update level.
        File.WriteAllText(Path.Combine(data, "version.txt"), "version=2\nstate=1\n");
        ServerStandIn other = ServerStandIn.Start(0, Path.Combine(Folder, "data"));
        try
        {
            Memory.Instance.serverUrl_Resource = other.Url;
            Tab("menu6");
            Until("The game will restart to load new data.");
            Tap("panel_alert(Clone)", "TouchedOK");
            FramesUntil(() => Engine.LoadedLevel == "1_update");
        }
        finally { other.Stop(); }
    }

    [Fact]
    public void MenuPanelReachesItsWindows()
    {
        Garden();
        Tab("menu6");
        Tap("panel_tutorial(Clone)", "CloseWin");
        Menu("Button_Mail");
        // The mail button opens a mailto URL with an escaped subject and a body carrying svkey,
        // with line breaks written as %0D%0A.
        Assert.Equal("mailto:support@example.com?subject=Question%20about%20the%20game&body=User%20key%3A%20" + Memory.Instance.svkey
            + "%0D%0APlease%20write%20your%20question%20below.%0D%0A", Application.OpenedURLs.Last());

        Menu("Button_Help");
        Press("Menu_Help(Clone)", "ShowHelpPage", "19");
        Tap("panel_tutorial(Clone)", "CloseWin");
        // Opening help page 19 marks character 19 of HELPCHECKED with '1'.
        Assert.Equal('1', Load.LoadString("HELPCHECKED")[19]);

        Menu("Button_Notice");
        Until("Notice(Clone): fsm show_win");
        Menu("Button_Staff");
        Assert.NotNull(GameObject.Find("Staff(Clone)"));
        Menu("Button_Regist");
        Assert.NotNull(GameObject.Find("Account_Main(Clone)"));

        // The account is made registered (type 2) on both server and client, and ShowMenu rebuilds
        // the menu. The change-password window then shows the security question unescaped.
        lock (Server.Game) { Player.account_type = 2; Player.account_id = Memory.Instance.userid = "me@example.com"; Player.question = "Pet%27s%20name%3F"; }
        Memory.Instance.Account = 2;
        GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().ShowMenu();
        Menu("Button_ChangePass");
        Until("Question_Text: \"Pet's name?\"");
    }

    [Fact]
    public void ConfigIsAppliedAndKept()
    {
        Garden();
        Tab("menu6");
        Tap("panel_tutorial(Clone)", "CloseWin");
        Menu("Button_Option");
        // Each toggle turns its option from on to off. BGM off drops the channel's volume to 0 at
        // once.
        Tap("Menu_Config(Clone)", "ToggleBGM");
        Tap("Menu_Config(Clone)", "ToggleVoice");
        Tap("Menu_Config(Clone)", "TogglePush");
        Assert.Equal(0f, SoundManager.GetSingleton().GetChannel(Memory.Instance.MainBGM_Chanel).volume);
        Assert.Equal(0f, Memory.Instance.VolumeVOICE);

        // After Restart the choices come back from storage: the config window shows BGM, Voice and
        // Push off and SE still on.
        Restart();
        Garden(false);
        Assert.Equal(0f, Memory.Instance.VolumeBGM);
        Tab("menu6");
        Menu("Button_Option");
        foreach (string shown in new[] { "BGM: sprite UI_Btn_off", "SE: sprite UI_Btn_on", "Voice: sprite UI_Btn_off", "Push: sprite UI_Btn_off" })
            Assert.Contains("Object_" + shown, Host.Show());
    }

    [Fact]
    public void TheTitleTipMovesOnAfterItsWait()
    {
        // On a first boot the download confirm comes first. Once it is accepted, the tip moves
        // from its first line to the next after its wait.
        Until("panel_confirm(Clone)");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("Tip: fsm next \"Tap a grown mandrake");
        Until("Tip: fsm next \"Watering cans make flowers grow faster.\"");
    }

    [Fact]
    public void DailyRewardGivesTheDaysCoinsOnce()
    {
        Garden();
        // CutOff returns the server URL that is put back later. Meanwhile the reward request fails
        // with a connection alert.
        string url = CutOff();
        Tap("DailyReward(Clone)", "GetRewardItem");
        Until("Could not connect");
        Tap("panel_alert(Clone)", "TouchedOK");
        Memory.Instance.serverUrl = url;
        // With the URL restored, asking again reopens the reward window. Day 1 gives 100 coins,
        // taking 1000 to 1100.
        Tap("sceneControl", "CheckDailyReward");
        Until("DailyReward(Clone)");
        Tap("DailyReward(Clone)", "GetRewardItem");
        Until("Day 1 reward: Coins x100");
        Assert.Contains("label_coins: \"1100\"", Host.Show());
        Assert.Equal(1100, Player.money);

        Restart();
        Garden(false);
        // After the restart DRewardRecv reaches 1, and five more frames pass without a reward
        // window, so the day's reward comes only once.
        FramesUntil(() => Memory.Instance.DRewardRecv == 1);
        Frames(5);
        Assert.Null(GameObject.Find("DailyReward(Clone)"));
    }

    [Fact]
    public void GardenKeepsTheEventsOnOffer()
    {
        // Every event started two days ago. A negative days value ends it before now, so 803 (seed
        // 2) has already expired while 801 (seed 3) and 802 (exploration 401) are still running.
        Func<int, short, int, int, GameEvent> on = (k, t, id, days) => new GameEvent { event_key = k, event_type = t, excute_id = id, start = DateTime.Now.AddDays(-2), end = DateTime.Now.AddDays(days) };
        GameEvent[] events = { on(801, 1, 3, 1), on(802, 2, 401, 1), on(803, 1, 2, -1) };
        lock (Server.Game) Server.Game.Events.AddRange(events);
        try
        {
            Garden();
            EventManager m = UnDisposableObjectsManager.m_EventManager;
            FramesUntil(() => m.IsItEventSeed(3));
            Assert.False(m.IsItEventSeed(2));
            Assert.Equal(801, m.GetEventKey_Seed(3));
            Assert.True(m.IsItEnabledExploration(401));
            Assert.Equal(802, m.GetEventKey_Explore(401));
            m.RemoveEvent(EventManager.TYPE.Seed, 801);
            Assert.False(m.IsItEventSeed(3));
        }
        finally { lock (Server.Game) foreach (GameEvent e in events) Server.Game.Events.Remove(e); }
    }

    [Fact]
    public void TitleTipsSpeakAndPrivacyVersionIsKept()
    {
        Until("panel_confirm(Clone)");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("Tip: fsm next \"Tap a grown mandrake to harvest it.\"");
        // Two taps move through the tips, and the first voice clip must be playing on one of
        // channels 1 to 20.
        Tap("Tip", "ShowTip");
        Tap("Tip", "ShowTip");
        Until("\"Watering cans make flowers grow faster.\"");
        AudioClip voice = GameObject.Find("Tip").GetComponent<tip_script>().voice_tip[0];
        Assert.Contains(Enumerable.Range(1, 20).Select(SoundManager.GetSingleton().GetChannel), c => c != null && c.playing && c.clip == voice);

        // Agreeing stores "1" under PrivacyAgreed and removes the Privacy object.
        Tap("Privacy", "AgreePrivacy");
        Assert.Equal("1", Load.LoadString("PrivacyAgreed"));
        Assert.Null(GameObject.Find("Privacy"));
    }
}
