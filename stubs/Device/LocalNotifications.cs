// Stand-in for the device's local notifications: nothing is scheduled; each request is recorded.
using System.Collections.Generic;

public static class LocalNotifications
{
    public class Notification
    {
        public int Id, DelaySeconds;
        public string Title, Text;
        public bool Sound;
    }

    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void ScheduleLocalNotification(int id, string title, string text, int delaySeconds, bool sound)
    {
        Scheduled.Add(new Notification { Id = id, Title = title, Text = text, DelaySeconds = delaySeconds, Sound = sound });
    }
}
