/*
 * Drives the garden's shop through the running game. It opens the coin or star tab from the top
 * bar, buys a slot through the confirm window and waits on the screen dump. It checks what the
 * shop lists under each setting, how payments move between coins, stars and items, and how the
 * client and server settle disagreements. In-app purchases go through a billing component that
 * stays unpaid unless the test sets Billing.Paid.
 */
using com.veltalor.libs;
using Servers;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    static void OpenShop(string menu)
    {
        Tap("main_top", menu);
        Until("Shop_Store(Clone): fsm show_win");
    }

    static void Buy(string slot)
    {
        // Tapping a slot asks for confirmation with a "Buy" caption, and the confirm button
        // completes the request.
        Tap(slot, "BuyItem");
        Until("Label_Caption: \"Buy ");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
    }

    [Fact]
    public void ShopListsTheTabsItemsWithTheBannerAndFreeStarsTheSettingsTurnOn()
    {
        BootToGarden();
        // These settings turn on the cross-promotion banner and the free-star button, which the
        // coin-tab test shows are otherwise absent.
        Setting("cross_promotion_show_android", "1");
        Setting("adpopcorn_menu_view_android", "1");
        Setting("adpopcorn_view", "1");
        OpenShop("OpenStoreStar");
        string shop = Host.Show();
        // In the dump, a slot's fields follow on separate lines indented six spaces, so these
        // strings match one slot's fields in order.
        Assert.Contains("item_text: \"10 Stars\"\n      price_icon: sprite \n      price_value: \"1,100\"", shop);
        Assert.Contains("sale: \"15\"\n      hot_icon: sprite UI_shop_best", shop);
        Assert.Contains("Object_Water_Count: \"3\"", shop);
        Assert.Contains("Button_FreeStar", shop);
        Until("CrossBanner_Main: fsm show_win");
        Tap("Shop_Store(Clone)", "OpenCrossPromotionURL");
        // The plugin records the calls it receives in Calls, which is cleared so the next check
        // sees only the offerwall call.
        Assert.Contains("Promotion.showAD -", IgaworksUnityPluginAOS.Calls);
        IgaworksUnityPluginAOS.Calls.Clear();
        Tap("Shop_Store(Clone)", "OpenStarShop");
        Assert.Contains("Adpopcorn.openOfferwall", IgaworksUnityPluginAOS.Calls);

        Tap("Shop_Store(Clone)", "ViewCate", "Button_2");
        shop = Host.Show();
        Assert.Contains("item_text: \"3 Watering cans\"\n      price_icon: sprite icon_coin_04\n      price_value: \"300\"", shop);
        Assert.Contains("item_text: \"10 Watering cans\nfor the busy gardener\"", shop);
        // The cans tab lists two slots, so no third slot exists.
        Assert.DoesNotContain("ShopSlot3", shop);
    }

    [Fact]
    public void BuyingWithCoinsOrStarsMovesThePaymentToTheMerchandise()
    {
        BootToGarden();
        OpenShop("OpenStoreCoin");
        Assert.DoesNotContain("CrossBanner_Main", Host.Show());
        Assert.DoesNotContain("Button_FreeStar", Host.Show());
        // Coin slot 1 trades 5 of the starting 10 stars for 500 coins: stars go 10 to 5 and coins
        // 1000 to 1500.
        Buy("ShopSlot1");
        Until("Thank you for your purchase!");
        Until("label_stars: \"5\"");
        Assert.Contains("label_coins: \"1500\"", Host.Show());
        Tap("panel_alert(Clone)", "TouchedOK");
        Tap("Shop_Store(Clone)", "ViewCate", "Button_2");
        // Cans slot 1 buys 3 watering cans for 300 coins: cans go from 3 to 6 and coins from 1500
        // to 1200.
        Buy("ShopSlot1");
        Until("Object_Water_Count: \"6\"");
        Until("label_coins: \"1200\"");
        Assert.Equal(1200, Player.money);
        Assert.Equal(5, Player.star);
        Assert.Equal(6, Player.items[GameSide.WaterItem]);
        FramesUntil(() => !Host.Show().Contains("panel_loading"));
    }

    // Short on the client: the offer to go to the shop's tab of the currency. Short on the server
    // only (the client counts stars it has not got): 112, the server's balances back, then 105.
    [Fact]
    public void ThePlayerCannotBuyWhatTheyCannotPay()
    {
        BootToGarden();
        OpenShop("OpenStoreCoin");
        Buy("ShopSlot3");
        Until("You do not have enough stars. Go to the shop?");
        Tap("panel_confirm(Clone)", "TouchedConfirm");
        Until("item_text: \"10 Stars\"");
        // Index 1 of the user data holds coins, as StateTests shows, so this leaves the client
        // unable to pay the 300-coin cans.
        msystem.ChangeUserData(1, 0);
        Tap("Shop_Store(Clone)", "ViewCate", "Button_2");
        Buy("ShopSlot1");
        Until("You do not have enough coins. Go to the shop?");
        Tap("panel_confirm(Clone)", "TouchedCancel");

        // The added stars exist only on the client, which still lets it start a purchase that the
        // server refuses. The client then takes back the server's 10 stars and 1000 coins.
        msystem.ChangeUserData(2, 100, true);
        Tap("Shop_Store(Clone)", "ViewCate", "Button_1");
        Buy("ShopSlot3");
        Until("The purchase could not be completed.");
        Tap("panel_alert(Clone)", "TouchedOK");
        Until("Your data has been synchronized with the server.");
        Assert.Contains("label_stars: \"10\"", Host.Show());
        Assert.Equal(10, msystem.LoadUserData()[2]);
        Assert.Equal(1000, Player.money);
        Assert.Equal(10, Player.star);
    }

    // Billing answers unpaid (Google, Naver): cancelled. Paid only when the test says, and the
    // store's check passes: the server credits the stars of the receipt's product.
    [Fact]
    public void InAppPurchaseIsCancelledUnpaidAndCreditedOnlyForAPaidReceipt()
    {
        BootToGarden();
        OpenShop("OpenStoreStar");
        Buy("ShopSlot1");
        Until("The purchase was cancelled.");
        Tap("panel_alert(Clone)", "TouchedOK");
        // The second store's payment path, called directly with a product id and price, is
        // cancelled just the same while billing is unpaid. Its license key stays empty.
        script_NaverIAPManager.RequestPayment("nstore.mandrakeboy.star1", 1100, "");
        Until("The purchase was cancelled.");
        Tap("panel_alert(Clone)", "TouchedOK");
        Assert.Equal(10, Player.star);
        Assert.Equal("", lib_IAP.LicenseKey);

        // Both flags are reset in finally so later tests see unpaid billing again. The 10-star
        // product takes stars from 10 to 20.
        Billing.Paid = Server.Game.StoreReceiptsValid = true;
        try
        {
            Buy("ShopSlot1");
            Until("Thank you for your purchase!");
        }
        finally { Billing.Paid = Server.Game.StoreReceiptsValid = false; }
        Until("label_stars: \"20\"");
        Assert.Equal(20, Player.star);
    }

    // A receipt that no payment made is refused, however it reads.
    [Fact]
    public void AMadeUpReceiptIsNotCredited()
    {
        BootToGarden();
        OpenShop("OpenStoreStar");
        Buy("ShopSlot1");
        Until("The purchase was cancelled.");
        Tap("panel_alert(Clone)", "TouchedOK");
        // EndIAP gets a receipt JSON and an order id joined by a semicolon, though no payment was
        // made. The server refuses it and the client syncs back to 10 stars.
        Tap("Shop_Store(Clone)", "EndIAP", "{\"orderId\":\"O1\",\"productId\":\"net.syrezo.mandrakeboy.star1\",\"purchaseState\":0};O1");
        Until("Your data has been synchronized with the server.");
        Assert.Equal(10, Player.star);
    }
}
