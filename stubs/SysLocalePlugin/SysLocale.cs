// Device stand-in: the device locale (the host's culture).
using System.Globalization;

namespace SysLocalePlugin
{
    public static class SysLocale
    {
        public static string getSystemLocale() { return CultureInfo.CurrentCulture.Name; }
    }
}
