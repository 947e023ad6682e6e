/*
 * Checks parts of the client that sit outside any one game screen: the menu's mail prompt, the
 * effect controller's effects and the render queue binder, the debug keys and build label, and raw
 * calls to the game server. ToTitle answers the start-up confirm and reaches the title without
 * booting to the garden. Active gathers scene objects by exact name, so effect clones can be
 * counted by position and FSM event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

public class DeviceTests : GameTest
{
    static void ToTitle()
    {
        Until("panel_confirm(Clone)");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("TitlePanel");
    }

    static List<GameObject> Active(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToList();
    }

    // The closed offerwall of the menu's free stars makes the menu ask for the mail it gave.
    [Fact]
    public void TheClosedOfferwallMakesTheMenuAskForMail()
    {
        BootToGarden();
        Setting("adpopcorn_view", "1");
        Tap("main_bottom", "TouchedBtn", "menu6");
        Until("Menu_Panel(Clone)");
        // The mail is added only after the menu is open, so the mailbox prompt comes from the
        // FreeStar tap and not from an earlier screen.
        Player.mails.Add(new Account.Mail { key = 1, text = "Free stars", item_type = 1, item_id = 2, item_count = 5 });
        Tap("Menu_Panel(Clone)", "TouchMenuBtn", "Button_FreeStar");
        Until("You have unopened gifts in your mailbox.");
    }

    /// <summary>
    /// Receiver is the object that Fx_GachaWaitShow calls back by the method name "Done"; got stays
    /// null until that call arrives.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public List<string> got;
        void Done(List<string> arg) { got = arg; }
    }

    [Fact]
    public void EffectsAppearWhereTheyAreAskedAndTheHarvestEffectsComeFromThePool()
    {
        BootToGarden();
        effectControl fx = GameObject.Find("effectControl").GetComponent<effectControl>();
        Vector3 at = new Vector3(7, 9, 95);
        fx.Fx_Money(at, 0);
        fx.Fx_Money(at, 1);
        fx.Fx_Money(at, 2);
        fx.Fx_Dust(at);
        // Four effects are asked for at one point, and exactly three Fx_Icon clones stand there.
        Assert.Equal(3, Active("Fx_Icon(Clone)").Count(g => g.transform.position == at));
        fx.Fx_Rain();
        Assert.Single(Active("Fx_Icon(Clone)"), g => g.transform.position == new Vector3(0, 500, -80));
        GameObject pot = GameObject.Find("Pot1");
        fx.Fx_WaterCanUse(pot.transform, 5);
        // The water can effect stands 20 above and 5 in front of the pot and is sent show_win.
        Assert.Single(Active("Fx_Icon(Clone)"), g => g.transform.position == pot.transform.position + new Vector3(0, 20, -5) && g.GetComponent<PlayMakerFSM>().Fsm.LastEvent == "show_win");

        fx.Fx_Mandrake(pot.transform, "mand_001");
        fx.Fx_Mandrake(pot.transform, "mand_002");
        List<GameObject> shown = Active("Fx_Mandrake(Clone)");
        Assert.Equal(new[] { "mand_001", "mand_002" }, shown.Select(g => g.GetComponent<tk2dSprite>().spriteName));
        Assert.All(shown, g => Assert.Equal("harvest", g.GetComponent<PlayMakerFSM>().Fsm.LastEvent));
        // Two harvests give two icons at 200 in front of the pot, each having emitted once.
        Assert.Equal(2, Active("Fx_Icon(Clone)").Count(g => g.transform.position == pot.transform.position + new Vector3(0, 0, -200) && g.particleEmitter.emitted == 1));

        Receiver target = new GameObject("target").AddComponent<Receiver>();
        fx.Fx_GachaWaitShow("2", target.gameObject, new List<string> { "7" }, "Done");
        Assert.Equal("gacha_2", Active("Fx_GachaWait(Clone)").Single().GetComponent<PlayMakerFSM>().Fsm.LastEvent);
        // The callback comes some frames later; once it has come, the wait effect is gone.
        FramesUntil(() => target.got != null);
        Assert.Equal(new[] { "7" }, target.got);
        Assert.Empty(Active("Fx_GachaWait(Clone)"));

        GameObject panel = new GameObject("panel");
        // The panel is inactive while the child sprite is attached, so the queue of 3100 reaches
        // the child's renderer only when the panel is activated.
        panel.SetActive(false);
        panel.AddComponent<script_2DTKBinder>().m_RenderQue = 3100;
        GameObject sprite = new GameObject("sprite");
        sprite.transform.parent = panel.transform;
        Renderer r = sprite.AddComponent<Renderer>();
        panel.SetActive(true);
        Assert.Equal(3100, r.sharedMaterial.renderQueue);
    }

    [Fact]
    public void TheBuildLabelAndTheTestKeysStayAcrossScenes()
    {
        ToTitle();
        Assert.Contains("DebugInfo: \"Build 1\"", Host.Show());
        string[] boxes = { "panel_alert(Clone)", "panel_alert(Clone)", "panel_confirm(Clone)", "panel_confirm_2btn(Clone)" };
        string[] captions = { "Msgbox", "Alert", "Confirm", "ConfirmTypeTwoBtn" };
        for (int i = 0; i < 4; i++)
        {
            // Keys 1 to 4 open the four test boxes; the two alerts are closed with OK and the two
            // confirms with Cancel.
            Input.KeyUp((i + 1).ToString());
            Until(boxes[i] + "\n  Label_Caption: \"" + captions[i] + "\"");
            Tap(boxes[i], i < 2 ? "TouchedOK" : "TouchedCancel");
        }
    }

    [Fact]
    public void LibraryCallsPostKeyValuePairsToTheGameServer()
    {
        ToTitle();
        GetServerTimeResult time = null;
        int failed = 0;
        Veltalor.NetworksUtility.QueryToServer<GetServerTimeResult>("ajax_GetServerTime.aspx", r => time = r, (c, m) => failed = c);
        // The trailing "dangling" has no value, and uuid "none" names no account, so this call
        // must fail with NotExistAccountFromUUID.
        Veltalor.NetworksUtility.QueryToServer<GetCurrencyResult>("ajax_GetCurrency.aspx", r => { }, (c, m) => failed = c, "user_key", "1", "uuid", "none", "dangling");
        FramesUntil(() => time != null && failed != 0);
        Assert.True(Math.Abs((time.server_datetime - DateTime.Now).TotalSeconds) < 60);
        Assert.Equal(GameSide.NotExistAccountFromUUID, failed);
        // Friend limits: 100 gives 20, 150 gives 22, and 1000 gives 30.
        Assert.Equal(new[] { 20, 22, 30 }, new[] { 100, 150, 1000 }.Select(GlobalConsts.GetMaxFriend));
    }
}
