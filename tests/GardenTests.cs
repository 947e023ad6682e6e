/*
 * Exercises the garden: pots and their flowers, watering, harvesting, buying pots, planting seeds,
 * the sprinkler and ladybugs. Each test boots a new player, keeps the server's record in a and
 * edits it directly to stage a case such as ripe flowers, an expired seed or a thin purse, then
 * taps the client and checks what it shows and what the server now holds. Ripen and SeedList push
 * such edits to the client and wait until it has taken them, so later taps see the same state.
 */
using System;
using Servers;
using UnityEngine;
using Xunit;

public class GardenTests : GameTest
{
    Account a;

    // A new player in the garden; a: the server's record of them.
    void Garden()
    {
        a = BootToGarden();
    }

    // The client's end time of pod 1.
    static string End() { return msystem.LoadFlowerTime("1")[2]; }

    void Alerted(string text)
    {
        Until(text);
        Tap("panel_alert(Clone)", "TouchedOK");
    }

    // Every flower ripe on the server, then synced by the client.
    void Ripen()
    {
        // Kept so the wait below can tell the sync has landed: pod 1's end only changes once the
        // client has read the new server times. The two extra frames let the ripe sprites be drawn
        // before they are read.
        string end = End();
        foreach (Account.Flower f in a.flowers.Values) f.end = DateTime.Now.AddSeconds(-1);
        Tap("sceneControl", "SyncFlowerData");
        FramesUntil(() => End() != end);
        Frames(2);
    }

    static string Sprite(string name) { return GameObject.Find(name).GetComponent<tk2dBaseSprite>().spriteName; }

    [Fact]
    public void GardenShowsPotsFlowersAndDayOrNightAndSyncsFlowers()
    {
        Garden();
        Assert.Contains("PotBuy_Text: \"Pot 4\"", Host.Show());
        Garden_Flower f = GameObject.Find("Pot1/Flower1").GetComponent<Garden_Flower>();
        Assert.Equal("UI_time_m time_seed_1", f._time_show.spriteName + " " + f._time_bg.spriteName);
        int hour = DateTime.Now.Hour;
        Assert.Equal(hour >= 6 && hour < 18 ? "Garden_BG_0" : "Garden_BG_1", Sprite("obj_bg"));

        // Pod 2 with mandrakeid 0 ripens into a different sprite from pod 1.
        a.flowers[2].mandrakeid = 0;
        Ripen();
        Assert.Equal("flower_0_4", Sprite("Pot1/Flower1"));
        Assert.Equal("flower_jabcho_4", Sprite("Pot1/Flower2"));
    }

    [Fact]
    public void WateringFromTheFlowerInfoShortensItsTime()
    {
        Garden();
        DateTime end = a.flowers[1].end;
        Tap("Pot1/Flower1", "TouchedFlower");
        Assert.Contains("Object_titleTxt: \"Meadow Seed\"\n  Object_timebar\n  Object_timeTxt: \"0day 00:", Host.Show());
        // Each can takes 10 minutes off, from 3 cans on the server: needing 2 leaves 1 can and an
        // end 20 minutes earlier.
        int need = GameObject.Find("Garden_Flower_info(Clone)").GetComponent<Garden_Flower_info>().WaterNeedCount;
        Tap("Garden_Flower_info(Clone)", "UseWater");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        FramesUntil(() => GameObject.Find("Garden_Flower_info(Clone)") == null);
        Assert.Equal(3 - need, a.items[140]);
        Assert.Equal(end.AddMinutes(-10 * need), a.flowers[1].end);
    }

    [Fact]
    public void HarvestingAFlowerThenItsPotPaysReplantsAndAFirstFindRains()
    {
        Garden();
        a.flowers[4].mandrakeid = 0;
        Ripen();
        int coins = 0;
        // Pay by mandrakeid 0 to 3 is 0, 10, 15 or 20 coins, summed over pods 1 to 3; ids 1, 2 and
        // 3 would give 45 and a purse of 1045.
        for (int pod = 1; pod <= 3; pod++) coins += new[] { 0, 10, 15, 20 }[a.flowers[pod].mandrakeid];
        Tap("Pot1/Flower1", "TouchedFlower");
        // The first find of a mandrake grants one rain; closing the window spends it on pod 1,
        // whose end was moved an hour out, taking off 300 seconds and leaving no rain.
        Until("NewFind_Mandrake(Clone)");
        Assert.Equal(1, a.rains);
        DateTime end = a.flowers[1].end = DateTime.Now.AddHours(1);
        Tap("NewFind_Mandrake(Clone)", "CloseWin");
        FramesUntil(() => DateTime.Parse(End()) > DateTime.Now.AddMinutes(30));
        Frames(2);
        Assert.Equal(0, a.rains);
        Assert.Equal(end.AddSeconds(-300), a.flowers[1].end);

        // Touching the pot collects pods 2 to 4 and replants them; the wait ends once all three
        // have future ends again.
        Tap("Pot1", "TouchedPot");
        Assert.Equal("next_wait", GameObject.Find("Pot1").GetComponent<PlayMakerFSM>().Fsm.LastEvent);
        FramesUntil(() => a.flowers[2].end > DateTime.Now && a.flowers[3].end > DateTime.Now && a.flowers[4].end > DateTime.Now);
        Assert.Equal(1000 + coins, a.money);
        Until("label_coins: \"" + (1000 + coins) + "\"");
    }

