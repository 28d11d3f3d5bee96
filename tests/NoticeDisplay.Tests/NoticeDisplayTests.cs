/*
 * End-to-end tests that drive the running NoticeDisplay.aspx over HTTP against the sample notices
 * and check the stored answers in the database. Each test opens the page as a freshly made user,
 * so answers recorded by other tests never change its pending list. Counters read "position/total"
 * of the notices still pending. Queries can be plain, base64 (type=1) or Triple DES (type=2).
 * Redirects and closing scripts are checked where the page ends.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace NoticeDisplay.Tests
{
    // The sample notices of db/notices.sql: 1 Terms of trading, 2 Risk disclosure (no check box, logs off on reject,
    // password logins only), 3 Derivatives segment (segment 2, Accept only).
    public class NoticeDisplayTests
    {
        /// <summary>
        /// A new user has answered nothing, so every sample notice that the query allows is
        /// pending. The extra text is appended as is, so it must start with '&amp;'.
        /// </summary>
        private static Task<NoticePage> OpenAsNewUser(out string user, string more = "")
        {
            user = NoticePage.NewUser();
            return NoticePage.Open("UserId=" + user + "&GroupId=G1" + more);
        }

        [Fact]
        public async Task UserWithNoticesSeesTheFirstWithItsCounter()
        {
            NoticePage page = await OpenAsNewUser(out _);

            Assert.Equal("Terms of trading", page.Title);
            Assert.StartsWith("Orders are executed on the exchange", page.Text("txtNoticeDisplay"));
            // The first of three pending notices shows as "1/3".
            Assert.Equal("1/3", page.Counter);
        }

        [Fact]
        public async Task SegmentAllowedLeavesOutNoticesOfOtherSegments()
        {
            NoticePage page = await OpenAsNewUser(out _, "&SegmentAllowed=1");

            // Segment 1 drops notice 3, which belongs to segment 2, so only two notices remain.
            Assert.Equal("1/2", page.Counter);
            await page.Click("btnNext");
            Assert.Equal("Risk disclosure", page.Title);
        }

        [Fact]
        public async Task Base64AndTripleDesQueriesShowTheUsersOwnNotices()
        {
            NoticePage plain = await OpenAsNewUser(out string user);
            // Accepting notice 1 first means a later open of this user starts at Risk disclosure,
            // counted "1/2".
            await plain.Click("btnAccept", "chkNotice", "on");
            string query = "UserId=" + user + "&GroupId=G1";

            // type=1 carries the plain query as base64. type=2 carries it encrypted by
            // EncryptTDES, whose key derivation matches CommonMethods.DecryptTDES.
            NoticePage base64 = await NoticePage.Open("type=1&enct=" + WebUtility.UrlEncode(Convert.ToBase64String(Encoding.ASCII.GetBytes(query))));
            NoticePage tdes = await NoticePage.Open("type=2&enct=" + WebUtility.UrlEncode(EncryptTDES(query, "notice-display-wave-key")));

            foreach (NoticePage page in new[] { base64, tdes })
            {
                Assert.Equal("Risk disclosure", page.Title);
                Assert.Equal("1/2", page.Counter);
            }
        }

        [Fact]
        public async Task EnctThatIsNotBase64EndsAsWhenNothingIsPending()
        {
            // '*' is not a base64 character, so decoding fails. The page still answers 200, shows
            // no counter, reports hidAcceptOrReject false and closes.
            NoticePage page = await NoticePage.Open("type=1&enct=not*base64");

            Assert.Equal(HttpStatusCode.OK, page.Response.StatusCode);
            Assert.Null(page.Counter);
            Assert.Equal("{\"hidAcceptOrReject\":false}", page.Value("hdfldresponse"));
            Assert.True(page.Closes);
        }

        [Fact]
        public async Task LoginTypeOtherThanPasswordDropsNoticesRepeatedOnPasswordLogins()
        {
            // Notice 2 repeats only on password logins. An OTP login therefore sees Terms and then
            // Derivatives ("1/2"), while a password login sees all three.
            NoticePage otp = await OpenAsNewUser(out _, "&LoginType=OTP");
            NoticePage password = await OpenAsNewUser(out _, "&LoginType=password");

            Assert.Equal("1/2", otp.Counter);
            await otp.Click("btnNext");
            Assert.Equal("Derivatives segment", otp.Title);
            Assert.Equal("1/3", password.Counter);
        }

        [Fact]
        public async Task NextAndPreviousShowEachNoticeWithItsOwnSettings()
        {
            NoticePage page = await OpenAsNewUser(out _);
            // Previous is disabled on the first notice. The check box label and the button
            // captions come from each notice's own settings.
            Assert.True(page.Disabled("btnPrevious"));
            Assert.False(page.Disabled("btnNext"));
            Assert.Equal("I have read the terms of trading", page.Text("lblNoticeTC"));
            Assert.Equal("I Agree", page.Value("btnAccept"));
            Assert.Equal("I Disagree", page.Value("btnReject"));

            await page.Click("btnNext");
            Assert.Equal("Risk disclosure", page.Title);
            Assert.Equal("2/3", page.Counter);
            Assert.False(page.Disabled("btnPrevious") || page.Disabled("btnNext"));
            // Notice 2 has no check box, so its label is rendered hidden.
            Assert.Contains("display:none", page.Tag("lblNoticeTC"));
            Assert.Equal("Accept", page.Value("btnAccept"));
            Assert.Equal("Reject", page.Value("btnReject"));

            await page.Click("btnNext");
            Assert.Equal("Derivatives segment", page.Title);
            Assert.True(page.Disabled("btnNext"));
            // Notice 3 is accept-only, so no Reject button is rendered at all.
            Assert.Null(page.Tag("btnReject"));
            Assert.Equal("I understand the margin rules", page.Text("lblNoticeTC"));

            await page.Click("btnPrevious");
            Assert.Equal("Risk disclosure", page.Title);
            Assert.Equal("2/3", page.Counter);
        }

        [Fact]
        public async Task ProductThemeAndMobileBrowserSetTheStylesheets()
        {
            // Product WAVE2 with theme L selects the wave stylesheets and leaves out Common.css. A
            // mobile user agent instead adds a Common.css link inside the head.
            NoticePage wave = await OpenAsNewUser(out _, "&Product=WAVE2&Theme=L");
            NoticePage mobile = await NoticePage.Open("UserId=" + NoticePage.NewUser() + "&GroupId=G1", NoticePage.Mobile);

            Assert.Contains("href=\"../CSS/styles_pledge_wave_2_0.css\"", wave.Tag("cssPerProduct"));
            Assert.Contains("href=\"../CSS/wave2_styles_pledge_light.css\"", wave.Tag("stylePerProduct"));
            Assert.DoesNotContain("Common.css", wave.Html);
            Assert.Contains("<link href=\"../CSS/Common.css\"", mobile.Html.Substring(0, mobile.Html.IndexOf("</head>")));
        }

        [Fact]
        public async Task AcceptRecordsItAnswersTheOpenerAndShowsTheNextNotice()
        {
            NoticePage page = await OpenAsNewUser(out string user, "&Product=DIET");

            await page.Click("btnAccept", "chkNotice", "on");

            // Each row reads notice, status, product, IP, group. DIET is stored as 3, the position
            // of Diet in AddendumNoticeProducts.
            Assert.Equal(new[] { "1,1,3,127.0.0.1,G1" }, NoticePage.Answers(user));
            // After an accept the expected JSON quotes the notice ID ("1"); after a reject it does
            // not (1).
            Assert.Equal("{\"hidAcceptOrReject\":false,\"hdfldresponseNoticeID\":\"1\"}", page.Value("hdfldresponse"));
            Assert.True(page.SendsResponse);
            Assert.Equal("Risk disclosure", page.Title);
            Assert.Equal("1/2", page.Counter);
            // Notice 1 is stored as accepted, so a fresh open begins at Risk disclosure.
            Assert.Equal("Risk disclosure", (await NoticePage.Open("UserId=" + user + "&GroupId=G1")).Title);
        }

        [Fact]
        public async Task RejectRecordsItShowsTheNextNoticeAndTheNoticeComesBack()
        {
            NoticePage page = await OpenAsNewUser(out string user);

            await page.Click("btnReject");

            Assert.Equal(new[] { "1,0,0,127.0.0.1,G1" }, NoticePage.Answers(user));
            Assert.Equal("{\"hidAcceptOrReject\":false,\"hdfldresponseNoticeID\":1}", page.Value("hdfldresponse"));
            Assert.True(page.SendsResponse);
            Assert.Equal("Risk disclosure", page.Title);
            Assert.Equal("1/2", page.Counter);
            // A reject is stored with status 0 but leaves the notice pending, so a fresh open
            // counts "1/3" again.
            Assert.Equal("1/3", (await NoticePage.Open("UserId=" + user + "&GroupId=G1")).Counter);
        }

        [Fact]
        public async Task RejectingANoticeThatLogsOffTellsTheOpenerAndSendsAMobileToLogout()
        {
            NoticePage page = await OpenAsNewUser(out string user);
            await page.Click("btnNext");
            // Posting btnHidReject on notice 2 stores the reject and sets hidAcceptOrReject true,
            // which is the value handed to the opener.
            await page.Click("btnHidReject");

            Assert.Equal("{\"hidAcceptOrReject\":true,\"hdfldresponseNoticeID\":2}", page.Value("hdfldresponse"));
            Assert.Equal(new[] { "2,0,0,127.0.0.1,G1" }, NoticePage.Answers(user));

            // A mobile browser has no opener to answer, so rejecting notice 2 there redirects
            // (302) to logout.aspx instead.
            NoticePage mobile = await NoticePage.Open("UserId=" + user + "&GroupId=G1", NoticePage.Mobile);
            await mobile.Click("btnNext");
            await mobile.Click("btnReject");
            Assert.Equal(HttpStatusCode.Found, mobile.Response.StatusCode);
            Assert.EndsWith("/logout.aspx", mobile.Response.Headers.Location.ToString());
        }

        [Fact]
        public async Task AnsweringTheLastNoticeClosesTheWindowOrSendsAMobileToItsPage()
        {
            // OTP and segment 1 together leave only notice 1, so accepting it answers the last
            // pending notice.
            NoticePage page = await OpenAsNewUser(out string user, "&LoginType=OTP&SegmentAllowed=1");
            await page.Click("btnAccept", "chkNotice", "on");

            Assert.Equal("{\"hidAcceptOrReject\":false,\"hdfldresponseNoticeID\":\"1\"}", page.Value("hdfldresponse"));
            Assert.True(page.SendsResponse);
            Assert.True(page.Closes);

            // With nothing left pending and no product given, a mobile browser is redirected to
            // NetNetM.aspx.
            NoticePage mobile = await NoticePage.Open("UserId=" + user + "&GroupId=G1&LoginType=OTP&SegmentAllowed=1", NoticePage.Mobile);
            Assert.Equal(HttpStatusCode.Found, mobile.Response.StatusCode);
            Assert.EndsWith("/LBS/NetNetM.aspx", mobile.Response.Headers.Location.ToString());
        }

        [Fact]
        public async Task QueryThatDoesNotDecryptIsLoggedAndThePageStillAnswers()
        {
            string log = Path.Combine(RepositoryRoot(), "src", "App_Data", "ErrorLog.log");
            // The starting length lets the test read only what this request appended to the log.
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;

            // Twelve bytes is not a multiple of the 8-byte Triple DES block, so DecryptTDES throws
            // inside ReadQueryParams.
            NoticePage page = await NoticePage.Open("type=2&enct=" + WebUtility.UrlEncode(Convert.ToBase64String(new byte[12])));

            Assert.Equal(HttpStatusCode.OK, page.Response.StatusCode);
            Assert.True(page.Closes);
            string entry = File.ReadAllText(log).Substring((int)before);
            // The entry follows ErrorLog.WriteLog's tab-separated layout of page and then method.
            Assert.Contains("\tNoticeDisplay.aspx\tReadQueryParams\t", entry);
            Assert.Contains("at FT.CommonMethods.DecryptTDES", entry);
        }

        [Fact]
        public void NoticeStatusReturnsAnErrorCodeWhenItCannotRecord()
        {
            // Notice 999 is not a sample notice. The procedure returns a code instead of
            // recording, and SaveNoticeStatusDetails reads any returned code as failure.
            using (MySqlConnection connection = NoticePage.Open())
            using (MySqlCommand command = new MySqlCommand("CALL stp_NoticeStatus('A', 'U', 'G', 999, '127.0.0.1', '', 1, 0)", connection))
            {
                Assert.Equal("23000", command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Mirrors DecryptTDES: key from the first 24 bytes of the key's SHA-256 hash, ECB mode,
        /// PKCS7 padding, and base64 output.
        /// </summary>
        private static string EncryptTDES(string text, string key)
        {
            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key))[..24];
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(tdes.EncryptEcb(data, PaddingMode.PKCS7));
            }
        }

        /// <summary>
        /// Walks up the parent folders from the test binaries until it finds the one holding
        /// start.sh.
        /// </summary>
        private static string RepositoryRoot()
        {
            string folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "start.sh")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }
    }
}
