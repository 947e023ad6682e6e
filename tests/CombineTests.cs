/*
 * Tests the crafting panel: unlocking it, drawing materials, crafting a recipe's mandrake, fusing
 * and selling materials, and what happens when the server refuses. Small helpers edit the server
 * Account and the client's saved data side by side, so both start out agreeing. Hold with both
 * false, and the direct server edits in the last test, make them differ on purpose. Draw and Found
 * wrap a button's confirm window and the result window that follows it, and SameMaterials then
 * checks that both sides hold the same materials.
 */
using System;
using Servers;
using UnityEngine;
using Xunit;

public class CombineTests : GameTest
{
    /// <summary>
    /// NoServer is the start of the alert shown for every refused request below.
    /// </summary>
    const string Panel = "Combine_Panel(Clone)", NoServer = "Could not connect to the server";

    // A new player's garden; with illust, the trip of the first illust made (both sides).
    static Account Garden(bool illust)
    {
        BootToGarden();
        Account a = Server.Game.Accounts[Memory.Instance.uuid];
        if (illust) Illust(a);
        Tap("main_bottom", "TouchedBtn", "menu2");
        Until(Panel);
        return a;
    }

    static void Illust(Account a)
    {
        // The illust is marked explored on the server and saved on the client, so both sides see
        // it as held.
        a.explored[102] = 1;
        msystem.SaveTamhumData(102);
    }

    static Account Crafting()
    {
        Account a = Garden(true);
        Tap(Panel, "OpenCombineSystem");
        Says("Crafting is now open!");
        return a;
    }

    static void Says(string text, string panel = "panel_alert(Clone)", string method = "TouchedOK")
    {
        Until(text);
        Tap(panel, method);
    }

    // Materials held on the server and, when both, in the client's memory too.
    static void Hold(Account a, int id, int count, bool both = true)
    {
        // With both false only the client's memory changes, which makes the server refuse what the
        // client believes it can pay.
        if (both) a.materials[id] = count;
        Memory.Instance.MaterialData.Set(id, count);
    }

    static void SameMaterials(Account a)
    {
        int n;
        // Ids 1 to 5 are compared; an id missing from the server's dictionary counts as 0, the
        // same as an empty client slot.
        for (int id = 1; id <= 5; id++) Assert.Equal(a.materials.TryGetValue(id, out n) ? n : 0, Memory.Instance.MaterialData.Get(id));
    }

    static void Coins(Account a, int n)
    {
        a.money = n;
        // Client user data slot 1 holds the coins, as the last test reads it back with
        // LoadUserData()[1].
        msystem.ChangeUserData(1, n);
    }

    // Cheerful Moss, the mandrake that recipe 1 needs.
    static void Moss(Account a)
    {
        // Recipe 1 needs this mandrake on both sides: harvested[2] on the server and the saved
        // count on the client.
        a.harvested[2] = 1;
        msystem.SaveMandrakeCount(0, 2, 1);
    }

    static int Count(Account a) { int n = 0; foreach (int c in a.materials.Values) n += c; return n; }

    // A draw button pressed and its confirm window answered.
    static void Draw(string button)
    {
        // Ticket buttons call GetMaterialItemTicket and the others GetMaterialItem. For example,
        // Draw("Ticket_B") waits for "material ticket?" in panel_confirm, while "Gacha_2" waits
        // for "premium material?" in panel_confirm_money.
        Tap(Panel, button.StartsWith("Ticket") ? "GetMaterialItemTicket" : "GetMaterialItem", button);
        Says(button == "Gacha_1" ? "material for free?" : button == "Gacha_2" ? "premium material?" : "material ticket?",
            button.StartsWith("Ticket") ? "panel_confirm(Clone)" : "panel_confirm_money(Clone)", "TouchedConfirm");
    }

    static void Found(string text = "Object_info_name: \"You got it!\"")
    {
        Until(text);
        Tap("NewFind_Mandrake(Clone)", "CloseWin");
    }

