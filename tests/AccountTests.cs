/*
 * Drives the game's account screens as a player would: it taps named objects, types into inputs
 * and waits until the expected text is shown, then checks the server's account and the client's
 * saved memory. OpenAccountForm and CreateEmailAccount chain the menu, confirm and form windows in
 * a fixed order, so each test starts from BootToGarden and builds on that order. The device test
 * switches the persistent data path between two folders and restarts, so one account lives on two
 * installs in turn. Expected messages are fetched by id from the game's text table, not written
 * out.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
    static string Text(int id) { return msystem.TextLoad(id); }

    /// <summary>
    /// The named object must exist when this runs; otherwise Find gives null and the GetComponent
    /// call throws, failing the test at once.
    /// </summary>
    static void Type(string target, string text) { GameObject.Find(target).GetComponent<UIInput>().value = text; }

    // The menu's account window, then its e-mail choice: the new account form.
    static void OpenAccountForm()
    {
        Tap("main_bottom", "TouchedBtn", "menu6");
        Until("Menu_Panel(Clone)");
        Tap("Menu_Panel(Clone)", "TouchMenuBtn", "Button_Regist");
        Tap("Account_Main(Clone)", "Login_Syderex");
        // Text 205 is waited for before the tap, because TouchedConfirm needs the confirm window
        // to exist.
        Until(Text(205));
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("Account_CreateAccount(Clone)");
    }

    static void FillForm(string id, string pw1, string pw2, string question, string answer1, string answer2)
    {
        Type("input_userid", id); Type("input_resetpw1", pw1); Type("input_resetpw2", pw2);
        Type("input_question", question); Type("input_answer", answer1); Type("input_answer2", answer2);
    }

    /// <summary>
    /// The password and the answer are each typed twice, so the form's match checks pass; the flow
    /// is over only once the alert with text 212 has been dismissed.
    /// </summary>
    static void CreateEmailAccount(string id, string password, string answer)
    {
        OpenAccountForm();
        FillForm(id, password, password, "First pet?", answer, answer);
        Tap("Account_CreateAccount(Clone)", "RegistAccount");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until(Text(212));
        Tap("panel_alert(Clone)", "TouchedOK");
    }

    [Fact]
    public void TheNewAccountFormChecksEachFieldInItsOrder()
    {
        BootToGarden();
        OpenAccountForm();
        // Each row holds six field values and then the id of the caption expected. Each row makes
        // one more field valid than the row before, so each row reaches the next check in the
        // form's order. For example, the fifth row has a valid address and "abcd", but "abce" as
        // the repeat, which gives text 208.
        string[][] steps = {
            new[] { "", "", "", "", "", "", "193" }, new[] { "notanemail", "", "", "", "", "", "416" },
            new[] { "a@b.cd", "abc", "", "", "", "", "194" }, new[] { "a@b.cd", "ab cd", "ab cd", "", "", "", "195" },
            new[] { "a@b.cd", "abcd", "abce", "", "", "", "208" }, new[] { "a@b.cd", "abcd", "abcd", "", "", "", "209" },
            new[] { "a@b.cd", "abcd", "abcd", "q", "", "", "258" }, new[] { "a@b.cd", "abcd", "abcd", "q", "x", "y", "324" } };
        foreach (string[] s in steps)
        {
            FillForm(s[0], s[1], s[2], s[3], s[4], s[5]);
            Tap("Account_CreateAccount(Clone)", "RegistAccount");
            // Only the caption's opening quote and the start of the text are matched, so a caption
            // that begins with the expected text passes.
            Until("Label_Caption: \"" + Text(int.Parse(s[6])));
            Tap("panel_alert(Clone)", "TouchedOK");
        }
    }

    [Fact]
    public void AnEmailAccountMovesToAnotherDeviceAndTheFirstStartsOver()
    {
        BootToGarden();
        CreateEmailAccount("mia@garden.test", "leaf1234", "Tom");
        // The e-mail flow leaves account type 2; the Facebook test below expects 1.
        Assert.Equal(2, Memory.Instance.Account);
        Assert.Equal("mia@garden.test", Memory.Instance.userid);
        // The key must parse as a number; it is kept so the second device's saved key can be
        // compared with it after login.
        long key = long.Parse(Memory.Instance.userkey);

        string firstDevice = Folder, deviceChanged = Text(268);
        // Pointing the persistent data path at a subfolder makes the restarted game start on
        // storage that the first run never wrote.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Folder, "second"));
        Restart();
        Until("panel_confirm(Clone)");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("TitlePanel");
        Tap("TitlePanel", "OpenAccount");
        Tap("Account_Main(Clone)", "Login_Syderex");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Type("input_userid", "mia@garden.test");
        // A wrong password first must show alert 474 and leave the title usable, so the same login
        // path is taken again with the right password.
        Type("input_password", "wrong");
        Tap("Account_ResetPass(Clone)", "Login");
        Until(Text(474));
        Tap("panel_alert(Clone)", "TouchedOK");
        Tap("TitlePanel", "OpenAccount");
        Tap("Account_Main(Clone)", "Login_Syderex");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Type("input_userid", "mia@garden.test");
        Type("input_password", "leaf1234");
        Tap("Account_ResetPass(Clone)", "Login");
        FramesUntil(() => Engine.LoadedLevel == "3_main");
        // The key saved on the second device equals the one created on the first, so the login
        // moved the same account.
        Assert.Equal(key.ToString(), Load.LoadString("USERKEY"));

        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", firstDevice);
        Restart();
        // Text 268 was read before the switch. Back on the first folder, the restart must show it,
        // and afterwards CheckUUID reports that this device no longer holds the account.
        Until(deviceChanged);
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until(Text(6));
        Assert.False(msystem.CheckUUID());
    }

    [Fact]
    public void LoggingInToTheAccountTheDeviceHoldsKeepsItsBook()
    {
        BootToGarden();
        // The mandrake count is saved before the account exists, so "label_mandrake 1" after the
        // login shows that the garden's book survived logging in again.
        msystem.SaveMandrakeCount(0, 2, 1);
        CreateEmailAccount("kai@garden.test", "leaf1234", "Tom");
        Tap("main_bottom", "TouchedBtn", "title");
        Until("TitlePanel");
        Tap("TitlePanel", "OpenAccount");
        Tap("Account_Main(Clone)", "Login_Syderex");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Type("input_userid", "kai@garden.test");
        Type("input_password", "leaf1234");
        Tap("Account_ResetPass(Clone)", "Login");
        FramesUntil(() => Engine.LoadedLevel == "3_main");
        Until("label_mandrake: \"1\"");
    }

    [Fact]
    public void ThePasswordChangesOnlyAfterTheRightAnswer()
    {
        BootToGarden();
        CreateEmailAccount("ben@garden.test", "leaf1234", "Rex");
        Tap("Menu_Panel(Clone)", "TouchMenuBtn", "Button_ChangePass");
        Until("Menu_ChangePass(Clone)");
        // "Max" is not the answer given when the account was made ("Rex"), so text 213 must appear
        // and the password fields stay locked.
        Type("input_answer", "Max");
        Tap("Menu_ChangePass(Clone)", "Check_Answer");
        Until(Text(213));
        Tap("panel_alert(Clone)", "TouchedOK");
        Type("input_answer", "Rex");
        Tap("Menu_ChangePass(Clone)", "Check_Answer");
        Until("sprite UI_check_nick_1");
        Type("input_resetpw1", "tree5678");
        Type("input_resetpw2", "tree5678");
        Tap("Menu_ChangePass(Clone)", "ResetPassword");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until(Text(341));
        Servers.Account account = Server.Game.Accounts[Memory.Instance.uuid];
        // The server keeps the password in the form made by GetEncPassword, so the new password is
        // compared in that form.
        Assert.Equal(scr_PasswordEnc.GetEncPassword("tree5678"), account.password);
    }

    [Fact]
    public void FacebookLogInNeedsTheAccountThatTheMenuRegistered()
    {
        BootToGarden();
        Tap("main_bottom", "TouchedBtn", "menu6");
        Until("Menu_Panel(Clone)");
        Tap("Menu_Panel(Clone)", "TouchMenuBtn", "Button_Regist");
        Tap("Account_Main(Clone)", "Login_Facebook");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        // The Facebook registration ends some frames later, so the test waits for account type 1
        // on the client before reading the server's account_type.
        FramesUntil(() => Memory.Instance.Account == 1);
        Assert.Equal(1, Server.Game.Accounts[Memory.Instance.uuid].account_type);
    }
}
