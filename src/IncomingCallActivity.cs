/*
 * Shows a ringing call on a screen built in code from the launching intent: the CallerName and
 * Role extras as text, then Accept and Reject buttons. Accept opens the RoomUrl extra in another
 * app with a view intent when it is present. Both buttons finish the screen, and its destruction
 * clears the ongoing-call preference and MainActivity's killed-state flag.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Widget;

namespace Dorletia.GTS.App.Droid
{
    [Activity(Label = "Incoming call")]
    public class IncomingCallActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A missing extra is null and joins as empty text, so "Ana" and "Nurse" give "Ana
            // (Nurse)" but no extras give " ()".
            var caller = new TextView(this) { Text = Intent.GetStringExtra("CallerName") + " (" + Intent.GetStringExtra("Role") + ")" };
            var accept = new Button(this) { Text = "Accept" };
            var reject = new Button(this) { Text = "Reject" };

            accept.Click += (s, e) =>
            {
                string roomUrl = Intent.GetStringExtra("RoomUrl");
                if (roomUrl != null)
                {
                    StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(roomUrl)));
                }
                Finish();
            };
            reject.Click += (s, e) => Finish();

            var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            layout.AddView(caller);
            layout.AddView(accept);
            layout.AddView(reject);
            SetContentView(layout);
        }

        // Closing the screen ends the call, so the next VideoCall push rings instead of being missed.
        protected override void OnDestroy()
        {
            base.OnDestroy();
            var editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
            editor.PutBoolean("HasOngoingVideoCall", false);
            editor.Apply();
            MainActivity.HasCallInKilledState = false;
        }
    }
}
