/*
 * Runs the page's client script in headless Chromium. A page on the site's origin opens the notice
 * page with window.open, so the notice's postMessage answers collect in the opener's answers
 * array. Dialogs are recorded, and each is accepted or dismissed according to a flag. The test
 * walks accept, refused reject, confirmed reject and final accept, checking the stored answers and
 * the messages after each.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PuppeteerSharp;
using Xunit;

namespace NoticeDisplay.Tests
{
    // The page's own script, in headless Chromium: the page is opened by another window on the site's origin
    // (its 404 page), as the products open it.
    public class ViewScriptTests
    {
        [Fact]
        public async Task ScriptChecksTheBoxConfirmsTheLogOffAnswersTheOpenerAndCloses()
        {
            string user = NoticePage.NewUser();
            LaunchOptions options = new LaunchOptions
            {
                Headless = true,
                ExecutablePath = "/usr/bin/chromium",
                Args = new[] { "--no-sandbox", "--disable-gpu", "--disable-background-networking", "--disable-component-update", "--disable-sync" }
            };
            await using IBrowser browser = await Puppeteer.LaunchAsync(options);
            IPage opener = await browser.NewPageAsync();
            await opener.GoToAsync(NoticePage.Url.Replace("NoticeDisplay.aspx", "opener.html"));
            await opener.EvaluateExpressionAsync("window.answers = []; window.addEventListener('message', e => answers.push(e.data));"
                + "window.notice = window.open('" + NoticePage.Url + "?UserId=" + user + "&GroupId=G1');");
            // The popup is found by its URL, which contains the unique user name.
            IPage notice = await (await browser.WaitForTargetAsync(t => t.Url.Contains(user))).PageAsync();
            await notice.WaitForSelectorAsync("#btnAccept");

            List<string> dialogs = new List<string>();
            // Starts false, so the first confirm, on rejecting notice 2, is dismissed.
            bool confirm = false;
            notice.Dialog += async (sender, e) =>
            {
                dialogs.Add(e.Dialog.Message);
                await (confirm ? e.Dialog.Accept() : e.Dialog.Dismiss());
            };
            async Task PostBack(string selector)
            {
                // Waiting for navigation alongside the click ensures the postback's page load is
                // not missed.
                await Task.WhenAll(notice.WaitForNavigationAsync(), notice.ClickAsync(selector));
            }

            // With the box unticked the script shows an alert and posts nothing, so no answer is
            // stored.
            await notice.ClickAsync("#btnAccept");
            Assert.Equal("Please tick the check box to accept the notice.", dialogs.Single());
            Assert.Empty(NoticePage.Answers(user));

            await notice.ClickAsync("#chkNotice");
            await PostBack("#btnAccept");
            Assert.Equal("{\"hidAcceptOrReject\":false,\"hdfldresponseNoticeID\":\"1\"}", (await opener.EvaluateExpressionAsync<string[]>("answers")).Single());

            // The reject confirm on notice 2 is dismissed, so the stored answers stay at one.
            await notice.ClickAsync("#btnReject");
            Assert.Equal("You will be logged off if you reject the risk disclosure. Reject it?", dialogs.Last());
            Assert.Single(NoticePage.Answers(user));
            confirm = true;
            await PostBack("#btnReject");
            Assert.Equal(new[] { "1,1,0,127.0.0.1,G1", "2,0,0,127.0.0.1,G1" }, NoticePage.Answers(user));
            Assert.Equal("{\"hidAcceptOrReject\":true,\"hdfldresponseNoticeID\":2}", (await opener.EvaluateExpressionAsync<string[]>("answers"))[1]);

            // Accepting notice 3, the last one pending, sends a third message and closes the
            // popup.
            await notice.ClickAsync("#chkNotice");
            await notice.ClickAsync("#btnAccept");
            await opener.WaitForFunctionAsync("() => notice.closed");
            Assert.Equal(3, (await opener.EvaluateExpressionAsync<string[]>("answers")).Length);
        }
    }
}
