// Device stand-in: the device locale, from SysLocale.Locale (the host's culture unless the host sets it).
using System.Globalization;

namespace SysLocalePlugin
{
    public static class SysLocale
    {
        public static string Locale = CultureInfo.CurrentCulture.Name;

        public static string getSystemLocale() { return Locale; }
    }
}
