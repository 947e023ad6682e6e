// Stand-ins for the phone's native libraries that the game reaches through AndroidJavaObject
// ("com.veltalor.libs.lib_X"). Each answers as the phone does: on a later frame, through
// GameObject.Find(receiver).SendMessage(method, text). Sign-in and billing are plain stand-ins;
// com.unity3d.player.UnityPlayer.currentActivity stands in for the game's activity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

namespace com.veltalor.libs
{
    static class Phone
    {
        internal static void Answer(string receiver, string method, string text)
        {
            Engine.Later(0f, () =>
            {
                GameObject go = GameObject.Find(receiver);
                if (go != null) go.SendMessage(method, text);
            });
        }
    }

    public class lib_DeviceInfo
    {
        // This machine's OS, version and model, joined by '|'.
        public string GetDeviceInfo()
        {
            string model = "/sys/class/dmi/id/product_name";
            model = File.Exists(model) ? File.ReadAllText(model).Trim() : Environment.MachineName;
            return RuntimeInformation.OSDescription.Split(' ')[0] + "|" + Environment.OSVersion.Version + "|" + model;
        }
    }

    // No phone apps are installed on this machine; the Lobi community is not here: its openings are counted.
    public class lib_Util
    {
        public static string Clipboard;
        public static int LobiOpened;
        public void SetClipboard(string text) { Clipboard = text; }
        public bool IsAppInstalled(string packageName) { return false; }
        public void OpenLobi() { LobiOpened++; }
    }

    // Billing answers unpaid. Only a test sets Paid: then a purchase is paid, and its receipt is a
    // record of the product under a new order id.
    public static class Billing
    {
        public static bool Paid;

        internal static string NewOrder() { return "ORD" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant(); }
        internal static string Receipt(string order, string productId) { return JsonConvert.SerializeObject(new { orderId = order, productId = productId, purchaseState = 0 }); }
    }

    // Answers "receipt;order" on a paid purchase, "1" (cancelled) otherwise.
    public class lib_IAP
    {
        public static string LicenseKey;
        public void Initialize(string licenseKey) { LicenseKey = licenseKey; }
        public void Purchase(string productId)
        {
            string order = Billing.NewOrder();
            if (Billing.Paid) Phone.Answer("IAPEventHandler", "eventhandler_PurchaseOK", Billing.Receipt(order, productId) + ";" + order);
            else Phone.Answer("IAPEventHandler", "eventhandler_PurchaseFailed", "1");
        }
        public void ConsumeAllItems(string productIds) { Phone.Answer("IAPEventHandler", "eventhandler_ConsumeItemsOK", productIds); }
    }

    // The T store: answers its receiver's methods, by default the bridge's (script_bridge_TStore).
    public class lib_TStore
    {
        internal string receiver = "TStoreIAPEventHandler", onPurchase = "OnPurchaseComplete", onCommand = "OnCommandComplete", onError = "OnError";
        public void Initialize() { }
        public int PaymentRequest(string appId, string productId)
        {
            string order = Billing.NewOrder();
            if (Billing.Paid) Phone.Answer(receiver, onPurchase, Billing.Receipt(order, productId) + ";" + order);
            else Phone.Answer(receiver, onError, "unpaid");
            return 0;
        }
        public int CommandRequest(string appId, string productId, string command, int option) { Phone.Answer(receiver, onCommand, command); return 0; }
    }

    // The Naver store: answers the object NaverIAPEventHandler; no receipt exists of an unpaid payment.
    public class lib_NaverStore
    {
        const string Receiver = "NaverIAPEventHandler";
        public void Initialize() { }
        public void RequestPayment(string productCode, int price, string extra)
        {
            if (Billing.Paid) Phone.Answer(Receiver, "onPaymentCompleted", JsonConvert.SerializeObject(new { receipt = new { paymentSeq = Billing.NewOrder(), productCode = productCode, paymentPrice = price, extra = extra } }));
            else Phone.Answer(Receiver, "onPaymentCanceled", "{\"code\":\"USER_CANCELED\"}");
        }
        public void RequestProductInfo(string productCodes) { Phone.Answer(Receiver, "onReceivedProductInfos", productCodes); }
        public void RequestReceipt(string paymentSeq) { Phone.Answer(Receiver, "onError", JsonConvert.SerializeObject(new { message = "No payment " + paymentSeq })); }
    }

    // Push: registering makes this device's token, reported to GCMEventHandler.
    public class lib_GCM
    {
        readonly string token = Guid.NewGuid().ToString("N");
        // With no project id there is no project to register with, so nothing is reported.
        public void Initialize(string projectId) { if (!string.IsNullOrEmpty(projectId)) Phone.Answer("GCMEventHandler", "eventhandler_Initialized", token); }
        public string GetPushToken() { return token; }
    }

    // Sign-in: logs this machine's user in with a token made here.
    public class lib_Facebook
    {
        public void Initialize() { }
        public void Login() { Phone.Answer("FacebookEventHandler", "eventhandler_LoginSuccessed", "ok?fb" + Environment.UserName + "?" + Guid.NewGuid().ToString("N")); }
        public void Logout() { Phone.Answer("FacebookEventHandler", "eventhandler_Logout", "ok"); }
    }
}

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
    }

    // The game's activity: the T store (answering the receiver given), the Naver store, Flurry's events kept.
    public class UnityPlayerActivity
    {
        public static readonly List<string> FlurryEvents = new List<string>();
        readonly com.veltalor.libs.lib_TStore tstore = new com.veltalor.libs.lib_TStore();
        readonly com.veltalor.libs.lib_NaverStore naver = new com.veltalor.libs.lib_NaverStore();

        public void InitializeTStore(string target, string purchaseComplete, string commandComplete, string error)
        {
            tstore.receiver = target; tstore.onPurchase = purchaseComplete; tstore.onCommand = commandComplete; tstore.onError = error;
        }
        public int PaymentRequest(string appId, string productId) { return tstore.PaymentRequest(appId, productId); }
        public int CommandRequest(string appId, string productId, string command, int option) { return tstore.CommandRequest(appId, productId, command, option); }
        public void RequestPayment(string productCode, int price, string extra) { naver.RequestPayment(productCode, price, extra); }
        public void RequestProductInfo(string productCodes) { naver.RequestProductInfo(productCodes); }
        public void RequestReceipt(string paymentSeq) { naver.RequestReceipt(paymentSeq); }
        public void Flurry_WriteLogEvent(string log) { FlurryEvents.Add(log); }
    }
}
