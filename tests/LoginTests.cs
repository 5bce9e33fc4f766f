/*
 * Checks that the login form and UserPreferences read back the profiles and settings kept in the
 * per-test WorkDir. Each test adds profiles with AddNoder, then builds the form or a preferences
 * object and compares what it shows or reads with what was stored.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginListsProfilesAndFillsInTheLastUser()
        {
            using (var dir = new WorkDir())
            {
                // The profiles are added out of name order and with different dates. The list is
                // expected sorted by name, while the fields come from alice, whose date is the
                // latest at one day ago. This keeps the sorting and the choice of last user apart.
                dir.AddNoder("zed", "", "0", "http://old.example/", DateTime.Now.AddDays(-3));
                dir.AddNoder("alice", "secret", "1", "http://127.1/", DateTime.Now.AddDays(-1));
                dir.AddNoder("bob", "", "0", "http://other.example/", DateTime.Now.AddDays(-2));

                var login = new frmLogin();

                Assert.Equal(new[] { "alice", "bob", "zed" }, login.cboUsername.Items.Cast<string>());
                Assert.Equal("alice", login.cboUsername.Text);
                // alice's third AddNoder argument is "1", and the password is filled in and the
                // remember box checked, as the last assertion shows.
                Assert.Equal("secret", login.txtPassword.Text);
                Assert.Equal("http://127.1/", Ui.Field<TextBox>(login, "txtServer").Text);
                Assert.True(Ui.Field<CheckBox>(login, "chkRememberPassword").Checked);
            }
        }

        [Fact]
        public void SavedPreferencesAreReadBackWithShortRefreshTimesCorrected()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "secret", "1", "http://127.1/", DateTime.Now);
                var prefs = new UserPreferences("alice", "secret");
                prefs.Server = "http://e2.example/";
                prefs.DaysToTrack = 30;
                prefs.HomeNodeLists = "1User Statistics,0Goodness (Most)";
                prefs.NodegelVisualizerCoolChar = "C";
                // These values are written and then read back through a new object. Raw 90500
                // comes back as 90000, public chatter 30000 is raised to 120000, and 1000 becomes
                // 10000.
                prefs.OtherUsersRefresh = 90500;
                prefs.ChatterboxPublicRefresh = 30000;
                prefs.SoftLinkSleepTime = 1000;
                prefs.SetDBPreferences();

                // The empty password still reads back "secret", so the stored password wins over
                // the one given here.
                var read = new UserPreferences("alice", "");

                Assert.Equal("http://e2.example/", read.Server);
                Assert.Equal("secret", read.Password);
                Assert.Equal(30, read.DaysToTrack);
                Assert.Equal("1User Statistics,0Goodness (Most)", read.HomeNodeLists);
                Assert.Equal("C", read.NodegelVisualizerCoolChar);
                Assert.Equal(90000, read.OtherUsersRefresh);
                Assert.Equal(120000, read.ChatterboxPublicRefresh);
                Assert.Equal(10000, read.SoftLinkSleepTime);
                // The raised 120000 is also what sits in MyPreferences, not only what the reading
                // object holds.
                Assert.Equal("120000", dir.Sql("SELECT numberValue FROM MyPreferences WHERE username='alice' AND name='ChatterboxPublicRefresh'"));
            }
        }
    }
}
