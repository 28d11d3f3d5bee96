using System.Web;
using FT.TradingBL;

namespace FT
{
    public static class SessionManager
    {
        // The user that the larger program's sign-in keeps in the session; null when nobody signed in.
        public static User GetLoggedinUser
        {
            get
            {
                HttpContext objContext = HttpContext.Current;
                return objContext == null || objContext.Session == null ? null : objContext.Session["LoggedinUser"] as User;
            }
        }
    }
}
