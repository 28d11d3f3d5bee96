namespace ASP
{
    // The site's application class, to which the pages' ApplicationInstance casts; there is no Global.asax,
    // since ASP.NET would then generate a second class of this name.
    public class global_asax : System.Web.HttpApplication
    {
    }
}
