/*
 * Checks MainApplication's push handling end to end through the stubs. Each test gets a new app,
 * clears MainActivity's statics and the channel id, then runs OnCreate. Pushes are written as
 * key=value strings and turned into push data. Results are read from the open screens, the
 * notification tray, the default preferences and the addresses opened.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Widget;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Xunit;

namespace Dorletia.GTS.App.Droid.Tests
{
    // One class, as the tests share MainActivity's statics.
    public class MainApplicationTests
    {
        /// <summary>
        /// Call's string1, string2 and string3 become the caller name, role and room URL; BareCall
        /// has none, so it shows as "Unknown (-----)".
        /// </summary>
        static readonly string[] Call = { "id=7", "targetPage=VideoCall", "string1=Ana", "string2=Nurse", "string3=https://rooms.example/7" };
        static readonly string[] BareCall = { "id=8", "targetPage=VideoCall" };

        readonly MainApplication app = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);

        public MainApplicationTests()
        {
            // These statics outlive each test object, so without this reset one test's opened
            // screen or call would change the next.
            MainActivity.bringApp = null;
            MainActivity.HasCallInKilledState = false;
            FirebasePushNotificationManager.DefaultNotificationChannelId = null;
            app.OnCreate();
        }

        NotificationManager Tray => (NotificationManager)app.GetSystemService(Context.NotificationService);
        ISharedPreferences Preferences => PreferenceManager.GetDefaultSharedPreferences(app);
        static IncomingCallActivity Ringing => Application.Screens.OfType<IncomingCallActivity>().Single();

        /// <summary>
        /// Splitting at the first '=' only keeps any later '=' in the value, as a URL query would
        /// need.
        /// </summary>
        static void Push(params string[] entries) =>
            CrossFirebasePushNotification.Current.Deliver(entries.Select(e => e.Split('=', 2)).ToDictionary(e => e[0], e => (object)e[1]));

        static TextView[] Views(Activity screen) => ((LinearLayout)screen.ContentView).Children.Cast<TextView>().ToArray();

        /// <summary>
        /// Single throws unless exactly one call screen has exactly one button with that text, so
        /// each tap also checks that the screen is up.
        /// </summary>
        static void Tap(string button) => Views(Ringing).OfType<Button>().Single(b => b.Text == button).PerformClick();

        void OpenApp() => app.StartActivity(new Intent(app, typeof(MainActivity)));

        [Fact]
        public void StartSetsChannelAndCategories()
        {
            Assert.Equal("DefaultChannel General", FirebasePushNotificationManager.DefaultNotificationChannelId + " " + FirebasePushNotificationManager.DefaultNotificationChannelName);
            Assert.Equal(new[] { "message Reply Forward", "request Accept Reject", "videoCall Accept Reject" },
                FirebasePushNotificationManager.Categories.Select(c => c.Category + " " + string.Join(" ", c.Actions.Select(a => a.Id))));
        }

        [Fact]
        public void StartedScreenIsCurrentUntilTerminate()
        {
            OpenApp();
            var main = Application.Screens.Single();
            Assert.Same(main, CrossCurrentActivity.Current.Activity);

            // The second OpenApp adds a new MainActivity, but the current one stays the first,
            // showing that screens are no longer tracked after OnTerminate.
            app.OnTerminate();
            OpenApp();
            Assert.Same(main, CrossCurrentActivity.Current.Activity);
        }

        [Fact]
        public void VideoCallPushOpensCallScreen()
        {
            Push(Call);

            var intent = Ringing.Intent;
            Assert.Equal(7, intent.Extras["NotificationId"]);
            Assert.Equal(new[] { "Ana", "Nurse", "https://rooms.example/7" }, new[] { "CallerName", "Role", "RoomUrl" }.Select(intent.GetStringExtra));
            Assert.Equal("Ana (Nurse)", Views(Ringing)[0].Text);
            Assert.True(Preferences.GetBoolean("HasOngoingVideoCall", false) && MainActivity.HasCallInKilledState);
            Assert.Empty(Tray.Posted);
        }

        [Fact]
        public void VideoCallPushDuringCallWhileAppOpenIsMissed()
        {
            OpenApp();
            // With a screen open and a call going on, both pushes are posted as missed calls
            // rather than ringing, under ids 7 and 8 so neither replaces the other.
            Preferences.Edit().PutBoolean("HasOngoingVideoCall", true).Apply();

            Push(Call);
            Push(BareCall);

            Assert.Equal(new[] { "Missed Call - MVT: Ana (Nurse)", "Missed Call - MVT: Unknown (-----)" },
                Tray.Posted.Values.Select(n => n.Title + ": " + n.Text));
            Assert.IsType<MainActivity>(Application.Screens.Single());
        }

        [Fact]
        public void PushThatStartedAppReadsKilledStateFlagNotPreference()
        {
            // With no MainActivity yet, the first push rings despite the preference; the second
            // meets the killed-state flag the first set and is missed.
            Preferences.Edit().PutBoolean("HasOngoingVideoCall", true).Apply();

            Push(Call);
            Assert.Empty(Tray.Posted);
            Assert.NotNull(Ringing);

            Push(BareCall);
            Assert.Equal("Unknown (-----)", Tray.Posted[8].Text);
        }

        [Fact]
        public void PushesThatAreNoCallShowNothing()
        {
            // No data, no id, another page, and an id that is not a number: none of these may
            // ring, post or mark a call.
            Push();
            Push("targetPage=VideoCall");
            Push("id=1", "targetPage=Chat", "string1=Ana");
            Push("id=x", "targetPage=VideoCall", "string1=Ana");

            Assert.Empty(Application.Screens);
            Assert.Empty(Tray.Posted);
            Assert.False(Preferences.GetBoolean("HasOngoingVideoCall", false));
        }

        [Fact]
        public void RejectEndsCallSoNextPushRingsAgain()
        {
            OpenApp();
            Push(Call);
            // Reject finishes the call screen, whose OnDestroy clears both call flags, so the
            // repeated push rings instead of being missed.
            Tap("Reject");
            Assert.Single(Application.Screens);

            Push(Call);
            Assert.NotNull(Ringing);
            Assert.Empty(Tray.Posted);
        }

        [Fact]
        public void AcceptOpensRoomIfAnyAndCloses()
        {
            Push(Call);
            Tap("Accept");
            // This call has no room URL, so Accept only closes its screen and Opened keeps just
            // the first room.
            Push(BareCall);
            Tap("Accept");

            var opened = Application.Opened.Single();
            Assert.Equal(Intent.ActionView + " https://rooms.example/7", opened.Action + " " + opened.Data);
            Assert.Empty(Application.Screens);
        }
    }
}
