/*
 * Exercises small library pieces against a fresh engine world from WorldTest: the message box
 * broker's one-at-a-time queue, ConnectInfo's download and choice of entry, the nickname filter
 * and the password encoding. Nothing waits on threads; every asynchronous step is driven by
 * stepping engine frames with Frames or FramesUntil.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LibraryTests : WorldTest
{
    [Fact]
    public void MessageBoxBrokerOpensOneBoxAtATimeAfterTheLastCloses()
    {
        MessageBoxBroker broker = MessageBoxBroker.GetInstance();
        int opened = 0;
        // The second show request is queued. Four more frames still leave the count at 1, and only
        // SetMessageBoxClosed lets the queued callback run on the next frame. GetInstance must
        // keep returning the same broker throughout.
        broker.SetMessageBoxShow(() => opened++);
        broker.SetMessageBoxShow(() => opened++);
        Frames(1);
        Assert.Equal(1, opened);
        Frames(3);
        Assert.Equal(1, opened);
        broker.SetMessageBoxClosed();
        Frames(1);
        Assert.Equal(2, opened);
        Assert.Same(broker, MessageBoxBroker.GetInstance());
    }

    /// <summary>
    /// A null json writes no file, so the file URL names nothing and the download fails. Either
    /// way, frames are stepped until one of the two callbacks fires, and the out flags report which
    /// one did.
    /// </summary>
    ConnectInfo Download(string json, string version, out bool ok, out bool failed)
    {
        string file = Path.Combine(Folder, "connect.json");
        if (json != null) File.WriteAllText(file, json);
        ConnectInfo info = new GameObject("connect").AddComponent<ConnectInfo>();
        bool done = false, error = false;
        info.DownloadConnectInfo("file://" + file, () => done = true, () => error = true, version);
        FramesUntil(() => done || error);
        ok = done; failed = error;
        return info;
    }

    [Fact]
    public void ConnectInfoTakesTheEntryOfTheVersionElseTheFirst()
    {
        string json = "{\"connectinfo\":[{\"version\":\"1.0\",\"game\":\"g1\",\"resource\":\"r1\"},{\"version\":\"1.1\",\"game\":\"g2\",\"resource\":\"r2\"}]}";
        bool ok, failed;
        ConnectInfo matched = Download(json, "1.1", out ok, out failed);
        Assert.True(ok);
        Assert.Equal("g2", matched.GameServerUrl);
        Assert.Equal("r2", matched.ResourceServerUrl);
        // No entry carries version 9.9, so the first entry, version 1.0, supplies both URLs.
        ConnectInfo fallback = Download(json, "9.9", out ok, out failed);
        Assert.Equal("g1", fallback.GameServerUrl);
        Assert.Equal("r1", fallback.ResourceServerUrl);
    }

    [Fact]
    public void ConnectInfoCallsTheErrorCallbackWhenTheDownloadFails()
    {
        bool ok, failed;
        ConnectInfo info = Download(null, "1.0", out ok, out failed);
        Assert.True(failed);
        Assert.False(ok);
        Assert.Null(info.GameServerUrl);
    }

    [Theory]
    [InlineData("あいうえお", true)]
    [InlineData("abc", false)]
    [InlineData("abcdefghi", false)]
    [InlineData("abc!d", false)]
    public void NicknameFilterAcceptsFourToEightAllowedCharacters(string nick, bool valid)
    {
        Assert.Equal(valid, NicknameFilter.IsValid(nick));
    }

    [Fact]
    public void PasswordIsTheUrlEscapedBase64OfItsSha256()
    {
        Assert.Equal("XohImNooBHFR0OVvjcYpJ3NgPQ1qq73WKhHvch0VQtg%3D", scr_PasswordEnc.GetEncPassword("password"));
    }
}
