// Stand-ins for the phone's native libraries that the game reaches through AndroidJavaObject
// ("com.veltalor.libs.lib_X"). Each answers as the phone does: on a later frame, through
// GameObject.Find(receiver).SendMessage(method, text). Sign-in and billing are plain stand-ins.
using System;
using System.IO;
using System.Runtime.InteropServices;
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

    public class lib_Util
    {
        public static string Clipboard;
        public void SetClipboard(string text) { Clipboard = text; }
        public bool IsAppInstalled(string packageName) { return false; }
        public void OpenLobi() { }
    }

    // Billing: no purchase is ever paid here.
    public class lib_IAP
    {
        public static string LicenseKey;
        public void Initialize(string licenseKey) { LicenseKey = licenseKey; }
        public void Purchase(string productId) { Phone.Answer("IAPEventHandler", "eventhandler_PurchaseFailed", "unpaid"); }
    }

    public class lib_GCM
    {
        public static string ProjectId;
        readonly string token = Guid.NewGuid().ToString("N");
        public void Initialize(string projectId) { ProjectId = projectId; }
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