    [Fact]
    public void PotInfoShowsItsSeedAndTimeAndOpensTheSeedList()
    {
        Garden();
        Tap("Pot1", "TouchedPot");
        string info = Host.Show();
        Assert.Contains("Object_titleTxt: \"Growing: Meadow Seed\"", info);
        Assert.Contains("Object_timeTxt: \"05:59:", info);
        Assert.Contains("6: sprite mandrake_r_empty", info);
        Tap("Garden_Pot_info(Clone)", "OpenSeedList");
        Assert.Null(GameObject.Find("Garden_Pot_info(Clone)"));
        Assert.Contains("name: \"Mystery Seed\"", Host.Show());
    }

    [Fact]
    public void BuyingAPotTakesItsPriceAndTooFewStarsGoToTheShop()
    {
        Garden();
        // A coin pot costs 500 of the 1000 coins and fills cool-time slot 6 with item 1001; the
        // next pot asks 20 stars, more than the 10 held, so slot 7 stays empty.
        Tap("Pot2", "TouchedPotBuy");
        Tap("panel_open_pot(Clone)", "OpenCoin");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("label_coins: \"500\"");
        Assert.Equal(500, a.money);
        Assert.Equal(1001, a.cooltimes[6].item_id);
        Assert.DoesNotContain("Pot2_buy", Host.Show());

        Tap("Pot3", "TouchedPotBuy");
        Assert.Contains("buy_now_price_label: \"20\"", Host.Show());
        Tap("panel_open_pot(Clone)", "OpenStar");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("not have enough stars");
        Assert.False(a.cooltimes.ContainsKey(7));
    }

    // Opens pot 1's seed list once the server and the client agree its seed has run out.
    void SeedList()
    {
        // Expiring pot 1's seed slot on the server and syncing is what lets the pot open its seed
        // list.
        a.cooltimes[5].end = DateTime.Now.AddSeconds(-1);
        Tap("sceneControl", "SyncCooltimeData");
        Alerted("synchronized");
        Tap("Pot1", "TouchedPot");
    }

    void Plant(string slot)
    {
        // Picks the grid slot, buys it and passes both confirmations.
        Tap("Shop_PotList(Clone)/Object_Grid/" + slot, "TouchedItem");
        Tap("Object_Detail_view", "BuyItem");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Tap("panel_confirm_2btn(Clone)", "TouchedConfirm2");
    }

    [Fact]
    public void SeedsBoughtOrDrawnArePlantedAtTheirPriceAndAnEventSeedForFree()
    {
        GameEvent e = new GameEvent { event_key = 801, event_type = 1, excute_id = 3, start = DateTime.Now.AddHours(-1), end = DateTime.Now.AddHours(1) };
        // The event goes on the shared server and is removed in finally, so even a failing test
        // leaves no free seed behind.
        Server.Game.Events.Add(e);
        try
        {
            Garden();
            SeedList();
            // Forest Seed costs 300, taking 1000 to 700; Seed1 draws one of 1001 to 1003 for
            // another 300, leaving 400.
            Plant("Seed4");
            Alerted("Forest Seed has been planted");
            Assert.Equal(1002, a.cooltimes[5].item_id);
            Assert.Equal(700, a.money);

            SeedList();
            Plant("Seed1");
            Alerted("has been planted");
            Assert.InRange(a.cooltimes[5].item_id, 1001, 1003);
            Assert.Equal(400, a.money);

            SeedList();
            // With the server cut off planting fails; once the url is restored the event plants
            // Moonlight Seed without spending stars, still 10, and marks event 801 used.
            string url = CutOff();
            Plant("Seed2");
            Alerted("Could not connect");
            Memory.Instance.serverUrl = url;
            Plant("Seed2");
            Alerted("Moonlight Seed has been planted");
            Assert.Equal(2003, a.cooltimes[5].item_id);
            Assert.Equal(10, a.star);
            Assert.Contains("label_stars: \"10\"", Host.Show());
            Assert.Contains(801, a.used_events);
        }
        finally { Server.Game.Events.Remove(e); }
    }

