// Speaks HTTP to the page running in its host (started by start.sh), as a browser would, and reads the database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MySqlConnector;

namespace NoticeDisplay.Tests
{
    /// <summary>
    /// One browser-like session on the page. Its own HttpClient keeps the session cookie across
    /// posts, and Html always holds the last response, which every reader below parses with regular
    /// expressions.
    /// </summary>
    public class NoticePage
    {
        /// <summary>
        /// The port comes from the PORT environment variable and defaults to 8080.
        /// </summary>
        public static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/NoticeDisplay.aspx";
        /// <summary>
        /// Contains "iPhone" and "Mobile", which Utility.IsMobileDevice matches.
        /// </summary>
        public const string Mobile = "Mozilla/5.0 (iPhone; CPU iPhone OS 17_0 like Mac OS X) Mobile/15E148";

        private readonly HttpClient client;
        private readonly string address;
        public HttpResponseMessage Response { get; private set; }
        public string Html { get; private set; }

        private NoticePage(HttpClient client, string address)
        {
            this.client = client;
            this.address = address;
        }

        public static string NewUser()
        {
            // "T" plus 12 hex digits of a new GUID gives each test a user with no stored answers.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public static async Task<NoticePage> Open(string query, string userAgent = "Mozilla/5.0 (X11; Linux x86_64)")
        {
            // Redirects are not followed, so tests can assert the 302 status and its Location
            // header.
            HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
            NoticePage page = new NoticePage(client, Url + "?" + query);
            await page.Read(client.GetAsync(page.address));
            return page;
        }

        // Posts the form back as the named button does, with the hidden fields as they are and the extra fields given.
        public async Task<NoticePage> Click(string button, params string[] extraNamesAndValues)
        {
            // Every hidden input from the last response is sent back, including view state and
            // hidden fields. A name appearing twice makes ToDictionary throw.
            Dictionary<string, string> form = Regex.Matches(Html, "<input type=\"hidden\"[^>]*>").Select(m => m.Value)
                .ToDictionary(tag => Attribute(tag, "name"), tag => Attribute(tag, "value") ?? "");
            // A WebForms button counts as clicked when its name is posted; the value itself does
            // not matter.
            form[button] = "x";
            // The extra arguments come in name, value pairs, so an odd count throws.
            for (int i = 0; i < extraNamesAndValues.Length; i += 2)
            {
                form[extraNamesAndValues[i]] = extraNamesAndValues[i + 1];
            }
            // Posts to the same address with its query, so the page reads the same query
            // parameters again.
            await Read(client.PostAsync(address, new FormUrlEncodedContent(form)));
            return this;
        }

        private async Task Read(Task<HttpResponseMessage> request)
        {
            Response = await request;
            Html = await Response.Content.ReadAsStringAsync();
        }

        private static string Attribute(string tag, string name)
        {
            // Matches only double-quoted attributes preceded by a space. HtmlDecode restores
            // entities such as &quot; in JSON values.
            Match m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        // The tag of the element with this id, or null where the page does not render it.
        public string Tag(string id)
        {
            // Returns the first opening tag with this id. The id is inserted into the pattern
            // unescaped.
            Match m = Regex.Match(Html, "<[a-z]+ [^>]*id=\"" + id + "\"[^>]*>");
            return m.Success ? m.Value : null;
        }

        public string Value(string id)
        {
            string tag = Tag(id);
            return tag == null ? null : Attribute(tag, "value");
        }

        public string Text(string id)
        {
            // Takes the text up to the next tag, decoded and trimmed, so nested markup yields only
            // the leading text.
            Match m = Regex.Match(Html, "id=\"" + id + "\"[^>]*>([^<]*)<");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value).Trim() : null;
        }

        public string Title { get { return Text("lblNoticeTitle"); } }
        public string Counter { get { return Text("lblTotalNotice"); } }
        /// <summary>
        /// Throws when the element is not rendered, because Tag returns null.
        /// </summary>
        public bool Disabled(string id) { return Tag(id).Contains("disabled=\"disabled\""); }
        /// <summary>
        /// True when a script block calls sendResponse right after its CDATA opening.
        /// </summary>
        public bool SendsResponse { get { return Regex.IsMatch(Html, @"CDATA\[\s*sendResponse\(\);"); } }
        public bool Closes { get { return Html.Contains("<script type=\"text/javascript\">window.close();</script>"); } }

        // Each answer the user recorded: notice, status, product, client IP, group.
        public static List<string> Answers(string user)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = new MySqlCommand("SELECT CONCAT_WS(',', nNoticeID, nStatus, nProductID, sClientIP, sGroupID) "
                + "FROM tblNoticeStatus WHERE sUserID = @user ORDER BY nNoticeStatusID", connection))
            {
                command.Parameters.AddWithValue("@user", user);
                List<string> answers = new List<string>();
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        answers.Add(reader.GetString(0));
                    }
                }
                return answers;
            }
        }

        public static MySqlConnection Open()
        {
            // Returns an open connection that the caller owns and must dispose.
            MySqlConnection connection = new MySqlConnection("Server=127.0.0.1;Database=noticedisplay;User ID=noticedisplay;Password=noticedisplay");
            connection.Open();
            return connection;
        }
    }
}
