/*
 * Exercises frmParent, the main MDI window: closing, deleting a user, opening child windows from
 * the nodelet box, cancelling the first login, the log viewer, the about box and the error log.
 * Ui.Parent gives a main window for given preferences, and private handlers are invoked by name
 * through Ui.Call. MessageBoxes and Ui.OnShown answer dialogs as they appear, so no test waits on
 * a person. Tests that touch the network use NoServer or the StandIn.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class ParentTests
    {
        // Where no server listens, so that the threads that a new Login starts end at once
        private const string NoServer = "http://127.1:9/";

        [Fact]
        public void ExitBlanksThePasswordUnlessItIsRemembered()
        {
            using (var dir = new WorkDir())
            {
                // alice's remember flag is "0" and bob's is "1". Closing each window blanks only
                // alice's stored password.
                dir.AddNoder("alice", "secret", "0", "http://127.1/", DateTime.Now);
                dir.AddNoder("bob", "hunter2", "1", "http://127.1/", DateTime.Now);

                // The close handler is invoked directly with a null sender, since nothing is
                // shown.
                Ui.Call(Ui.Parent(new UserPreferences("alice", "secret")), "frmParent_Closed", null, EventArgs.Empty);
                Ui.Call(Ui.Parent(new UserPreferences("bob", "hunter2")), "frmParent_Closed", null, EventArgs.Empty);

                Assert.Equal("", dir.Sql("SELECT e2password FROM Noders WHERE username='alice'"));
                Assert.Equal("hunter2", dir.Sql("SELECT e2password FROM Noders WHERE username='bob'"));
            }
        }

        [Fact]
        public void DeleteUserRemovesTheUsersRecordsThenShowsLogin()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "secret", "1", NoServer, DateTime.Now);
                dir.AddNoder("bob", "", "0", NoServer, DateTime.Now);
                // bob also gets saved preferences, so the final check can show that only alice's
                // rows are removed.
                new UserPreferences("bob", "").SetDBPreferences();
                var prefs = new UserPreferences("alice", "secret");
                prefs.SetDBPreferences();
                // alice gets a row in each of three tables, plus the preferences saved just above,
                // so every table the delete is expected to clear has something in it.
                foreach (string table in new[] { "MySession", "MyNode", "MyScratchPad" })
                    dir.Sql("INSERT INTO " + table + " (username) VALUES ('alice')");
                var parent = Ui.Parent(prefs);
                bool loginShown = false;

                // The message box is answered Yes. The login that follows is recorded and then
                // cancelled, so the handler returns without starting a new session.
                using (new MessageBoxes("Yes"))
                using (Ui.OnShown<frmLogin>(login => { loginShown = true; login.DialogResult = DialogResult.Cancel; }))
                    Ui.Call(parent, "menuItem3_Click_2", parent, EventArgs.Empty);

                Assert.True(loginShown);
                foreach (string table in new[] { "MyPreferences", "MySession", "MyNode", "MyScratchPad" })
                    Assert.Equal(0L, dir.Sql("SELECT COUNT(*) FROM " + table + " WHERE username='alice'"));
                Assert.NotEqual(0L, dir.Sql("SELECT COUNT(*) FROM MyPreferences WHERE username='bob'"));
            }
        }

        [Fact]
        public void NodeletBoxOpensAWindowAndNewUserClosesThemForLogin()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "secret", "1", NoServer, DateTime.Now);
                var parent = Ui.Parent(new UserPreferences("alice", "secret"));
                // After each choice the box goes back to index 0, as the assertion below shows.
                // This makes the next selection a change again, and three windows end up as MDI
                // children.
                var nodelets = Ui.Field<ComboBox>(parent, "cboNodelets");
                nodelets.SelectedItem = "Log Viewer";
                nodelets.SelectedItem = "Soft Linker";
                nodelets.SelectedItem = "Writeup Editor/Scratchpad";

                Assert.Same(parent, parent.logViewer.MdiParent);
                Assert.Equal(3, parent.MdiChildren.Length);
                Assert.Equal(0, nodelets.SelectedIndex);
                // Tiling is only called here, with the three children open.
                Ui.Call(parent, "menuWindowTileVertical_Click", parent, EventArgs.Empty);

                // With the new login cancelled, menuFileNew_Click still leaves no child windows
                // open.
                using (Ui.OnShown<frmLogin>(login => login.DialogResult = DialogResult.Cancel))
                    Ui.Call(parent, "menuFileNew_Click", parent, EventArgs.Empty);
                Assert.Empty(parent.MdiChildren);
            }
        }

        [Fact]
        public void CancellingLoginAtStartEndsTheProgram()
        {
            using (var dir = new WorkDir())
            {
                // Application.Run returns once the window is disposed. Cancelling the first login
                // is expected to close it with no preferences loaded.
                var parent = new frmParent();
                using (Ui.OnShown<frmLogin>(login => login.DialogResult = DialogResult.Cancel))
                    Application.Run(parent);

                Assert.True(parent.IsDisposed);
                Assert.Null(Ui.Field<UserPreferences>(parent, "userPreferences"));
            }
        }

        [Fact]
        public void AGridWindowFromTheNodeletBoxLeavesTheMainWindowReset()
        {
            using (var dir = new WorkDir())
            using (var e2 = new StandIn())
            {
                // Only the effects of LogIn are used here. The login that the parent shows is
                // accepted with OK.
                e2.LogIn("sampleuser", "sample");
                var parent = new frmParent();
                using (var boxes = new MessageBoxes("No"))
                using (Ui.OnShown<frmLogin>(login => login.DialogResult = DialogResult.OK))
                {
                    parent.Show();
                    Ui.WaitFor(() => boxes.Texts.Count == 1); // the update check
                }
                var nodelets = Ui.Field<ComboBox>(parent, "cboNodelets");
                // Activate and Focus put the box in focus before the change, as when a user picks
                // an item.
                parent.Activate();
                nodelets.Focus();
                nodelets.SelectedItem = "Cool Archive";

                // Opening a grid window must hand back the default cursor, reset the box and write
                // no error.log.
                Assert.Equal(Cursors.Default, parent.Cursor);
                Assert.Equal(0, nodelets.SelectedIndex);
                Assert.False(File.Exists("error.log"));
                // The wait covers both the archive's first caption and a LastLowWUDate set within
                // the last minute. Both jobs must finish before the window is disposed.
                Ui.WaitFor(() => Ui.Field<DataGrid>(parent.coolArchive, "gridCoolArchive").CaptionText != "" && Ui.Field<UserPreferences>(parent, "userPreferences").LastLowWUDate > DateTime.Now.AddMinutes(-1));
                parent.Dispose();
            }
        }

        [Fact]
        public void LogViewerGivesTheLogsOfTheDate()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "secret", "1", "http://127.1/", DateTime.Now);
                var prefs = new UserPreferences("alice", "secret");
                var viewer = new frmLogViewer(1, ref prefs);
                // Day and dream logs name the full date, while editor and root logs name only the
                // month and year.
                Ui.Field<DateTimePicker>(viewer, "dateTimePicker1").Value = new DateTime(2003, 1, 5);

                Assert.Equal("Day Log: January 5, 2003", Ui.Field<LinkLabel>(viewer, "lblDayLog").Text);
                Assert.Equal("Dream Log: January 5, 2003", Ui.Field<LinkLabel>(viewer, "lblDreamLog").Text);
                Assert.Equal("Editor Log: January 2003", Ui.Field<LinkLabel>(viewer, "lblEditorLog").Text);
                Assert.Equal("Root Log: January 2003", Ui.Field<LinkLabel>(viewer, "lblRootLog").Text);
            }
        }

        [Fact]
        public void AboutShowsTheVersionTheUserAndTheFeaturedWriteups()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "secret", "1", "http://127.1/", DateTime.Now);
                var prefs = new UserPreferences("alice", "secret");
                prefs.LowWU2 = "garage sale";
                var about = new frmAbout(ref prefs);
                // The load handler is called directly because the form is never shown.
                Ui.Call(about, "frmAbout_Load", about, EventArgs.Empty);

                Assert.StartsWith("E2 Link and Logger Client\r\nv0.9.9.61 beta\r\n", Ui.Field<TextBox>(about, "txtAbout").Text);
                Assert.Contains("[alice] for using my E2 Client", Ui.Field<TextBox>(about, "txtAbout").Text);
                // The second featured-writeup link shows LowWU2 as set above.
                Assert.Equal("garage sale", Ui.Field<LinkLabel>(about, "lblLink2").Text);
            }
        }

        [Fact]
        public void FaultsAreAppendedToTheErrorLog()
        {
            using (var dir = new WorkDir())
            {
                // Each call appends one record with its three arguments tab separated after a
                // leading field. The second call's text is found after the first, so nothing is
                // overwritten.
                frmParent.LogErrors("PT", "1", "first fault");
                frmParent.LogErrors("CB", "6", "second fault");

                string log = File.ReadAllText(Path.Combine(dir.Path, "error.log"));
                Assert.Contains("\tPT\t1\tfirst fault", log);
                Assert.True(log.IndexOf("first fault") < log.IndexOf("\tCB\t6\tsecond fault"));
            }
        }
    }
}