    [Fact]
    public void CraftingOpensForItsPriceOnlyOnceAnIllustIsHeld()
    {
        Account a = Garden(false);
        // Before any illust is held, the locked view shows the tutorial sprite and the 1000 price
        // and no open button. Tapping open anyway only loads: cooltime 4 is not created and
        // Panel_Unlock stays.
        string locked = Host.Show();
        Assert.Contains("sprite tutorial_20", locked);
        Assert.Contains("Open_Price_Value: \"1000\"", locked);
        Assert.DoesNotContain("Btn_OpenBtn", locked);
        Tap(Panel, "OpenCombineSystem");
        FramesUntil(() => GameObject.Find("panel_loading(Clone)") == null);
        Assert.False(a.cooltimes.ContainsKey(4));
        Assert.Contains("Panel_Unlock", Host.Show());

        Illust(a);
        Tap(Panel, "ShowCombineMain");
        Assert.Contains("Btn_OpenBtn", Host.Show());
        Tap(Panel, "OpenCombineSystem");
        Says("Crafting is now open!");
        // Opening creates cooltime 4 (the free draw) and takes the price, leaving 0 coins.
        Assert.True(a.cooltimes.ContainsKey(4));
        Assert.Equal(0, a.money);
        string open = Host.Show();
        Assert.Contains("label_coins: \"0\"", open);
        Assert.Contains("Label_gacha1_time: \"Free draw ready!\"", open);
        Assert.DoesNotContain("Panel_Unlock", open);
    }

    [Fact]
    public void DrawsFreeByCoolTimeForStarsAndByTicketUntilTheBagIsFull()
    {
        Account a = Crafting();
        a.items[141] = 1;
        msystem.ChangeItemCount(141, true, 1);
        Tap(Panel, "ShowCombineMain");
        Draw("Gacha_1");
        Found();
        // A rest over 14000 seconds, and a label starting "03:59:5", mean that the free draw's
        // wait began just under four hours (14400 s) away.
        Assert.True(a.cooltimes[4].RestSeconds(DateTime.Now) > 14000);
        Until("Free draw in 03:59:5");
        Tap(Panel, "GetMaterialItem", "Gacha_1");
        // A second free draw within the cool time asks for coins instead; the cancel leaves
        // nothing changed.
        Says("You do not have enough coins", "panel_confirm(Clone)", "TouchedCancel");

        Draw("Gacha_2");
        Found();
        Assert.Equal(5, a.star);
        Assert.Contains("label_stars: \"5\"", Host.Show());

        Draw("Ticket_B");
        Found();
        // The one ticket held is used up and its icon goes. Three draws were made, so the server
        // holds at least three materials.
        Assert.Equal(0, a.items[141]);
        Assert.DoesNotContain("Ticket_B_Icon", Host.Show());
        Assert.True(Count(a) >= 3);
        SameMaterials(a);

        Hold(a, 1, 99);
        // With 99 of material 1 the bag is full; the alert comes straight after the tap, with no
        // confirm window before it.
        Tap(Panel, "GetMaterialItem", "Gacha_2");
        Says("Your material bag is full.");
    }

    [Fact]
    public void ARecipeWithItsMandrakeAndMaterialsCraftsTheMixMandrake()
    {
        Account a = Crafting();
        Hold(a, 1, 3);
        Hold(a, 2, 2);
        Moss(a);
        Coins(a, 500);
        Tap(Panel, "ShowCombineMain");
        string list = Host.Show();
        // Recipe 1 shows the moss icon once the moss is held; Recipe 2 keeps the empty mandrake
        // icon.
        Assert.Contains("Recipe_1\n        0_icon: sprite mand_m_01\n        state: sprite UI_mate_icon_2", list);
        Assert.Contains("Recipe_2\n        0_icon: sprite mandrake_n_empty\n", list);

        Tap("Recipe_1", "TouchedItem");
        Until("Result_Mand_name: \"Blossom Moss\"");
        string info = Host.Show();
        Assert.Contains("need_cnt: \"2 / 2\"", info);
        Assert.Contains("Price_Value: \"500\"", info);
        Assert.DoesNotContain("Mate_3", info);
        Tap("Combine_Info(Clone)", "CombineMandrake");
        Found("Object_info_title: \"Blossom\"");
        // The craft takes the 500 coins and every held material (3 of id 1 and 2 of id 2), leaving
        // a total of 0. It records the mix mandrake 2001 on the server and count (2, 1) on the
        // client.
        Assert.Equal(0, a.money);
        Assert.Equal(1, a.harvested[2001]);
        Assert.Equal(0, Count(a));
        SameMaterials(a);
        Assert.Equal(1, msystem.GetMandCount(2, 1));
        Assert.Contains("List_Count: \"Collected 1/3\"", Host.Show());
        // Once crafted, Recipe 1 is directly followed by Recipe 2, with no state sprite between
        // them.
        Assert.Contains("Recipe_1\n        0_icon: sprite mand_m_01\n      Recipe_2", Host.Show());
    }

