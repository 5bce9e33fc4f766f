using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class SoftLinkerTests
    {
        /// <summary>
        /// followSoftLinks picks the pattern: with 0 every node links straight from the title node,
        /// with 1 each node links from the one before it.
        /// </summary>
        private static string Run(StandIn e2, int followSoftLinks)
        {
            var prefs = e2.LogIn("sampleuser", "sample");
            prefs.FollowSoftLinks = followSoftLinks;
            prefs.SoftLinkSleepTime = 0;
            var linker = new frmSoftlinker(1, ref prefs);
            linker.Show();
            Ui.Field<TextBox>(linker, "txtTitle").Text = "Rainy Day Soup";
            // The middle line is a user name, so the run must report it as skipped (asserted
            // below).
            Ui.Field<TextBox>(linker, "txtLinkTo").Text = "Soup Kitchen\r\nsampleuser\r\nStone Soup\r\n";
            Ui.Call(linker, "Start_Click", linker, EventArgs.Empty);
            var results = Ui.Field<ListBox>(linker, "cboResults");
            // Waiting for "Complete" makes sure the list is final before it is checked.
            Ui.WaitFor(() => results.Items.Contains("Complete"));
            Assert.Contains("\"sampleuser\" is not a valid node type to soft link (user).  Skipped.", results.Items.Cast<string>());
            return new WebClient().DownloadString(StandIn.Url + "index.pl?node=Stone+Soup&displaytype=xmltrue");
        }

        [Fact]
        public void EveryNodeIsVisitedFromTheLinkFromNode()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                // With 0, Stone Soup and Soup Kitchen both carry node 3001, Rainy Day Soup.
                Assert.Contains("<softlinks><e2link node_id=\"3001\">Rainy Day Soup</e2link></softlinks>", Run(e2, 0));
                Assert.Contains("<softlinks><e2link node_id=\"3001\">Rainy Day Soup</e2link></softlinks>", new WebClient().DownloadString(StandIn.Url + "index.pl?node=Soup+Kitchen&displaytype=xmltrue"));
            }
        }

        [Fact]
        public void FollowingSoftLinksMakesAChain()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                // With 1, Stone Soup links from Soup Kitchen, which holds both of its neighbours.
                Assert.Contains("<softlinks><e2link node_id=\"3006\">Soup Kitchen</e2link></softlinks>", Run(e2, 1));
                string kitchen = new WebClient().DownloadString(StandIn.Url + "index.pl?node=Soup+Kitchen&displaytype=xmltrue");
                Assert.Contains("<e2link node_id=\"3001\">Rainy Day Soup</e2link>", kitchen);
                Assert.Contains("<e2link node_id=\"3008\">Stone Soup</e2link>", kitchen);
            }
        }

        [Fact]
        public void StartWarnsWhenAFieldIsEmpty()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "", "0", StandIn.Url, DateTime.Now);
                var prefs = new UserPreferences("alice", "");
                var linker = new frmSoftlinker(1, ref prefs);
                Ui.Field<TextBox>(linker, "txtTitle").Text = "Rainy Day Soup";
                // Texts.Single() fails unless exactly one box was shown.
                using (var boxes = new MessageBoxes("OK"))
                {
                    Ui.Call(linker, "Start_Click", linker, EventArgs.Empty);
                    Assert.Contains("one or more Node Titles", boxes.Texts.Single());
                }
                // The button still reading "Start" shows the run never began.
                Assert.Equal("Start", Ui.Field<Button>(linker, "cmdStart").Text);
            }
        }
    }
}
