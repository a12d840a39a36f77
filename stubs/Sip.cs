// Stand-in for the phone's on-screen keyboard (SIP), a device that is not here: it only records
// whether the keyboard is up.
namespace HTCWeatherMaster
{
    static class Sip
    {
        public static bool Visible { get; private set; }

        public static void Show()
        {
            Visible = true;
        }

        public static void Hide()
        {
            Visible = false;
        }
    }
}
