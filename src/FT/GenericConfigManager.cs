using System.Configuration;

namespace FT.GenericBL
{
    public static class GenericConfigManager
    {
        // The name of the connection string in Web.config.
        public const string WEBADMIN_CONN_STRING = "WebAdmin";

        // "ON": ErrorLog writes the exception's stack trace too.
        public static string EXCEPTION_STACKTRACE_STATUS
        {
            get { return ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]; }
        }
    }
}
