/*
 * Runs the client's windows and login against StandIn, a local E2 server at StandIn.Url whose XML
 * data the tests read and change through e2.Server.Data. Most tests log in with e2.LogIn, open a
 * window, and wait with Ui.WaitFor for a grid caption or page text that shows the load finished.
 * Only then do they assert on cells. The helpers at the top treat the AxWebBrowser as a set of
 * LinkLabel controls, one label a line, and let a test find a link and click it as a user would.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class ServerTests
    {
        // The page that the browser stand-in shows, a label a line
        private static string Text(AxSHDocVw.AxWebBrowser browser)
        {
            // Whitespace runs, including the joining line breaks, collapse to one space. A text
            // such as "lannolio  says\n" becomes "lannolio says ", so assertions can span label
            // boundaries.
            return System.Text.RegularExpressions.Regex.Replace(string.Join("\n", browser.Controls.Cast<LinkLabel>().Select(l => l.Text)), "\\s+", " ");
        }

        private static LinkLabel.Link Link(AxSHDocVw.AxWebBrowser browser, Func<string, bool> href)
        {
            // Searches the links of every label in order and returns the last one whose LinkData
            // passes the test. Last throws when none matches, which makes a lookup an assertion by
            // itself.
            return browser.Controls.Cast<LinkLabel>().SelectMany(l => l.Links.Cast<LinkLabel.Link>()).Last(l => href(l.LinkData.ToString()));
        }

        // Clicks the link as the user does, through its label
        private static void Click(AxSHDocVw.AxWebBrowser browser, LinkLabel.Link link)
        {
            // Single also fails the test if the link is on no label or on more than one.
            LinkLabel label = browser.Controls.Cast<LinkLabel>().Single(l => l.Links.Contains(link));
            Ui.Call(label, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link));
        }

        private static string Cell(DataGrid grid, int row, int column)
        {
            return grid[row, column].ToString();
        }

        [Fact]
        public void NewProfileIsCheckedWithTheServerAndTellsTheAuthor()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                // Both message boxes of this first login are answered Yes. The StandIn data then
                // holds a message to lannolio naming the user.
                var prefs = e2.LogIn("sampleuser", "sample", "Yes", "Yes");

                Assert.Equal(StandIn.Url, prefs.Server);
                Assert.StartsWith("userpass=sampleuser", prefs.Cookie);
                Assert.Contains(e2.Server.Data.Elements("message"), m => (string)m.Attribute("to") == "lannolio" && m.Value.Contains("[sampleuser] has logged into"));
            }
        }

        [Fact]
        public void WrongPasswordGivesNoCookieAndNoProfile()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var login = new frmLogin();
                login.cboUsername.Text = "sampleuser";
                login.txtPassword.Text = "wrong";
                Ui.Field<TextBox>(login, "txtServer").Text = StandIn.Url;
                // The boxes are answered Yes then OK. The last one reports the refusal, and
                // afterwards there is no cookie and no Noders row.
                using (var boxes = new MessageBoxes("Yes", "OK"))
                {
                    Ui.Call(login, "cmdLogin_Click", login, EventArgs.Empty);
                    Assert.Contains("did not accept your login", boxes.Texts.Last());
                }

                Assert.Equal("", login.cookie);
                Assert.Equal(0L, dir.Sql("SELECT COUNT(*) FROM Noders"));
            }
        }

        [Fact]
        public void UpdateCheckOffersTheNewerClient()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var parent = Ui.Parent(e2.LogIn("sampleuser", "sample"));
                using (var boxes = new MessageBoxes("No"))
                {
                    Ui.Call(parent, "CheckForUpdate");
                    Assert.Contains("New version:   0.9.9.95", boxes.Texts.Single());
                }
            }
        }

        [Fact]
        public void FeaturedWriteupsAreTheAuthorsThreeLowest()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                Ui.Call(Ui.Parent(prefs), "GetLowWUs");

                // The three names come back in the order LowWU1 to LowWU3, and the fetch stamps
                // LastLowWUDate with the current time.
                Assert.Equal(new[] { "garage sale", "thunderstorm", "bus transfer" }, new[] { prefs.LowWU1, prefs.LowWU2, prefs.LowWU3 });
                Assert.True(prefs.LastLowWUDate > DateTime.Now.AddMinutes(-1));
            }
        }

        [Fact]
        public void ChatterboxShowsTheRoomAndTalks()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var chatterbox = new frmChatterbox(1, ref prefs);
                chatterbox.Show();
                var chatter = Ui.Field<AxSHDocVw.AxWebBrowser>(chatterbox, "axBrowserChatterbox");
                var talk = Ui.Field<TextBox>(chatterbox, "txtTalk");
                // Chatter text and the other-users caption load separately, so each gets its own
                // wait.
                Ui.WaitFor(() => Text(chatter).Contains("<quillfox> Good morning, outside!"));
                Ui.WaitFor(() => Ui.Field<DataGrid>(chatterbox, "gridOtherUsers").CaptionText == "5 Other Users Online");

                // A /me line appears as "sampleuser reads Stone Soup". The bracketed title becomes
                // a link whose href starts with the node URL, and the Link call throws if that
                // link is missing.
                talk.Text = "/me reads [Stone Soup]";
                Ui.Call(chatterbox, "cmdTalk_Click", chatterbox, EventArgs.Empty);
                Ui.WaitFor(() => Text(chatter).Contains("sampleuser reads Stone Soup"));
                Link(chatter, href => href.StartsWith(StandIn.Url + "index.pl?node=Stone Soup&lastnode_id="));

                // Rooms are listed as "name (id)". Choosing one moves the user, so the StandIn
                // records room 553146 and the chatter shows that room's text.
                Ui.Call(chatterbox, "GetAvailableRooms");
                Ui.Field<ComboBox>(chatterbox, "cboAvailableRooms").SelectedItem = "Political Asylum (553146)";
                Ui.WaitFor(() => Text(chatter).Contains("Debate, don't bite."));
                Assert.Equal("553146", e2.Server.Data.Elements("user").Single(u => (string)u.Attribute("name") == "sampleuser").Attribute("room").Value);
                chatterbox.Close();
            }
        }

        [Fact]
        public void PrivateMessagesHideArchivedOnesAndReplyLinksFillTheTalkBox()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var chatterbox = new frmChatterbox(1, ref prefs);
                chatterbox.Show();
                var browser = Ui.Field<AxSHDocVw.AxWebBrowser>(chatterbox, "axBrowserPrivateMessages");
                // By default the archived welcome message is absent, while newer ones show their
                // reply markers before the sender.
                Ui.WaitFor(() => Text(browser).Contains("lannolio says"));
                Assert.Contains("(r) (ra) (e2clients) marbleowl says The client meeting is on Friday.", Text(browser));
                Assert.DoesNotContain("Welcome to E2", Text(browser));

                // Clicking lannolio's reply link fills the talk box with "/msg lannolio ", ready
                // for the text.
                Click(browser, Link(browser, href => href == "tmpPrivateMessages.htm?msg=lannolio"));
                var talk = Ui.Field<TextBox>(chatterbox, "txtTalk");
                Assert.Equal("/msg lannolio ", talk.Text);
                talk.Text += "thanks!";
                Ui.Call(chatterbox, "cmdTalk_Click", chatterbox, EventArgs.Empty);
                // The talk box empties once sending is done, so the last stored message is read
                // only after that. A private message has a recipient and no room.
                Ui.WaitFor(() => talk.Text == "");
                var sent = e2.Server.Data.Elements("message").Last();
                Assert.Equal("lannolio", (string)sent.Attribute("to"));
                Assert.Null(sent.Attribute("room"));

                // With ChatterboxShowArchive 1 and a refresh, the archived message appears, marked
                // [A].
                prefs.ChatterboxShowArchive = 1;
                Ui.Call(chatterbox, "RefreshPrivateMessages");
                Ui.WaitFor(() => Text(browser).Contains("[A] (r) quillfox says Welcome to E2!"));
                chatterbox.Close();
            }
        }

        [Fact]
        public void ChatterboxShowsEveryMessageOfABusyRoom()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                // Each entry is a name and a password. Replacing the space with "&passwd=" builds
                // the login query, and the Set-Cookie reply is sent back on later posts. Two users
                // each post 10 public notes and 4 private messages, 20 and 8 in all, before the
                // window opens.
                foreach (string user in new[] { "marbleowl owl", "lannolio author" })
                {
                    var client = new WebClient();
                    client.DownloadString(StandIn.Url + "index.pl?op=login&user=" + user.Replace(" ", "&passwd="));
                    client.Headers["Cookie"] = client.ResponseHeaders["Set-Cookie"];
                    for (int i = 1; i <= 10; i++)
                    {
                        client.UploadValues(StandIn.Url + "index.pl", new NameValueCollection { { "op", "message" }, { "message", "Note " + i + " from " + user.Split(' ')[0] + ": see [Stone Soup] and [Rainy Day Soup|soup " + i + "]" } });
                        if (i <= 4)
                            client.UploadValues(StandIn.Url + "index.pl", new NameValueCollection { { "op", "message" }, { "message", "/msg sampleuser Private " + i + " about [node " + i + "]" } });
                    }
                }
                var chatterbox = new frmChatterbox(1, ref prefs);
                chatterbox.Show();
                var chatter = Ui.Field<AxSHDocVw.AxWebBrowser>(chatterbox, "axBrowserChatterbox");
                var messages = Ui.Field<AxSHDocVw.AxWebBrowser>(chatterbox, "axBrowserPrivateMessages");
                // Waits for the last note of the second user and the last private message, which
                // are the final posts.
                Ui.WaitFor(() => Text(chatter).Contains("Note 10 from lannolio") && Text(messages).Contains("lannolio says Private 4"));

                foreach (string user in new[] { "marbleowl", "lannolio" })
                    for (int i = 1; i <= 10; i++)
                    {
                        // The expected text ends in a space, and one is appended to the page text.
                        // This way "soup 1 " cannot match inside "soup 10". The piped link shows
                        // its display text and the plain link its title.
                        Assert.Contains("<" + user + "> Note " + i + " from " + user + ": see Stone Soup and soup " + i + " ", Text(chatter) + " ");
                        if (i <= 4)
                            Assert.Contains(user + " says Private " + i + " about node " + i, Text(messages));
                    }
                // Link returns the last match, so with many messages the newest reply link is
                // clicked.
                Click(messages, Link(messages, href => href == "tmpPrivateMessages.htm?msg=lannolio"));
                Assert.Equal("/msg lannolio ", Ui.Field<TextBox>(chatterbox, "txtTalk").Text);
                chatterbox.Close();
            }
        }

        [Fact]
        public void CoolArchiveFiltersAndPages()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var archive = new frmCoolArchive(1, ref prefs);
                archive.Show();
                var grid = Ui.Field<DataGrid>(archive, "gridCoolArchive");
                // The default view shows five cooled writeups, with Stone Soup first.
                Ui.WaitFor(() => grid.CaptionText == "Cooled Writeups: 1 - 5");
                Assert.Equal("Stone Soup (idea)", Cell(grid, 0, 1));

                // Filtering by quillfox leaves one writeup. Columns 1 to 3 hold the title with
                // type, the author and the one who cooled it.
                Ui.Field<RadioButton>(archive, "chkCooledBy").Checked = true;
                Ui.Field<ComboBox>(archive, "cboBy").Text = "quillfox";
                Ui.Call(archive, "cmdRefresh_Click", archive, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "Cooled Writeups: 1 - 1");
                Assert.Equal(new[] { "Rainy Day Soup (recipe)", "sampleuser", "quillfox" }, new[] { Cell(grid, 0, 1), Cell(grid, 0, 2), Cell(grid, 0, 3) });
                // The caption is cleared so that the wait sees a fresh result. RefreshCoolArchive
                // must keep the quillfox filter and again show 1 - 1.
                grid.CaptionText = "";
                Ui.Call(archive, "RefreshCoolArchive"); // as the window's own refresher does
                Ui.WaitFor(() => grid.CaptionText != "");
                Assert.Equal("Cooled Writeups: 1 - 1", grid.CaptionText);

                Ui.Field<RadioButton>(archive, "chkListAll").Checked = true;
                Ui.Field<ComboBox>(archive, "cboSortOrder").Text = "Lowest Rep";
                // Two per page sorted by lowest rep. Next shows 3 - 4 and Prev returns to 1 - 2,
                // each checked by its first row.
                Ui.Field<NumericUpDown>(archive, "numWriteups").Value = 2;
                Ui.Call(archive, "cmdRefresh_Click", archive, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "Cooled Writeups: 1 - 2");
                Ui.Call(archive, "cmdNext_Click", archive, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "Cooled Writeups: 3 - 4");
                Assert.Equal("Stone Soup (idea)", Cell(grid, 0, 1));
                Ui.Call(archive, "cmdPrev_Click", archive, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "Cooled Writeups: 1 - 2");
                Assert.Equal("Rainy Day Soup (recipe)", Cell(grid, 0, 1));
            }
        }

        [Fact]
        public void EditorCoolsListTheNewestSelections()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var cools = new frmEditorCools(1, ref prefs);
                cools.Show();
                var grid = Ui.Field<DataGrid>(cools, "gridEditorCools");
                Ui.WaitFor(() => grid.CaptionText == "Top 3 Most Recent Editor Cools");
                // The four columns of the first row are the title, the editor, and two numbers as
                // the grid gives them.
                Assert.Equal(new[] { "Stone Soup", "quillfox", "3008", "102" }, Enumerable.Range(0, 4).Select(c => Cell(grid, 0, c)));
            }
        }

        [Fact]
        public void BestUsersWithAndWithoutGods()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var best = new frmBestUsers(1, ref prefs);
                best.Show();
                var grid = Ui.Field<DataGrid>(best, "gridBestUsers");
                Ui.WaitFor(() => grid.CaptionText == "Everything's Best 5 Users (Including Gods)");
                Assert.Equal("quillfox", Cell(grid, 0, 1));

                // Excluding gods drops the count from 5 to 4 and puts marbleowl first.
                Ui.Field<RadioButton>(best, "chkExclude").Checked = true;
                Ui.Call(best, "cmdRefresh_Click", best, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "Everything's Best 4 Users (Not Including Gods)");
                Assert.Equal(new[] { "marbleowl", "1" }, new[] { Cell(grid, 0, 1), Cell(grid, 0, 4) });
            }
        }

        [Fact]
        public void NewWriteupsListTheNewestFirst()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var writeups = new frmNewWriteups(1, ref prefs);
                // The count is set before Show, so the first load already asks for three.
                Ui.Field<NumericUpDown>(writeups, "numCount").Value = 3;
                writeups.Show();
                var grid = Ui.Field<DataGrid>(writeups, "gridNewWriteups");
                Ui.WaitFor(() => grid.CaptionText == "Top 3 Newest Writeups");
                Assert.Equal(new[] { "marching band", "review", "lannolio", "2094", "2095", "101" }, Enumerable.Range(1, 6).Select(c => Cell(grid, 0, c)));
            }
        }

        [Fact]
        public void NodeHeavenListsOnesAngelsAndShowsTheirText()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var heaven = new frmNodeHeaven(1, ref prefs);
                heaven.Show();
                Ui.WaitFor(() => Ui.Field<DataGrid>(heaven, "gridNodeHeaven").CaptionText == "Your 2 Node Angels");

                // Angels are listed as "title (type) (id)". The text is loaded into txtAngel with
                // its markup and ampersand unchanged.
                Ui.Field<ComboBox>(heaven, "cboAngel").SelectedItem = "My first node (idea) (4001)";
                Ui.Call(heaven, "cmdView_Click", heaven, EventArgs.Empty);
                var text = Ui.Field<TextBox>(heaven, "txtAngel");
                Ui.WaitFor(() => text.Text.StartsWith("My very first"));
                Assert.Equal("My very first writeup. It <b>was</b> short & not very good.", text.Text);
            }
        }

        [Fact]
        public void RandomNodesShowAWitAndNodes()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var random = new frmRandomNodes(1, ref prefs);
                random.Show();
                var grid = Ui.Field<DataGrid>(random, "dataGrid1");
                Ui.WaitFor(() => grid.CaptionText == "5 Random Nodes");
                // The wit must be one of the StandIn's wit elements, and the first row's title and
                // id must belong to one node.
                Assert.Contains(Ui.Field<Label>(random, "lblWit").Text, e2.Server.Data.Elements("wit").Select(w => w.Value));
                Assert.Contains(e2.Server.Data.Elements("node"), n => n.Attribute("id").Value == Cell(grid, 0, 1) && n.Attribute("title").Value == Cell(grid, 0, 0));
            }
        }

        [Fact]
        public void UserSearchSortsAndPagesAndHintsAtTheNodeTracker()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                var search = new frmUserSearch(1, ref prefs);
                search.Show();
                var grid = Ui.Field<DataGrid>(search, "gridUserSearch");
                Ui.Field<ComboBox>(search, "cboAuthor").Text = "lannolio";
                Ui.Field<ComboBox>(search, "cboSortOrder").SelectedIndex = 2;
                // With 20 per page and 56 results, the pages are 1 - 20, 21 - 40 and 41 - 56, the
                // last holding 56 - 40 = 16.
                Ui.Field<NumericUpDown>(search, "numWriteups").Value = 20;
                Ui.Call(search, "cmdRefresh_Click", search, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "User Search: 1 - 20");
                Assert.Equal("a broken umbrella", Cell(grid, 0, 1));
                Ui.Call(search, "cmdNext_Click", search, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "User Search: 21 - 40");
                Ui.Call(search, "cmdNext_Click", search, EventArgs.Empty);
                Ui.WaitFor(() => grid.CaptionText == "User Search: 41 - 56");

                // An empty author brings one message pointing to the Node Tracker. The search then
                // runs for the logged-in user, who has four results.
                Ui.Field<ComboBox>(search, "cboAuthor").Text = "";
                using (var boxes = new MessageBoxes("OK"))
                {
                    Ui.Call(search, "cmdRefresh_Click", search, EventArgs.Empty);
                    Assert.Contains("use the Node Tracker instead", boxes.Texts.Single());
                }
                Ui.WaitFor(() => grid.CaptionText == "User Search: 1 - 4");
                Assert.Equal("sampleuser", Ui.Field<ComboBox>(search, "cboAuthor").Text);
            }
        }

        [Fact]
        public void SoftlinkASearchLinksTheNodeToEachResult()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                // Set on the live object only, so the run is not slowed between links.
                prefs.SoftLinkSleepTime = 0;
                var softlink = new frmSoftlinkASearch(1, ref prefs);
                softlink.Show();
                Ui.Field<TextBox>(softlink, "txtTitle").Text = "Rainy Day Soup";
                Ui.Field<TextBox>(softlink, "txtSearch").Text = "soup";
                Ui.Call(softlink, "Start_Click", softlink, EventArgs.Empty);
                var results = Ui.Field<ListBox>(softlink, "cboResults");
                // "Complete" is added to the results list once the run ends, so it marks the point
                // to inspect the server.
                Ui.WaitFor(() => results.Items.Contains("Complete"));

                // The node's XML view on the StandIn now lists the soft link from Rainy Day Soup,
                // and the data holds three softlink elements in all.
                string xml = new WebClient().DownloadString(StandIn.Url + "index.pl?node=Stone+Soup&displaytype=xmltrue");
                Assert.Contains("<softlinks><e2link node_id=\"3001\">Rainy Day Soup</e2link></softlinks>", xml);
                Assert.Equal(3, e2.Server.Data.Elements("softlink").Count());
            }
        }
    }
}
