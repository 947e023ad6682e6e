using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using OwlDataAssetComponent;
using Servers;
using UnityEngine;
using Xunit;

// A test that plays the game through the example's scenes, against the server stand-in that runs
// in the test process on a free loopback port, where the game's dev settings point.
public abstract class GameTest : WorldTest
{
    static ServerStandIn server;

    protected static ServerStandIn Server { get { return server; } }

    protected GameTest()
    {
        if (server == null)
        {
            server = ServerStandIn.Start(0, ServerStandIn.FindDataFolder());
            string resources = Path.Combine(Path.GetTempPath(), "veltalor-resources-" + server.Port);
            Directory.CreateDirectory(resources);
            foreach (string file in Directory.GetFiles(UnityEngine.Resources.Folder))
                File.WriteAllText(Path.Combine(resources, Path.GetFileName(file)), File.ReadAllText(file).Replace("http://127.0.0.1:18080", server.Url));
            UnityEngine.Resources.Folder = resources;
            Host.Load(Path.Combine(AppContext.BaseDirectory, "scenes"));
        }
        Restart();
    }

    // As the app starting anew on the same device: an empty world and memory, then the first scene.
    protected static void Restart()
    {
        Engine.Reset();
        typeof(Memory).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        foreach (Type bridge in typeof(script_bridge_Util).Assembly.GetTypes())
            if (bridge.Name.StartsWith("script_bridge_")) bridge.GetField("m_Object", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Application.LoadLevelAsync("1_update");
        Frames(2);
    }

    // From the start to the garden (a new device first gives the download consent); the server's
    // record of the player.
    protected static Servers.Account BootToGarden(bool newPlayer = true)
    {
        if (newPlayer)
        {
            Until("panel_confirm(Clone)");
            Tap("panel_confirm(Clone)", "TouchedConfirm");
        }
        Until("TitlePanel");
        Tap("TitlePanel", "GameStart");
        FramesUntil(() => Engine.LoadedLevel == "3_main" && Memory.Instance.SetMenu == "menu1");
        Frames(2);
        return Player;
    }

    // The game server's pages out of reach, asked under a path it does not serve, until the url it
    // gives is put back.
    protected static string CutOff()
    {
        string url = Memory.Instance.serverUrl;
        Memory.Instance.serverUrl = url + "/gone";
        return url;
    }

    protected static Servers.Account Player { get { return Server.Game.Accounts[Memory.Instance.uuid]; } }

    // A row of the loaded settings table changed, as another table would set it.
    protected static void Setting(string name, string value)
    {
        Dictionary<string, List<Dictionary<string, string>>> tables = (Dictionary<string, List<Dictionary<string, string>>>)typeof(OwlDataAssetManager)
            .GetField("tables", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OwlDataAssetManager.Instance);
        tables["db_setting"].Find(r => r["name"] == name)["value"] = value;
    }

    protected static void Tap(string target, string method, string arg = null)
    {
        GameObject go = GameObject.Find(target);
        Assert.True(go != null, "no active object " + target);
        Host.Tap(go, method, arg);
        Frames(2);
    }

    // Runs frames until what the screen shows has the text.
    protected static void Until(string text, double seconds = 15)
    {
        FramesUntil(() => Host.Show().Contains(text), seconds, () => text + " is not shown on\n" + Host.Show());
    }
}
