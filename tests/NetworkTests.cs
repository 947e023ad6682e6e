/*
 * Sends real requests from the game's HTTP and download components to two ServerStandIn servers.
 * One is started on the found data folder as the game server, the other on a per-test data folder
 * for resources, and Memory.Instance is pointed at both. Each helper adds the component to a new
 * GameObject, starts a request with callbacks and steps frames until a callback fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Servers;
using UnityEngine;
using Xunit;

public class NetworkTests : WorldTest
{
    /// <summary>
    /// Both servers start in the constructor and stop in Dispose, before the base resets the engine
    /// and deletes Folder.
    /// </summary>
    readonly ServerStandIn server, resources;
    readonly string data;

    public NetworkTests()
    {
        data = Path.Combine(Folder, "data");
        Directory.CreateDirectory(Path.Combine(data, "Bundles", "Android"));
        server = ServerStandIn.Start(0, ServerStandIn.FindDataFolder());
        resources = ServerStandIn.Start(0, data);
        Memory.Instance.serverUrl = server.Url;
        Memory.Instance.serverUrl_Resource = resources.Url;
    }

    public override void Dispose()
    {
        server.Stop(); resources.Stop();
        base.Dispose();
    }

    static T Add<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

    /// <summary>
    /// An empty form for pages that take no fields.
    /// </summary>
    static readonly Dictionary<string, string> None = new Dictionary<string, string>();
    /// <summary>
    /// Set by Structured's error callback. Structured keeps waiting while it is 0, so an error
    /// reported with code 0 would end only in the timeout.
    /// </summary>
    int error;

    // The answer, or null after the failure callback.
    static XmlDocument Form(string page, Dictionary<string, string> form)
    {
        XmlDocument xml = null;
        bool failed = false;
        Add<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/" + page + ".aspx", form, r => xml = r, () => failed = true);
        FramesUntil(() => xml != null || failed);
        return xml;
    }

    // The answer, or null with the error callback's code in error.
    T Structured<T>(string page, Dictionary<string, string> form) where T : class
    {
        T answer = null;
        error = 0;
        Add<HttpRequester_ForStructure>().Request_For_Structured<T>(Memory.Instance.serverUrl + "/" + page + ".aspx", form, r => answer = r, (c, m) => error = c);
        FramesUntil(() => answer != null || error != 0);
        return answer;
    }

    [Fact]
    public void FormAndStructuredRequestsReachTheServerAndReadTheAnswers()
    {
        GetServerTimeResult time = Structured<GetServerTimeResult>("ajax_GetServerTime", None);
        // The server's time must fall within 5 seconds before and 1 second after the local clock.
        Assert.InRange((time.server_datetime - DateTime.Now).TotalSeconds, -5, 1);

        Assert.Equal("0", Form("ajax_CreateNewUser", None).SelectSingleNode("//error/@code").Value);
    }

    [Fact]
    public void NetworkErrorsReachTheFailureCallbacks()
    {
        Assert.Null(Form("ajax_NoSuchPage", None));
        Assert.Null(Structured<GetServerTimeResult>("ajax_NoSuchPage", None));
        // A missing page produces the error code -1.
        Assert.Equal(-1, error);
    }

    [Theory]
    [InlineData("version=1.10\nstate=1", "1.9", false, 0)]
    [InlineData("version=1.10", "1.10", false, 1)]
    [InlineData("version=1.0\nstate=2", "1.0", false, 2)]
    [InlineData("version=4", "3", true, 0)]
    [InlineData("version=4", "4", true, 1)]
    public void VersionFilesAskForAnUpdateOrMaintenance(string file, string version, bool content, int expected)
    {
        File.WriteAllText(Path.Combine(data, "version.txt"), file);
        int state = -1;
        string seen = null;
        VersionChecker checker = Add<VersionChecker>();
        if (content) checker.IsAvailableConVersion(resources.Url + "/", version, (s, v) => { seen = v; state = s; });
        else checker.IsAvailableVersion(resources.Url + "/", version, s => state = s);
        FramesUntil(() => state != -1);
        Assert.Equal(expected, state);
        if (content) Assert.Equal("4", seen);
    }

    [Fact]
    public void BundlesListedAtANewerVersionOrMissingAreDownloadedAgain()
    {
        string android = Path.Combine(data, "Bundles", "Android");
        // The list puts a at version 2 and b and c at 1, while PlayerPrefs records all three at 1
        // and c has no local file. So only a (newer) and c (missing) are fetched, and b keeps its
        // "held" content.
        File.WriteAllText(Path.Combine(android, "list.cfg"), "a.unity3d 2\nb.unity3d 1\nc.unity3d 1\n");
        foreach (string name in new[] { "a", "b", "c" })
        {
            Directory.CreateDirectory(Path.Combine(android, name));
            File.WriteAllText(Path.Combine(android, name, "db_" + name + ".txt"), name);
            PlayerPrefs.SetString("AB_VER_" + name + ".unity3d", "1");
            if (name != "c") File.WriteAllText(Path.Combine(Folder, name + ".unity3d"), "held");
        }
        AssetBundleLoader loader = Add<AssetBundleLoader>();
        // The total is negative until the list has been read, so the predicate holds only once a
        // real total has been loaded.
        Func<bool> loaded = () => loader.GetTotalFileNumberToLoad() >= 0 && loader.GetLoadedFileNumber() == loader.GetTotalFileNumberToLoad();
        loader.SetUpdateListFile(resources.Url, "Bundles", "list.cfg");
        bool retried = false;
        loader.LoadAssetBundles(() => retried = true);
        FramesUntil(loaded);
        Assert.Equal(2, loader.GetTotalFileNumberToLoad());
        Assert.Equal("2", PlayerPrefs.GetString("AB_VER_a.unity3d"));
        Assert.Equal("held", File.ReadAllText(Path.Combine(Folder, "b.unity3d")));

        AssetBundle a = null;
        loader.GetSingleAssetBundle("a.unity3d", b => a = b);
        FramesUntil(() => a != null);
        Assert.Equal("a", ((TextAsset)a.Load("db_a")).text);

        // Forcing fetches all three bundles again, overwriting b.
        loader.ForceLoadAssetBundles();
        FramesUntil(loaded);
        Assert.Equal(3, loader.GetTotalFileNumberToLoad());
        Assert.NotEqual("held", File.ReadAllText(Path.Combine(Folder, "b.unity3d")));

        // A list file that is not there makes the loader call the retry callback.
        loader.SetUpdateListFile(resources.Url, "Bundles", "missing.txt");
        loader.LoadAssetBundles(() => retried = true);
        FramesUntil(() => retried);
    }
}
