using System.IO;
using System.Linq;
using System.Web.Hosting;

namespace FT.GenericBL
{
    public static class MsgManager
    {
        // The text of a message code, from the lines CODE=Text of App_Data/Messages.txt.
        public static string GetMsgCodeValue(string strCode)
        {
            return File.ReadAllLines(HostingEnvironment.MapPath("~/App_Data/Messages.txt"))
                .Where(strLine => strLine.StartsWith(strCode + "="))
                .Select(strLine => strLine.Substring(strCode.Length + 1))
                .FirstOrDefault();
        }
    }
}
