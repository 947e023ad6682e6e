using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    // From the update scene to the garden: consent, bundles, tables, version, account, server time,
    // icons, the title, a new account from the server, its data, and the garden with its first pot.
    void Garden(bool newPlayer)
    {
        BootToGarden(newPlayer);
        string garden = Host.Show();
        Assert.Contains("label_coins: \"1000\"", garden);
        Assert.Equal("3_main", Engine.LoadedLevel);
        Assert.Contains("Pot2_buy", garden);
        Assert.Contains("Flower1: sprite flower_", garden);
        Assert.DoesNotContain("Pot1_buy", garden);
    }

    [Fact]
    public void NewPlayerBootsToTheGardenAndComesBackAsAKnownPlayer()
    {
        Garden(true);
        string uuid = Memory.Instance.uuid;
        Assert.False(string.IsNullOrEmpty(uuid));
        Assert.Equal(uuid, PlayerPrefs.GetString("UUID"));

        Restart();
        FramesUntil(() => Memory.Instance.serverUrl != null);
        string url = CutOff();
        Until("Could not reach the server. Try again?");
        Memory.Instance.serverUrl = url;
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Garden(false);
        Assert.Equal(uuid, Memory.Instance.uuid);
    }

    [Fact]
    public void ThePrivacyConsentIsAskedUntilItsVersionIsAccepted()
    {
        Until("panel_confirm(Clone)");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("TitlePanel");
        Tap("Privacy", "AgreePrivacy");
        Restart();
        Until("TitlePanel");
        Frames(2);
        Assert.Null(GameObject.Find("Privacy"));
    }
}
