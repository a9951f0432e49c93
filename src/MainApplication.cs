/*
 * Sets up the Android application: it tracks the current activity, configures Firebase push
 * notifications with three action categories, and turns video-call pushes into either an
 * incoming-call screen or a missed-call notification. A push with more than one data entry and
 * targetPage "VideoCall" supplies a caller name, role and room URL. The handler then decides
 * whether a call is already in progress, from the "HasOngoingVideoCall" preference or, when
 * MainActivity cannot be queried, from MainActivity.HasCallInKilledState and a foreground check.
 * This class only ever sets that preference and that static flag to true.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;

using Dorletia.GTS.App.Droid.Helpers;
using Plugin.CurrentActivity;

namespace Dorletia.GTS.App.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        ISharedPreferences SharedPrefs;
        ISharedPreferencesEditor PrefsEditor;

        /// <summary>
        /// Xamarin.Android uses this handle-and-ownership constructor to create the managed peer of
        /// the Java application object. It also opens the default shared preferences and an editor
        /// for them.
        /// </summary>
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
            SharedPrefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            PrefsEditor = SharedPrefs.Edit();
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Registering this instance is what makes the OnActivity callbacks below run, and they
            // keep CrossCurrentActivity pointing at the latest activity.
            RegisterActivityLifecycleCallbacks(this);

            // Set default values to prevent random errors
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // From Android 8.0, notifications must name a channel. The missed-call
                // notification further down reuses this channel id.
                FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }

            //Programmatically assign icons via the string names of the drawables

            var category = new NotificationUserCategory[]
             {
                new NotificationUserCategory ("message",new List<NotificationUserAction> {
                    new NotificationUserAction("Reply", "Reply", NotificationActionType.Foreground),
                    new NotificationUserAction("Forward", "Forward", NotificationActionType.Foreground),
                }),

                new NotificationUserCategory ("request",new List<NotificationUserAction> {
                    new NotificationUserAction("Accept", "Accept", NotificationActionType.Default,"check"),
                    new NotificationUserAction("Reject", "Reject", NotificationActionType.Default,"cancel"),

                }),
                new NotificationUserCategory ("videoCall",new List<NotificationUserAction> {
                    new NotificationUserAction("Accept", "Accept", NotificationActionType.Foreground,"callAccept"),
                    new NotificationUserAction("Reject", "Reject", NotificationActionType.Destructive,"callReject"),

                })
            };

            // The category names, such as "request" or "videoCall", are what a push can refer to
            // in order to get that category's Accept/Reject or Reply/Forward buttons.
            FirebasePushNotificationManager.Initialize(
              this,
              category,
              false,
              true,
              true
              );

            // Runs once for each received push. The outer try means any exception in the body is
            // written to the console and the push is dropped without any notification or activity.
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
              {
                  try
                  {
                      ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                      var editor = prefs.Edit();

                      // Pushes with zero or one data entry are ignored entirely. A call push needs
                      // targetPage plus its caller fields.
                      if (p.Data.Count > 1)
                      {
                          // Notification ID
                          int notificationId = 0;
                          foreach (var item in p.Data)
                          {
                              if (item.Key == "id")
                              {
                                  // A non-numeric id throws here, and the outer catch then logs
                                  // it and drops the whole push; with no "id" key the value
                                  // stays 0.
                                  notificationId = Convert.ToInt32(item.Value);
                                  break;
                              }
                          }

                          // These defaults survive when string1 or string2 is absent. roomUrl
                          // stays null and is passed on as null.
                          string name = "Unknown", role = "-----";
                          string roomUrl = null;

                          // Check whether VideoCall notification exist
                          foreach (var item in p.Data)
                          {
                              // Data values are objects, so they are compared by their string
                              // form. Only the exact text "VideoCall" matches.
                              if (item.Key == "targetPage" && item.Value.ToString() == "VideoCall")
                              {
                                  // Fetch params for VideoCall
                                  foreach (var data in p.Data)
                                  {
                                      // The three generic keys map to caller name, role and room
                                      // URL in that order. Other keys are ignored.
                                      if (data.Key == "string1")
                                      {
                                          name = data.Value.ToString();
                                      }
                                      else if (data.Key == "string2")
                                      {
                                          role = data.Value.ToString();
                                      }
                                      else if (data.Key == "string3")
                                      {
                                          roomUrl = data.Value.ToString();
                                      }
                                  }


                                  // Detect if the has ongoing call
                                  bool hasOngoingCall = prefs.GetBoolean("HasOngoingVideoCall", false);

                                  // ------------------ Check if App is in Background
                                  bool throwed = false;
                                  try
                                  {
                                      // Only whether this call throws matters, and a throw is
                                      // what sends the code into the killed-state branch below.
                                      MainActivity.bringApp.IsApplicationInTheBackground();
                                  }
                                  catch (Exception)
                                  {
                                      throwed = true;
                                  }

                                  // Outcomes in this branch: with the killed-state flag set, there
                                  // is an ongoing call. Without the flag and in the foreground,
                                  // there is an ongoing call (set just above). Without the flag
                                  // and not in the foreground, there is none. Outside this branch
                                  // the stored preference alone decides.
                                  if (throwed) // App was killed by force closed
                                  {
                                      BringAppForegound bringApp = new BringAppForegound();
                                      bool isInForeground = bringApp.IsApplicationInTheForeground();

                                      if (isInForeground) // if in foreground
                                      {
                                          hasOngoingCall = true;  // set to true so it can send notification
                                      }

                                      try
                                      {
                                          // In this branch the flag or the foreground check above
                                          // decides hasOngoingCall, in place of the preference.
                                          if (MainActivity.HasCallInKilledState)
                                          {
                                              hasOngoingCall = true;
                                          }
                                          else if (!isInForeground)
                                          {
                                              hasOngoingCall = false;
                                          }
                                      }
                                      catch (Exception)
                                      { }
                                  }

                                  // App has ongoing call
                                  if (hasOngoingCall)
                                  {
                                      // Create notification - missed call
                                      var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                                      // With neither string1 nor string2 present, the text reads
                                      // "Unknown (-----)".
                                      var builder = new Notification.Builder(this)
                                       .SetContentTitle("Missed Call - MVT")
                                       .SetContentText(name + " (" + role + ")")
                                       .SetSmallIcon(Resource.Drawable.trayicon)
                                       .SetAutoCancel(true);

                                      // The call category and the default channel on Android 8.0+
                                      // go together. Without a channel id the notification would
                                      // not be shown on those versions.
                                      builder.SetCategory("call");
                                      if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                                      {
                                          builder.SetChannelId(FirebasePushNotificationManager.DefaultNotificationChannelId);
                                      }

                                      var notification = builder.Build();
                                      notification.Defaults |= NotificationDefaults.Sound;
                                      // Android replaces a shown notification that has the same
                                      // id. Pushes without an "id" key therefore all use 0 and
                                      // overwrite one another.
                                      notificationManager.Notify(notificationId, notification);

                                      // Leaves the handler, so no incoming-call screen opens while
                                      // another call is marked as ongoing.
                                      return;
                                  }
                                  else
                                  {
                                      // Both the stored flag and the static flag are set before
                                      // the call screen opens. A second VideoCall push arriving
                                      // meanwhile then takes the missed-call path. Apply updates
                                      // the in-memory preferences at once and writes to disk in
                                      // the background.
                                      editor.PutBoolean("HasOngoingVideoCall", true);
                                      editor.Apply();
                                      MainActivity.HasCallInKilledState = true;

                                      Intent i = new Intent(Application.Context, typeof(IncomingCallActivity));
                                      // NewTask is required because the activity is started from
                                      // the application context rather than from an activity.
                                      // ClearTask removes whatever was already in that task.
                                      i.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                                      i.PutExtra("NotificationId", notificationId);
                                      i.PutExtra("CallerName", name);
                                      i.PutExtra("Role", role);
                                      i.PutExtra("RoomUrl", roomUrl);
                                      StartActivity(i);
                                      // Stops scanning the data once the call screen has been
                                      // launched, so a single push opens at most one screen.
                                      break;
                                  }
                              }
                          } // close p.Data foreach
                      } // close if p.Data count
                  }
                  catch (Exception ex)
                  { Console.WriteLine(ex); }

              };
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Reverses the registration made in OnCreate.
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Created, started and resumed all overwrite the current activity, so the most recent
            // of these events wins.
            CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// The destroyed, paused, saved and stopped callbacks are required by the interface but do
        /// nothing. In particular, a destroyed activity is not removed from CrossCurrentActivity.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        /// <summary>
        /// A resumed activity becomes current again, for example after returning from another
        /// activity.
        /// </summary>
        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            // Setting the activity on start as well covers an activity that becomes visible before
            // it resumes.
            CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// Stopping leaves the reference in place, so it still names the last activity while the
        /// app is in the background.
        /// </summary>
        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
