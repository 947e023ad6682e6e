// Stand-in for the Etcetera Android plug-in's local notifications: a scheduled notice is kept
// under a new id until it is cancelled.
using System.Collections.Generic;

public class EtceteraAndroid
{
    public class Notice
    {
        public long secondsFromNow;
        public string title, subtitle, tickerText, extraData;
    }

    public static readonly Dictionary<int, Notice> Scheduled = new Dictionary<int, Notice>();
    static int lastId;

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
    {
        Scheduled[++lastId] = new Notice { secondsFromNow = secondsFromNow, title = title, subtitle = subtitle, tickerText = tickerText, extraData = extraData };
        return lastId;
    }

    public static void cancelNotification(int notificationId) { Scheduled.Remove(notificationId); }
}
