// Does Android's part: starts the app, then takes a line at a time (README) and prints what the phone shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Widget;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;

namespace Dorletia.GTS.App.Droid.Example
{
    public static class Program
    {
        public static void Main()
        {
            // OnCreate must run first: it sets the channel and categories printed next and the
            // push handler that later lines feed.
            var app = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            app.OnCreate();
            Console.WriteLine("channel " + FirebasePushNotificationManager.DefaultNotificationChannelId + ", " + FirebasePushNotificationManager.DefaultNotificationChannelName);
            foreach (var category in FirebasePushNotificationManager.Categories)
            {
                Console.WriteLine("category " + category.Category + ": " + string.Join(", ", category.Actions.Select(a => a.Title + " " + a.Type)));
            }

            var tray = (NotificationManager)app.GetSystemService(Context.NotificationService);
            // Each line is a command until input ends: "open" starts MainActivity, "accept" or
            // "reject" taps a button, and anything else is taken as a push's data.
            for (string line; (line = Console.ReadLine()) != null;)
            {
                if (line == "open")
                {
                    app.StartActivity(new Intent(app, typeof(MainActivity)));
                }
                else if (line == "accept" || line == "reject")
                {
                    // Looks on the topmost screen for a button whose lowercased text equals the
                    // command, so "accept" finds "Accept"; with no screen or no such button
                    // nothing happens.
                    Views(Application.Screens.LastOrDefault()).OfType<Button>().FirstOrDefault(b => b.Text.ToLower() == line)?.PerformClick();
                }
                else
                {
                    // The line must be a JSON object whose values are all strings, such as
                    // {"id":"7","targetPage":"VideoCall"}; a number value or text that isn't JSON
                    // makes Deserialize throw and ends the run.
                    var data = JsonSerializer.Deserialize<Dictionary<string, string>>(line);
                    CrossFirebasePushNotification.Current.Deliver(data.ToDictionary(e => e.Key, e => (object)e.Value));
                }

                // After every command the full state is echoed: posted notifications, open screens
                // with their extras and texts, addresses opened, and the current activity.
                Console.WriteLine("> " + line);
                foreach (var posted in tray.Posted)
                {
                    Console.WriteLine("  notification " + posted.Key + ": " + posted.Value.Title + ", " + posted.Value.Text);
                }
                foreach (var screen in Application.Screens)
                {
                    var shown = screen.Intent.Extras.Select(e => e.Key + "=" + e.Value).Concat(Views(screen).Select(v => "'" + v.Text + "'"));
                    Console.WriteLine("  screen " + screen.GetType().Name + " " + string.Join(", ", shown));
                }
                foreach (var intent in Application.Opened)
                {
                    Console.WriteLine("  opened " + intent.Data);
                }
                Console.WriteLine("  current " + CrossCurrentActivity.Current.Activity?.GetType().Name);
            }
        }

        /// <summary>
        /// Buttons are TextViews, so they are listed too; a null screen or content that isn't a
        /// LinearLayout gives an empty sequence.
        /// </summary>
        static IEnumerable<TextView> Views(Activity screen) => (screen?.ContentView as LinearLayout)?.Children.OfType<TextView>() ?? [];
    }
}
