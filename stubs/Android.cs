// Stand-in for Mono.Android and the device: it keeps the app's screens, the addresses it opens, its
// notifications and preferences, and runs the activity lifecycle. A new Application starts with none.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        O = 26
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at Android 8.0 in this stub, whereas Android reports the device's own API
            /// level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    public class Bundle
    {
    }
}

namespace Android.Net
{
    public record Uri(string Text)
    {
        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => Text;
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Application.Preferences;
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public object GetSystemService(string name) => name == NotificationService ? Application.Notifications : null;

        // An intent that names no activity of the app is an address handed to another app.
        public void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                Application.Opened.Add(intent);
                return;
            }
            ((Activity)Activator.CreateInstance(intent.Component)).Start(intent);
        }
    }

    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        NewTask = 0x10000000
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(Context packageContext, Type type) => Component = type;

        public Intent(string action, Net.Uri uri) => (Action, Data) = (action, uri);

        public Type Component { get; }
        public string Action { get; }
        public Net.Uri Data { get; }
        public Dictionary<string, object> Extras { get; } = new();

        /// <summary>
        /// The flags are dropped in this stub; Android's Intent keeps them and applies them when
        /// the activity starts.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent PutExtra(string name, int value) => Keep(Extras[name] = value);
        public Intent PutExtra(string name, string value) => Keep(Extras[name] = value);
        public string GetStringExtra(string name) => Extras.GetValueOrDefault(name) as string;

        Intent Keep(object value) => this;
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
    }

    class SharedPreferences : Dictionary<string, bool>, ISharedPreferences, ISharedPreferencesEditor
    {
        public bool GetBoolean(string key, bool defValue) => this.GetValueOrDefault(key, defValue);
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Keep(this[key] = value);

        /// <summary>
        /// Empty because PutBoolean in this stub writes at once, while an Android editor holds its
        /// changes until Apply or Commit.
        /// </summary>
        public void Apply()
        {
        }

        ISharedPreferencesEditor Keep(object value) => this;
    }
}

namespace Android.App
{
    public class ApplicationAttribute : Attribute
    {
    }

    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; private set; }
        // Started and not finished, the one on top last.
        public static List<Activity> Screens;
        public static List<Intent> Opened;
        internal static List<IActivityLifecycleCallbacks> Callbacks;
        internal static NotificationManager Notifications;
        internal static SharedPreferences Preferences;

        public Application(IntPtr handle, Runtime.JniHandleOwnership transfer)
        {
            Context = this;
            Screens = new();
            Opened = new();
            Callbacks = new();
            Notifications = new();
            Preferences = new();
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; private set; }
        public View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public void SetContentView(View view) => ContentView = view;

        internal void Start(Intent intent)
        {
            Intent = intent;
            Application.Screens.Add(this);
            OnCreate(null);
            Application.Callbacks.ForEach(callback =>
            {
                callback.OnActivityCreated(this, null);
                callback.OnActivityStarted(this);
                callback.OnActivityResumed(this);
            });
        }

        public void Finish()
        {
            Application.Callbacks.ForEach(callback =>
            {
                callback.OnActivityPaused(this);
                callback.OnActivityStopped(this);
            });
            Application.Screens.Remove(this);
            // This stub pauses, stops and destroys the screen at once; Android's Finish only asks
            // for it, and OnDestroy comes later.
            OnDestroy();
            Application.Callbacks.ForEach(callback => callback.OnActivityDestroyed(this));
        }
    }

    public enum Importance
    {
        Foreground = 100,
        Background = 400
    }

    public class ActivityManager
    {
        // In the foreground while one of the app's screens is open.
        public static void GetMyMemoryState(RunningAppProcessInfo outState) =>
            outState.Importance = Application.Screens.Count > 0 ? Importance.Foreground : Importance.Background;

        public class RunningAppProcessInfo
        {
            public Importance Importance { get; set; }
        }
    }

    public enum NotificationDefaults
    {
        Sound = 1
    }

    public class Notification
    {
        public NotificationDefaults Defaults;
        public string Title, Text, ChannelId;

        public class Builder
        {
            readonly Notification notification = new();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title) => Keep(notification.Title = title);
            public Builder SetContentText(string text) => Keep(notification.Text = text);
            /// <summary>
            /// The icon, auto-cancel and category are ignored in this stub, while Android's builder
            /// puts them in the notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetCategory(string category) => this;
            public Builder SetChannelId(string channelId) => Keep(notification.ChannelId = channelId);
            public Notification Build() => notification;

            Builder Keep(object value) => this;
        }
    }

    public class NotificationManager
    {
        // Each notification posted, by its id, a later one replacing it; Android 8.0 and later drop one
        // that names no channel.
        public Dictionary<int, Notification> Posted { get; } = new();

        public void Notify(int id, Notification notification)
        {
            if (notification.ChannelId != null)
            {
                Posted[id] = notification;
            }
        }
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Widget
{
    public enum Orientation
    {
        Vertical = 1
    }

    public class TextView : View
    {
        public TextView(Context context)
        {
        }

        public string Text { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public event EventHandler Click;

        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class LinearLayout : View
    {
        public LinearLayout(Context context)
        {
        }

        public Orientation Orientation { get; set; }
        public List<View> Children { get; } = new();

        public void AddView(View child) => Children.Add(child);
    }
}
