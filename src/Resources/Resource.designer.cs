namespace Dorletia.GTS.App.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int trayicon = 0x7f020000;
        }
    }
}
