/*
 * Drives the node tracker window against the StandIn server. Each test logs in to get preferences,
 * opens frmNodeTracker, and waits until the grid caption reports writeups. It then inspects the
 * window's private table and text boxes through the Ui reflection helpers. The two-session test
 * edits the StandIn XML between runs to check the per-writeup differences and the rows stored in
 * MySession and MyNode.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class NodeTrackerTests
    {
        /// <summary>
        /// Show starts the load. The caption containing "Writeups" is the only signal waited on
        /// before callers read the table or text boxes.
        /// </summary>
        private static frmNodeTracker Track(UserPreferences prefs)
        {
            var tracker = new frmNodeTracker(1, ref prefs);
            tracker.Show();
            Ui.WaitFor(() => Ui.Field<DataGrid>(tracker, "gridNodeTracker").CaptionText.Contains("Writeups"));
            return tracker;
        }

        private static DataRow Row(frmNodeTracker tracker, string title)
        {
            // Single fails the test when no row, or more than one row, has the title.
            return Ui.Field<DataTable>(tracker, "writeups").Select("Title = '" + title + "'").Single();
        }

        [Fact]
        public void TwoSessionsShowTheChange()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                Assert.Contains("(first session)", Ui.Field<DataGrid>(Track(prefs), "gridNodeTracker").CaptionText);

                // Between sessions, writeup 3007 gets rep 8 and up 11, writeup 3009 gains a cool
                // by quillfox, and node 3011 gets a new writeup 3013 by sampleuser. The second run
                // therefore has one changed-vote writeup, one new cool and one new writeup.
                var data = e2.Server.Data;
                var kitchen = data.Descendants("writeup").Single(w => w.Attribute("id").Value == "3007");
                kitchen.SetAttributeValue("rep", 8);
                kitchen.SetAttributeValue("up", 11);
                data.Descendants("writeup").Single(w => w.Attribute("id").Value == "3009").Add(new XElement("cool", new XAttribute("by", "quillfox"), new XAttribute("when", "2026-12-01 10:00:00")));
                data.Elements("node").Single(n => n.Attribute("id").Value == "3011").Add(new XElement("writeup", new XAttribute("id", "3013"), new XAttribute("author", "sampleuser"),
                    new XAttribute("type", "idea"), new XAttribute("created", "2026-12-02 10:00:00"), new XAttribute("rep", 0), new XAttribute("up", 0), new XAttribute("down", 0)));

                var tracker = Track(prefs);
                Assert.StartsWith("5 Writeups, 3 C!s, Reputation 21,", Ui.Field<DataGrid>(tracker, "gridNodeTracker").CaptionText);
                Assert.Contains("(since ", Ui.Field<DataGrid>(tracker, "gridNodeTracker").CaptionText);
                // Soup Kitchen's rep and up each show +3, which fits earlier values of 5 and 8.
                // Down and C! did not change and so show an empty string rather than +0.
                Assert.Equal(new[] { "+3", "+3", "", "" }, new[] { "Rep +/-", "Up +/-", "Down +/-", "C! +/-" }.Select(c => Row(tracker, "Soup Kitchen")[c].ToString()));
                Assert.Equal("+1", Row(tracker, "Stone Soup")["C! +/-"]);
                // The writeup added under node 3011 is marked "new" instead of a difference, and
                // an untouched writeup shows "".
                Assert.Equal("new", Row(tracker, "Chicken Soup for the Noder")["Rep +/-"]);
                Assert.Equal("", Row(tracker, "Rainy Day Soup")["Rep +/-"]);
                // Each Track call stores one session row. Nine node rows fits four writeups
                // recorded in the first session plus five in the second.
                Assert.Equal(2L, dir.Sql("SELECT COUNT(*) FROM MySession WHERE username='sampleuser'"));
                Assert.Equal(9L, dir.Sql("SELECT COUNT(*) FROM MyNode WHERE username='sampleuser'"));
            }
        }

        [Fact]
        public void HomeNodeListTiesShareAPlaceOnlyWhenCountedAsOne()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                // Only the entry whose name starts with 1 appears in the output, so the leading
                // digit selects a list. With a count of 2 and ties counted as one, both writeups
                // at 5 share place 2 and both are listed.
                prefs.HomeNodeLists = "0User Statistics,1Reputation (Highest),0Reputation (Lowest)";
                prefs.HomeNodeListCount = 2;
                var tracker = Track(prefs);
                Assert.Equal("<b>Reputation (Highest)</b><br>\r\n1. [Rainy Day Soup] (9)<br>\r\n2. [January 5, 2003] (5)<br>\r\n2. [Soup Kitchen] (5)<br>\r\n<br>\r\n",
                    Ui.Field<TextBox>(tracker, "txtHomeNodeLists").Text);

                // With ties not counted as one, the list stops after two lines and Soup Kitchen
                // drops out. GetHomeNodeLists recomputes the text without reopening the window.
                prefs.CountHomeNodeListTiesAsOne = 0;
                Assert.Equal("<b>Reputation (Highest)</b><br>\r\n1. [Rainy Day Soup] (9)<br>\r\n2. [January 5, 2003] (5)<br>\r\n<br>\r\n",
                    Ui.Call(tracker, "GetHomeNodeLists"));
            }
        }

        [Fact]
        public void TheNodegelVisualizerMarksCoolsAndDayLogs()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                var prefs = e2.LogIn("sampleuser", "sample");
                // With width and height 2, each title appears twice in a row and that row appears
                // twice. The day log is marked d, the cooled writeup is marked with the cool
                // character set here, and the others are marked *.
                prefs.NodegelVisualizerWidth = 2;
                prefs.NodegelVisualizerHeight = 2;
                prefs.NodegelVisualizerCoolChar = "C";
                var line = "[January 5, 2003|d][January 5, 2003|d][Rainy Day Soup|C][Rainy Day Soup|C][Soup Kitchen|*][Soup Kitchen|*][Stone Soup|*][Stone Soup|*]<br>\r\n";

                Assert.Equal(line + line, Ui.Field<TextBox>(Track(prefs), "txtNodegel").Text);
            }
        }
    }
}
