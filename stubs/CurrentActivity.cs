// Stand-in for the Plugin.CurrentActivity package, which NuGet doesn't serve here: it holds the screen
// that the app last set as current.
using Android.App;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityHolder Current { get; } = new();
    }

    public class CurrentActivityHolder
    {
        public Activity Activity { get; set; }
    }
}