    [Fact]
    public void TheBagFusesAMaterialForItsPriceAndSellsTheChosenCount()
    {
        Account a = Crafting();
        Hold(a, 1, 5);
        Hold(a, 2, 2);
        Coins(a, 50);
        Tap(Panel, "OpenMaterialInven");
        Until("Mate_Slot_1\n      icon: sprite mate_01\n      count: \"5\"\n      title: \"Meadow Petal\"");

        Tap("Mate_Slot_1", "CombineMaterial");
        // "5 / 5": all five of material 1 are needed. The fuse takes them and the 50 coins, so the
        // total becomes 2 of material 2 plus the one fused result, which is 3.
        Until("Text_Have_Count: \"5 / 5\"");
        Tap("Material_Combine(Clone)", "ConfirmCombineItem");
        Found();
        Assert.Equal(0, a.money);
        Assert.Equal(0, a.materials[1]);
        Assert.Equal(3, Count(a));
        SameMaterials(a);

        Tap("Mate_Slot_2", "SellingMaterial");
        // The three adds stop at the 2 held, and one remove leaves 1, priced at 15. After the
        // sale, coins go from 0 to 15 and material 2 from 2 to 1.
        for (int i = 0; i < 3; i++) Tap("Material_Sell(Clone)", "ITEM_SELL_ADD");
        Tap("Material_Sell(Clone)", "ITEM_SELL_REMOVE");
        Assert.Contains("Text_Have_Count: \"1 / 2\"\n  Button_Remove\n  Button_Add\n  Button_Sell\n    Text_Price: \"15\"", Host.Show());
        Tap("Material_Sell(Clone)", "ConfirmSellItem");
        Says("Sold 1 materials.");
        Assert.Equal(15, a.money);
        Assert.Contains("label_coins: \"15\"", Host.Show());
        Assert.Equal(1, a.materials[2]);
        SameMaterials(a);
    }

    // The client believes it holds materials, a ticket and stars that the server does not, and
    // that its free draw is due: each refusal alerts and the client keeps its counts.
    [Fact]
    public void ARefusedDrawCraftFuseOrSaleAlertsAndTheClientKeepsItsCounts()
    {
        Account a = Crafting();
        Hold(a, 1, 5, false);
        Hold(a, 2, 2, false);
        msystem.ChangeItemCount(141, true, 1);
        a.items[141] = 0;
        Moss(a);
        Coins(a, 1000);
        a.star = 0;
        // On the server only, the free draw's end moves an hour ahead and the stars drop to 0, so
        // the client's free and star draws are both refused.
        a.cooltimes[4].end = DateTime.Now.AddHours(1);
        Tap(Panel, "ShowCombineMain");

        Draw("Gacha_1");
        Says(NoServer);
        Draw("Gacha_2");
        Says(NoServer);
        Draw("Ticket_B");
        Says(NoServer);
        Tap("Recipe_1", "TouchedItem");
        Tap("Combine_Info(Clone)", "CombineMandrake");
        Says(NoServer);
        Tap("Combine_Info(Clone)", "CloseWin");
        Tap(Panel, "OpenMaterialInven");
        Tap("Mate_Slot_1", "CombineMaterial");
        Tap("Material_Combine(Clone)", "ConfirmCombineItem");
        Says(NoServer);
        Tap("Material_Combine(Clone)", "CloseWin");
        Tap("Mate_Slot_2", "SellingMaterial");
        Tap("Material_Sell(Clone)", "ITEM_SELL_ADD");
        Tap("Material_Sell(Clone)", "ConfirmSellItem");
        Says(NoServer);

        // Every client count is unchanged: materials 5 and 2, one ticket, stars 10, 1000 coins,
        // and no mix mandrake.
        Assert.Equal("5 2 1 10 1000 0", string.Join(" ", Memory.Instance.MaterialData.Get(1), Memory.Instance.MaterialData.Get(2),
            msystem.GetItemHaveCount(141), msystem.LoadUserData()[2], msystem.LoadUserData()[1], msystem.GetMandCount(2, 1)));
        Assert.DoesNotContain("NewFind_Mandrake(Clone)", Host.Show());
    }
}
