using System;
using System.Collections.Generic;
using System.Linq;
using com.unity3d.player;
using com.veltalor.libs;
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

    [Fact]
    public void DeviceBridgesAnswerFromThisMachineThroughTheirReceivers()
    {
        string token = null;
        script_bridge_Push.m_eventhandler_Initialized = t => token = t;
        try
        {
            Restart();
            FramesUntil(() => token != null);
        }
        finally { script_bridge_Push.m_eventhandler_Initialized = null; }
        Assert.Equal(script_bridge_Push.GetPushToken(), token);
        script_bridge_DeviceInfo.DeviceInfo info = script_bridge_DeviceInfo.GetDeviceInfo();
        Assert.Equal(Environment.OSVersion.Version.ToString(), info.m_Version);
        Assert.NotEqual("Unknown", info.m_OS);
        Assert.NotEqual("Unknown", info.m_Model);
        script_bridge_Util.SetClipboard("K3Y");
        Assert.Equal("K3Y", lib_Util.Clipboard);
        Assert.False(script_bridge_Util.IsAppInstalled("com.kayac.nakamap", "nakamap"));
        int lobi = lib_Util.LobiOpened;
        script_bridge_Util.OpenLobi();
        Assert.Equal(lobi + 1, lib_Util.LobiOpened);
    }

    // The session follows the app, the closed offerwall makes the garden ask for its mail, Flurry
    // keeps its events.
    [Fact]
    public void AdsAndAnalyticsKeepWhatTheyAreAskedAndTheOfferwallChecksTheMail()
    {
        IgaworksUnityPluginAOS.Calls.Clear();
        Restart();
        Assert.Equal(new[] { "InitPlugin", "Common.startApplication", "Adpopcorn.setAdpopcornOfferwallEventListener", "Common.startSession" }, IgaworksUnityPluginAOS.Calls.Take(4));
        BootToGarden();
        IgaworksUnityPluginAOS.Calls.Clear();
        Tap("sceneControl", "OnApplicationPause", "True");
        Tap("sceneControl", "OnApplicationPause", "False");
        Assert.Equal(new[] { "Common.endSession", "Common.startSession" }, IgaworksUnityPluginAOS.Calls);

        Server.Game.Accounts[Memory.Instance.uuid].mails.Add(new Account.Mail { key = 1, text = "Free stars", item_type = 1, item_id = 2, item_count = 5 });
        IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();
        Until("label_mail_count: \"1\"");
        scr_Flurry.WriteLogEvent("shop_open");
        Assert.Equal("shop_open", UnityPlayerActivity.FlurryEvents.Last());
    }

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
        Assert.Equal(3, Active("Fx_Icon(Clone)").Count(g => g.transform.position == at));
        fx.Fx_Rain();
        Assert.Single(Active("Fx_Icon(Clone)"), g => g.transform.position == new Vector3(0, 500, -80));
        GameObject pot = GameObject.Find("Pot1");
        fx.Fx_WaterCanUse(pot.transform, 5);
        Assert.Single(Active("Fx_Icon(Clone)"), g => g.transform.position == pot.transform.position + new Vector3(0, 20, -5) && g.GetComponent<PlayMakerFSM>().Fsm.LastEvent == "show_win");

        fx.Fx_Mandrake(pot.transform, "mand_001");
        fx.Fx_Mandrake(pot.transform, "mand_002");
        List<GameObject> shown = Active("Fx_Mandrake(Clone)");
        Assert.Equal(new[] { "mand_001", "mand_002" }, shown.Select(g => g.GetComponent<tk2dSprite>().spriteName));
        Assert.All(shown, g => Assert.Equal("harvest", g.GetComponent<PlayMakerFSM>().Fsm.LastEvent));
        Assert.Equal(2, Active("Fx_Icon(Clone)").Count(g => g.transform.position == pot.transform.position + new Vector3(0, 0, -200) && g.particleEmitter.emitted == 1));

        Receiver target = new GameObject("target").AddComponent<Receiver>();
        fx.Fx_GachaWaitShow("2", target.gameObject, new List<string> { "7" }, "Done");
        Assert.Equal("gacha_2", Active("Fx_GachaWait(Clone)").Single().GetComponent<PlayMakerFSM>().Fsm.LastEvent);
        FramesUntil(() => target.got != null);
        Assert.Equal(new[] { "7" }, target.got);
        Assert.Empty(Active("Fx_GachaWait(Clone)"));

        GameObject panel = new GameObject("panel");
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
        Veltalor.NetworksUtility.QueryToServer<GetCurrencyResult>("ajax_GetCurrency.aspx", r => { }, (c, m) => failed = c, "user_key", "1", "uuid", "none", "dangling");
        FramesUntil(() => time != null && failed != 0);
        Assert.True(Math.Abs((time.server_datetime - DateTime.Now).TotalSeconds) < 60);
        Assert.Equal(GameSide.NotExistAccountFromUUID, failed);
        Assert.Equal(RuntimePlatform.Android, Veltalor.ConstructingUtility.GetPlatform());
        Assert.Equal(new[] { 14, 20, 22, 30 }, new[] { 45, 100, 150, 1000 }.Select(GlobalConsts.GetMaxFriend));
    }
}
