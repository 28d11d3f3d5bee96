namespace FT
{
    // The base of the site's pages.
    public class BasePage : System.Web.UI.Page
    {
    }
}