    [Fact]
    public void PlantingWithAStaleSeedOrPurseSyncsItAndTooLittleMoneyGoesToTheShop()
    {
        Garden();
        SeedList();
        // The seed is changed behind the client, so the server refuses and the client resyncs to
        // seed 3. A purse cut to 100 is likewise refused and synced, and only then does the client
        // itself send the player to the shop.
        a.cooltimes[5].item_id = 1003;
        Plant("Seed3");
        Alerted("Could not connect");
        Alerted("synchronized");
        Assert.Equal("3", msystem.LoadCoolTime(5)[3]);
        Assert.Equal(1000, a.money);

        a.money = 100;
        Plant("Seed3");
        Until("label_coins: \"100\"");
        Alerted("Could not connect");
        Alerted("synchronized");
        Plant("Seed3");
        Until("not have enough coins");
        Assert.Equal(1003, a.cooltimes[5].item_id);
    }

    [Fact]
    public void TheSprinklerRainsWhenReadyAndOtherwiseShowsItsTime()
    {
        Garden();
        DateTime end = a.flowers[3].end;
        // Rain takes 600 seconds off pod 3 and starts an hour's cool time; touching again during
        // it shows the time left. Clearing the cached slot and loading again restores slot 1.
        Tap("0_Sprinkler", "RainBtnTouch");
        FramesUntil(() => GameObject.Find("0_Sprinkler").GetComponent<PlayMakerFSM>().Fsm.LastEvent == "stop_ani");
        Assert.Equal(end.AddSeconds(-600), a.flowers[3].end);
        Assert.InRange(a.cooltimes[1].RestSeconds(DateTime.Now), 3590, 3600);
        Tap("0_Sprinkler", "RainBtnTouch");
        Assert.Contains("Object_Name: \"Garden Sprinkler\"", Host.Show());
        Assert.Contains("Object_Time: \"00:59:", Host.Show());

        Memory.Instance.LoadCoolTime[1] = null;
        Tap("0_Sprinkler", "LoadGardenItem");
        Assert.Equal("1", msystem.LoadCoolTime(1)[3]);
    }

    // Placed by hand until it shows, then touched.
    static void Touch(string bug)
    {
        PlayMakerFSM fsm = GameObject.Find(bug).GetComponent<PlayMakerFSM>();
        // Moves and touches until the bug's machine reports kill, giving up after 200 tries so a
        // bug that never shows cannot hang the test.
        for (int i = 0; i < 200 && fsm.Fsm.LastEvent != "kill"; i++)
        {
            Tap(bug, "SetPos");
            Tap(bug, "Touched");
        }
    }

    [Fact]
    public void ALadybugPaysOnceItsCoolTimeIsOverAndNotBefore()
    {
        Garden();
        // Ladybug0 pays 10 coins and restarts a 30-second cool time; with slot 11 still 5 minutes
        // from ending, the next touch is refused and the stars stay 10.
        FramesUntil(() => GameObject.Find("Ladybug0").GetComponent<PlayMakerFSM>().Fsm.LastEvent == "next", 30);
        Tap("Ladybug0", "Touched");
        Until("label_coins: \"1010\"");
        Assert.InRange(a.cooltimes[10].RestSeconds(DateTime.Now), 29, 30);

        a.cooltimes[11].end = DateTime.Now.AddMinutes(5);
        Touch("Ladybug1");
        Alerted("Could not connect");
        Assert.Equal(10, a.star);
    }

    [Fact]
    public void TheServerRefusesAPotOrWaterThePlayerCannotPayFor()
    {
        Garden();
        // At 100 coins the 500-coin pot is refused by the server, and the loading panel must still
        // close. With no cans left, watering is refused and pod 1 keeps its future end.
        a.money = 100;
        Tap("Pot2", "TouchedPotBuy");
        Tap("panel_open_pot(Clone)", "OpenCoin");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Alerted("Could not connect");
        Assert.Null(GameObject.Find("panel_loading(Clone)"));
        Assert.False(a.cooltimes.ContainsKey(6));

        a.items[140] = 0;
        Tap("Pot1/Flower1", "TouchedFlower");
        Tap("Garden_Flower_info(Clone)", "UseWater");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Alerted("Could not connect");
        Assert.True(a.flowers[1].end > DateTime.Now);
    }
}
