/*
 * Reads two appSettings entries from the configuration on every access, with nothing cached or
 * defaulted, so a missing key gives null.
 */
using System.Configuration;

namespace FT.TradingBL
{
    public static class ConfigManager
    {
        public static string WAVE_API_KEY
        {
            get { return ConfigurationManager.AppSettings["WAVE_API_KEY"]; }
        }

        public static string ADDENDUM_NOTICE_DISPLAY_FLAG
        {
            get { return ConfigurationManager.AppSettings["ADDENDUM_NOTICE_DISPLAY_FLAG"]; }
        }
    }
}
