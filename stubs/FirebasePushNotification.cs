// Stand-in for the Plugin.FirebasePushNotification package, which NuGet doesn't serve here, and for
// Firebase Cloud Messaging behind it: Deliver hands a push's data to OnNotificationReceived as a push
// from the server would.
using System;
using System.Collections.Generic;
using Android.Content;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; }
        public static string DefaultNotificationChannelName { get; set; }
        public static NotificationUserCategory[] Categories { get; private set; }

        // Sets the plugin up for a new process: its categories, and no handler yet.
        public static void Initialize(Context context, NotificationUserCategory[] notificationCategories, bool resetToken, bool createDefaultNotificationChannel, bool autoRegistration)
        {
            Categories = notificationCategories;
            CrossFirebasePushNotification.Current = new();
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static PushNotification Current { get; internal set; } = new();
    }

    public class PushNotification
    {
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public void Deliver(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }
}

namespace Plugin.FirebasePushNotification.Abstractions
{
    public record FirebasePushNotificationDataEventArgs(IDictionary<string, object> Data);

    public enum NotificationActionType
    {
        Default,
        Foreground,
        Destructive
    }

    public record NotificationUserAction(string Id, string Title, NotificationActionType Type = NotificationActionType.Default, string Icon = "");

    public record NotificationUserCategory(string Category, List<NotificationUserAction> Actions);
}
