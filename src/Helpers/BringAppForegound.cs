/*
 * Tells whether the app's process is in the foreground by filling a RunningAppProcessInfo from
 * ActivityManager.GetMyMemoryState; any importance other than Foreground counts as background.
 */
using Android.App;

namespace Dorletia.GTS.App.Droid.Helpers
{
    public class BringAppForegound
    {
        public bool IsApplicationInTheForeground()
        {
            var processInfo = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(processInfo);
            return processInfo.Importance == Importance.Foreground;
        }

        public bool IsApplicationInTheBackground()
        {
            return !IsApplicationInTheForeground();
        }
    }
}
