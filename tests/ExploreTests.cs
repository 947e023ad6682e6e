/*
 * Tests trips: the area map and trip list, starting a trip with helpers, the running trip window,
 * the garden timer, and refusals and cancels. Ask posts a form straight to a game server page, so
 * a test can create other players or start and cancel a trip without the UI and then check how the
 * client shows it. Some tests change only the server Account or only the client's saved data, so
 * the two sides disagree and the resulting alert can be checked.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Servers;
using UnityEngine;
using Xunit;

public class ExploreTests : GameTest
{
    static Account Other(string nick)
    {
        // An empty form to ajax_CreateNewUser makes a new player; the answer's uuid element is its
        // key into the server's accounts.
        Account a = Server.Game.Accounts[XElement.Parse(Ask("ajax_CreateNewUser", null, "")).Element("uuid").Value];
        a.nick = nick;
        return a;
    }

    static string Ask(string page, Account a, string form)
    {
        // For example, Ask("ajax_StartExplore", me, "explore_id=101") sends
        // "uuid=...&user_key=...&explore_id=101"; with a null account the form goes as given.
        if (a != null) form = "uuid=" + a.uuid + "&user_key=" + a.user_key + "&" + form;
        return Encoding.UTF8.GetString(Server.Game.Answer(page, new Form(form)).Body);
    }

    static void Map(string shown = "Tamhum_Main(Clone): fsm show_win")
    {
        Tap("main_bottom", "TouchedBtn", "menu3");
        Until(shown);
    }

    // The running trip once its party has loaded: the instant button shown, the complete one not.
    static void Running()
    {
        FramesUntil(() => Host.Show().Contains("Main_Button_Instance") && !Host.Show().Contains("Main_Button_Complete"));
    }

    static void Says(string text, string panel = "panel_alert(Clone)", string method = "TouchedOK")
    {
        Until(text);
        Tap(panel, method);
    }

    // The area's list; the trip of the row (from 1) is tapped to start it, as the player types it.
    static void Slot(string area, int row)
    {
        Tap("Tamhum_Main(Clone)", "TouchedArea", area);
        Until("Tamhum_List(Clone): fsm show_win");
        StringWriter said = new StringWriter();
        // "#row" picks the row's slot the way the host command does; the command writes nothing
        // when the tap succeeds, so any output fails the test.
        Host.Command("tap Tamhum_Slot(Clone)#" + row + " TamhumStart", said);
        Assert.Equal("", said.ToString());
    }

    [Fact]
    public void TheMapCountsOpenTripsAndAListShowsOpenOnesFirstAndWhyTheOthersAreLocked()
    {
        BootToGarden();
        Map();
        string map = Host.Show();
        // Area 1 shows a red point with one open trip; area 2 shows the off point with none.
        Assert.Contains("1: sprite UI_Point_Red\n      count: \"1\"\n      Area_Name\n        Name: \"Sunny Meadow\"", map);
        Assert.Contains("2: sprite UI_Point_Red_off\n      count: \"0\"", map);
        Slot("1", 2);
        string list = Host.Show();
        Assert.Contains("Label_AreaCount: \"Trips available: 1/2\"", list);
        Assert.True(list.IndexOf("Walk in the Meadow") < list.IndexOf("Picnic by the Brook"));
        Assert.Contains("Sprite_Mandrake: sprite mandrake_lock", list);
        // The locked trip lists each unmet condition on its own line.
        Until("First find Cheerful Moss (No.002).\n\nFirst complete 1 more trip(s).");
    }

    [Fact]
    public void ATripStartsWithChosenHelpersForItsPriceWithANoticeAndOpensRunning()
    {
        Account me = BootToGarden(), basil = Other("Basil");
        Other("Sage");
        // Only Basil is a friend, while Sage is not; both are picked, and the trip still takes two
        // helpers.
        me.friends.Add(basil.user_key);
        msystem.SaveMandrakeCount(0, 2, 1);
        msystem.SaveTamhumData(101);
        Map();
        Slot("1", 2);
        Until("user_name: \"Basil\"");
        Tap("panel_selectfriend(Clone)", "SelectSlot", "0");
        Tap("panel_selectfriend(Clone)", "SelectSlot", "1");
        Tap("panel_selectfriend(Clone)", "TouchedConfirm");
        Says("Your trip has started!");
        Assert.Equal(102, me.explore.explore_id);
        Assert.Equal(2, me.explore.helpers.Count);
        Assert.Contains(basil.user_key, me.explore.helpers);
        Assert.Equal(900, me.money);
        EtceteraAndroid.Notice notice = EtceteraAndroid.Scheduled[Memory.Instance.Push_ID];
        Assert.Equal("Trip complete!", notice.title);
        // The push notice must fire within three seconds of the trip's end.
        Assert.InRange(notice.secondsFromNow - (me.explore.end - DateTime.Now).TotalSeconds, -3, 3);
        Running();
        string trip = Host.Show();
        Assert.Contains("label_coins: \"900\"", trip);
        Assert.Contains("Main_Label_RewardText: \"Cheerful Moss is travelling to Sunny Meadow.\"", trip);
        Assert.Contains("Main_Label_RestTime: \"00:2", trip);
    }

    [Fact]
    public void TheRunningTripShowsItsHelperWhoCanBeAskedAndCompletesForStarsWithItsReward()
    {
        Account me = BootToGarden(), sage = Other("Sage");
        sage.avata = 0;
        Ask("ajax_StartExplore", me, "explore_id=101&user_key_none_friend=" + sage.uuid);
        int push = EtceteraAndroid.scheduleNotification(540, "", "", "", "");
        // Saving the push id as PUSHID lets completing the trip cancel it, which the later check
        // on Scheduled relies on.
        Storage.Save("PUSHID", push);
        Map("Tamhum_Gogo(Clone)");
        Running();
        Tap("Tamhum_Gogo(Clone)", "TouchedChara", "2");
        Assert.Contains("FriendInfo_UserName: \"Sage\"", Host.Show());
        Tap("FriendInfo_RequestButton", "RequestFriend");
        Says("Friend request sent!");
        Tap("FriendInfo_RequestButton", "RequestFriend");
        Says("You have already sent a request to this player.");
        // Two taps leave only one request on Sage's side.
        Assert.Equal(me.user_key, Assert.Single(sage.requests));

        Tap("Tamhum_Gogo(Clone)", "TamhumNowComplete");
        Until("Price_Label: \"1\"");
        Tap("panel_confirm_money(Clone)", "TouchedConfirm");
        Until("Welcome back! You found:\n100 coins\nA new story is unlocked!");
        Assert.Equal(new int[] { 1050, 9 }, new int[] { me.money, me.star });
        Assert.Null(me.explore);
        Assert.Equal(1, msystem.LoadTamhumData(101));
        Assert.False(EtceteraAndroid.Scheduled.ContainsKey(push));
        Assert.Equal(GameSide.HelpExploreReward, sage.help_rewards[0].Value);
    }

    [Fact]
    public void TheGardenTimerCountsDownWhileATripRunsAndSaysCompleteAtItsEnd()
    {
        Account me = BootToGarden();
        Until("Garden_Tamhum_Time: fsm close_win");
        Ask("ajax_StartExplore", me, "explore_id=101");
        Tap("sceneControl", "CheckGardenTamhum");
        // Trip 101 shows just under nine minutes left ("00:08:5x") straight after it starts.
        Until("Garden_Tamhum_Time: fsm show_win\n  label_time: \"00:08:5");
        // Moving the end to now makes the next check show the complete state with zero time.
        me.explore.end = DateTime.Now;
        Tap("sceneControl", "CheckGardenTamhum");
        Until("Garden_Tamhum_Time: fsm complete\n  label_time: \"00:00:00\"");
        Ask("ajax_CancelExplore", me, "explore_id=101");
        Tap("sceneControl", "CheckGardenTamhum");
        Until("Garden_Tamhum_Time: fsm close_win");
    }

    [Fact]
    public void ShortCoinsGoToTheShopARefusedStartOrEarlyEndAlertsAndACancelledTripIsGone()
    {
        Account me = BootToGarden();
        msystem.ChangeUserData(1, 0);
        Map();
        Slot("1", 1);
        // With 0 coins on the client the start goes to the shop prompt without creating a trip on
        // the server.
        Says("You do not have enough coins. Go to the shop?", "panel_confirm(Clone)", "TouchedCancel");
        Assert.Null(me.explore);
        msystem.ChangeUserData(1, 1000);
        // Here the client has 1000 coins but the server 0, so the server refuses and the client
        // alerts.
        me.money = 0;
        Tap("Tamhum_Slot(Clone)", "TamhumStart");
        Says("Could not connect to the server. Please try again.");
        me.money = 1000;
        Tap("Tamhum_Slot(Clone)", "TamhumStart");
        Says("Your trip has started!");
        Running();
        Tap("Tamhum_Gogo(Clone)", "TamhumCompleteTouched");
        Says("Could not connect to the server. Please try again.");
        Tap("Tamhum_Gogo(Clone)", "TamhumCancel");
        Says("Cancel this trip? The cost will not be refunded.", "panel_confirm(Clone)", "TouchedConfirm");
        Says("The trip was cancelled.");
        Assert.Null(me.explore);
        // The row 1 trip cost 50 and the cancel gives nothing back: 1000 becomes 950.
        Assert.Equal(950, me.money);
        Assert.Null(GameObject.Find("Tamhum_Gogo(Clone)"));
    }
}
