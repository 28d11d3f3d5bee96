using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace FT
{
    public static class Utility
    {
        // True for a phone's or a tablet's browser, by the request's user agent.
        public static bool IsMobileDevice()
        {
            string strUserAgent = Convert.ToString(HttpContext.Current.Request.UserAgent);
            return Regex.IsMatch(strUserAgent, "Mobile|Android|iPhone|iPad|iPod|BlackBerry|IEMobile|Opera Mini", RegexOptions.IgnoreCase);
        }

        // The link to one of the site's stylesheets, for a page's head.
        public static string IncludeCSS(string strName)
        {
            return "<link href=\"../CSS/" + HttpUtility.HtmlAttributeEncode(strName) + ".css\" rel=\"stylesheet\" type=\"text/css\" />";
        }

        public static string GetClientIpAddress(Page objPage)
        {
            return objPage.Request.UserHostAddress;
        }
    }
}
