/*
 * Drives the friend screens of the running client by taps and checks the result both in the
 * client's text dump and in the server's account records. Other and Befriend edit server records
 * directly, and Ask posts a page to the server, optionally signed as an account, so a test can
 * stage friends, presents and requests before opening the list. Says must follow any step that
 * raises an alert, since the alert covers the windows the next tap needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using com.veltalor.libs;
using System.Xml.Linq;
using Servers;
using UnityEngine;
using Xunit;

// Other players are accounts made on the server, or a second device; the server outlives a test.
public class FriendTests : GameTest
{
    static void Open()
    {
        Tap("main_bottom", "TouchedBtn", "menu5");
        Until("Friend_List(Clone): fsm show_win");
    }

    static void Menu(string button) { Tap("Friend_List(Clone)", "TouchMenuBtn", button); }

    static void Says(string text)
    {
        Until(text);
        Tap("panel_alert(Clone)", "TouchedOK");
    }

    /// <summary>
    /// Sets the input's text directly, then taps the panel's clone once per method in the order
    /// given, so the method that reads the text runs before the one that submits it.
    /// </summary>
    static void Type(string input, string text, string panel, params string[] methods)
    {
        GameObject.Find(input).GetComponent<UIInput>().value = text;
        foreach (string m in methods) Tap(panel + "(Clone)", m);
    }

    static void Find(string nick) { Type("inputnickPanel", nick, "Friend_Find", "TypeNickName", "FindFriend"); }

    /// <summary>
    /// Creates a user through the server's own page, reads its uuid from the XML answer and returns
    /// the server's record, so the nick set here is what every client sees.
    /// </summary>
    static Account Other(string nick)
    {
        Account a = Server.Game.Accounts[XElement.Parse(Ask("CreateNewUser", "")).Element("uuid").Value];
        a.nick = nick;
        return a;
    }

    static string Ask(string page, string form, Account a = null)
    {
        // With an account, its uuid (as uuid and as uuid_sender) and user_key are put in front of
        // the caller's fields, so the page acts as that account; without one the form is sent as
        // given.
        if (a != null) form = "uuid=" + a.uuid + "&uuid_sender=" + a.uuid + "&user_key=" + a.user_key + "&" + form;
        return Encoding.UTF8.GetString(Server.Game.Answer("ajax_" + page, new Form(form)).Body);
    }

    /// <summary>
    /// Writes the friendship into both server records, each holding the other's user_key.
    /// </summary>
    static void Befriend(Account a, Account b)
    {
        a.friends.Add(b.user_key);
        b.friends.Add(a.user_key);
    }

    [Fact]
    public void TheListShowsFriendsRequestsAndPresentsAndPaysForTripHelp()
    {
        Account me = BootToGarden(), basil = Other("Basil"), sage = Other("Sage");
        Befriend(me, basil);
        Ask("SendPresent", "UUID_Friend=", basil);
        Ask("RequestFriend", "uuid_receiver=" + me.uuid, sage);
        // A trip-help reward of 50 coins from basil; opening the list pays it, turning the
        // starting 1000 coins into 1050.
        me.help_rewards.Add(new KeyValuePair<long, int>(basil.user_key, 50));
        Open();
        Until("Rewards from 1 friend trips: 50 coins.");
        foreach (string s in new[] { "user_name: \"Basil\"", "Object_Friend_Count: \"1 / 10\"", "Object_Request_Count: \"1\"", "present_take", "label_coins: \"1050\"" })
            Assert.Contains(s, Host.Show());
        Assert.Equal(1050, me.money);
        Tap("panel_alert(Clone)", "TouchedOK");
        msystem.ChangeItemCount(Memory.Instance.WateringPotItemID, true, 6);
        Menu("Button_2");
        Menu("Button_2");
        Menu("Button_5");
        Says("You received 1 watering cans.");
    }

    [Fact]
    public void PresentsGoOncePerDayAndAreTakenWithinTheWaterLimit()
    {
        Account me = BootToGarden(), basil = Other("Basil"), sage = Other("Sage");
        Befriend(me, basil);
        Befriend(me, sage);
        Open();
        // Sends to every friend at once, two here; a second send the same day finds no friend
        // left.
        Menu("Button_4");
        Says("You sent a watering can to 2 friends.");
        Assert.Contains(me.user_key, sage.presents);
        Tap("friend_1", "SendPresent");
        Says("There is no friend to send a present to now.");

        foreach (Account f in new[] { basil, sage }) Ask("SendPresent", "UUID_Friend=", f);
        msystem.ChangeItemCount(Memory.Instance.WateringPotItemID, true, 6);
        // With 9 cans on the server, two waiting presents would make 11, past the limit of 10, so
        // taking all is refused; taking one present reaches exactly 10 / 10.
        me.items[GameSide.WaterItem] = 9;
        Tap("Friend_List(Clone)", "ShowFriendList");
        Until("present_take");
        Menu("Button_5");
        Says("You cannot hold more watering cans.");
        Tap("friend_1", "TakePresent");
        Says("You received 1 watering cans.");
        Until("Object_Water_Count: \"10 / 10\"");
        Assert.Contains("<count>0</count>", Ask("RecvPresent", "UUID_Friend=", me));
    }

    [Fact]
    public void PlayersAreFoundByNicknameAPageAtATimeAndAsked()
    {
        Account me = BootToGarden();
        List<Account> found = new List<Account>();
        // Seven matches at five per page give pages 1 / 2; page 2 holds only the sixth and
        // seventh, so found_3 is absent there and its found_1 is found[5].
        for (int i = 1; i <= 7; i++) found.Add(Other("Fennel" + i));
        Open();
        Menu("Button_0");
        Until("found_5");
        // An empty name is refused before any search, and the search ignores case, as "fennel"
        // finds the Fennel accounts.
        Find("");
        Says("Please enter a nickname to search for.");
        Find("thyme");
        Says("No players found.");
        Find("fennel");
        Until("friend_page: \"1 / 2\"");
        Tap("Friend_Find(Clone)", "PageNext");
        Until("friend_page: \"2 / 2\"");
        Assert.DoesNotContain("found_3", Host.Show());
        Tap("found_1", "RequestFriend");
        Says("Friend request sent!");
        Assert.Equal(new List<long> { me.user_key }, found[5].requests);
        // A new search after paging starts again at page 1, even for a shorter text matching the
        // same seven.
        Find("fennel");
        Tap("Friend_Find(Clone)", "PageNext");
        Until("friend_page: \"2 / 2\"");
        Find("fenn");
        Until("friend_page: \"1 / 2\"");
    }

    [Fact]
    public void ARequestFromAnotherDeviceIsAcceptedAndAnInviteCodeGivesGifts()
    {
        Account me = BootToGarden();
        me.nick = "Juniper";
        // Pointing the persistent data path at another folder and restarting gives the client a
        // second device with its own new account; restoring the path brings back me's device.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Folder, "other"));
        Restart();
        Account basil = BootToGarden();
        basil.nick = "Basil";
        Open();
        Menu("Button_0");
        Find("junip");
        Until("\"1 players found.\"");
        Tap("found_1", "RequestFriend");
        Says("Friend request sent!");

        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Folder);
        Restart();
        BootToGarden(false);
        Open();
        Menu("Button_1");
        Until("\"1 players want to be your friend.\"");
        Tap("asker_1", "AcceptFriend");
        Says("You are now friends.");
        Assert.Contains(me.user_key, basil.friends);

        // An account's invite code is its svkey; entering basil's code mails basil
        // InviteGiftStars, and a second entry is refused without a further mail for me.
        Menu("Button_3");
        Assert.Contains("Object_MyCode: \"" + me.svkey + "\"", Host.Show());
        Tap("Friend_Invite(Clone)", "CopyCode");
        Assert.Equal(me.svkey, lib_Util.Clipboard);
        Type("input_code", basil.svkey, "Friend_Invite", "RegistCode");
        Says("Thank you! A gift is waiting in your mailbox.");
        Assert.Equal(GameSide.InviteGiftStars, basil.mails[0].item_count);
        Menu("Button_3");
        Type("input_code", basil.svkey, "Friend_Invite", "RegistCode");
        Says("You have already entered an invite code.");
        Assert.Single(me.mails);
    }

    /// <summary>
    /// Names that fail the client's own checks never reach the price confirmation, so those calls
    /// pass priced false and skip the confirm tap.
    /// </summary>
    static void Nick(string nick, string answer, bool priced = true)
    {
        Type("input_nickname", nick, "Friend_Edit", "TypeNickName", "ConfirmNickName");
        if (priced) Tap("panel_confirm(Clone)", "TouchedConfirm");
        Says(answer);
    }

    [Fact]
    public void TheProfileTakesAFreeNicknameForStarsACommentAndAnAvatar()
    {
        Account me = BootToGarden();
        Other("Basil");
        Open();
        Tap("sceneControl", "Open_FriendEdit_Panel");
        // Names need 4 to 8 letters and no banned words, and "basil" clashes with "Basil", so the
        // in-use check ignores case. A saved name costs 3 stars: 10 become 7.
        Nick("ab", "Nicknames must be 4 to 8 letters", false);
        Nick("idiot9", "That text contains words that cannot be used.", false);
        Nick("basil", "This nickname is already in use.");
        Nick("Marjoram", "Your profile has been saved.");
        Assert.Contains("label_stars: \"7\"", Host.Show());
        Nick("Marjoram", "This is already your nickname.");
        // Two stars on the server are below the price, so the server refuses and the nickname
        // stays Marjoram.
        me.star = 2;
        Nick("Thyme", "Could not connect to the server.");
        Assert.Equal("Marjoram", me.nick);

        Type("input_comment", "hello all", "Friend_Edit", "TypeComment", "ConfirmComment");
        Says("Your profile has been saved.");
        Tap("Friend_Edit(Clone)", "SelectedAvataID", "3");
        Says("Your profile has been saved.");
        Assert.Contains("avata_icon: sprite mand_n_03", Host.Show());
        Assert.Equal("hello all", me.comment);
        Assert.Equal(3, me.avata);
    }

    [Fact]
    public void AFriendIsRemovedOnBothSidesAndAFailureSaysSo()
    {
        Account me = BootToGarden(), basil = Other("Basil");
        Befriend(me, basil);
        Open();
        Menu("Button_2");
        // Removal clears basil's side too; removing an unknown key fails with its own alert.
        Tap("friend_1", "DeleteFriend");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Says("The friend has been removed.");
        Until("Object_Friend_Count: \"0 / 10\"");
        Assert.Empty(basil.friends);
        Tap("Friend_List(Clone)", "RemoveFriend", "nobody");
        Says("The friend could not be removed.");
    }

    [Fact]
    public void AFriendPictureIsKeptWhileItsVersionHoldsAndFetchedAgainAfter()
    {
        BootToGarden();
        Open();
        // Each showing of the list sends one event to the first friend's picture, counted in
        // shown. While the saved version holds, the file stays as written; once the version is set
        // back to 0 the picture is fetched again, replacing the file and saving version 1.
        string file = Path.Combine(Application.persistentDataPath, "illust_avata_0.png");
        List<string> shown = GameObject.Find("0_user").transform.FindChild("user_illust").GetComponent<PlayMakerFSM>().Fsm.SentEvents;
        File.WriteAllText(file, "kept");
        Tap("Friend_List(Clone)", "ShowList");
        FramesUntil(() => shown.Count == 2);
        Assert.Equal("kept", File.ReadAllText(file));
        Save.SaveString("DOWNLOADILLUSTFRIENDVER0", "0");
        Tap("Friend_List(Clone)", "ShowList");
        FramesUntil(() => shown.Count == 3);
        Assert.Equal("1", Load.LoadString("DOWNLOADILLUSTFRIENDVER0"));
        Assert.NotEqual("kept", File.ReadAllText(file));
    }
}
