using System.Windows.Forms;

namespace branelor
{
    public static class ScreenUtils
    {
        /// <summary>
        /// This is the Monitor name formatted as \\.\DISPLAY{digit}{digit}  E.g., \\.\DISPLAY1 and returned by winapi monitor enumeration.
        /// </summary>
        public static Screen FromDeviceName(string deviceName)
        {
            // The device name is compared ignoring case. An empty name, or one with no match,
            // gives null.
            if (!string.IsNullOrWhiteSpace(deviceName))
            {
                foreach (var screen in Screen.AllScreens)
                {
                    if (string.Compare(screen.DeviceName, deviceName, true) == 0)
                    {
                        return screen;
                    }
                }
            }
            return null;
        }
    }
}
