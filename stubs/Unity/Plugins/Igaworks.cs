// Stand-in for the IGAWorks ads plug-in (session analytics, Adbrix, AdPopcorn offerwall, cross
// promotion): shows no ads and keeps each call in Calls for a test to read back.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IgaworksUnityPluginAOS : MonoBehaviour
{
    public static readonly List<string> Calls = new List<string>();
    public static event Action OnClosedOfferwallPage;
    static bool offerwallListener;

    static void Called(string call) { Calls.Add(call); }

    public static void InitPlugin() { Called("InitPlugin"); }

    public static class Common
    {
        public static void startApplication() { Called("Common.startApplication"); }
        public static void startSession() { Called("Common.startSession"); }
        public static void endSession() { Called("Common.endSession"); }
        public static void setUserId(string userId) { Called("Common.setUserId " + userId); }
    }

    public static class Adbrix
    {
        public static void buy(string activityName) { Called("Adbrix.buy " + activityName); }
    }

    public static class Adpopcorn
    {
        public static void setAdpopcornOfferwallEventListener() { Called("Adpopcorn.setAdpopcornOfferwallEventListener"); offerwallListener = true; }

        // No page is shown, so it is closed at once: the listener hears of it on the next frame.
        public static void openOfferwall()
        {
            Called("Adpopcorn.openOfferwall");
            if (offerwallListener) Engine.Later(0f, () => { if (OnClosedOfferwallPage != null) OnClosedOfferwallPage(); });
        }
    }

    public static class Promotion
    {
        public static void showAD(string eventName) { Called("Promotion.showAD " + eventName); }
    }
}
