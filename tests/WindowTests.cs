/*
 * Checks the window queue on the running game. An alert raised while a confirm is open waits until
 * the confirm closes, and a box that a tab switch closes makes room for the next one.
 */
using UnityEngine;
using Xunit;

public class WindowTests : GameTest
{
    [Fact]
    public void AQueuedAlertOpensOnlyAfterTheConfirmBeforeItClosesAndTheConfirmReachesItsMethod()
    {
        Until("panel_confirm(Clone)");
        Main_Control.GetInstance().Alert("Second box", "Close", 0, "");
        Frames(3);
        string screen = Host.Show();
        Assert.Contains("Label_Caption: \"Game data must be downloaded", screen);
        Assert.Contains("Label_Button: \"OK\"", screen);
        Assert.DoesNotContain("Second box", screen);

        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("Label_Caption: \"Second box\"");
        // Confirming the download stores AgreeAssetDownload as true before the queued alert opens.
        Assert.True(Load.LoadBool("AgreeAssetDownload"));
        Assert.Contains("Label_Button: \"Close\"", Host.Show());

        Tap("panel_alert(Clone)", "TouchedOK");
        Assert.Null(GameObject.Find("panel_alert(Clone)"));
    }

    [Fact]
    public void ABoxThatATabClosesLetsTheNextBoxShow()
    {
        BootToGarden();
        Main_Control.GetInstance().Alert("First box", "OK", 0, "");
        Until("First box");
        // The menu5 tab closes the open alert, so the next alert can show.
        Tap("main_bottom", "TouchedBtn", "menu5");
        Assert.Null(GameObject.Find("panel_alert(Clone)"));
        Main_Control.GetInstance().Alert("Second box", "OK", 0, "");
        Until("Second box");
    }
}
