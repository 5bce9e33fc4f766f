/*
 * Tests frmPreferences. Values are changed through the dialog's controls, confirmed with
 * cmdOK_Click, and read back by a fresh UserPreferences. Input that fails a check shows a message
 * and saves nothing.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class PreferencesTests
    {
        [Fact]
        public void ValuesConfirmedInTheDialogAreReadBack()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "secret", "0", "http://127.1/", DateTime.Now);
                var prefs = new UserPreferences("alice", "secret");
                var dialog = new frmPreferences(1, ref prefs);
                // Refresh times are shown in seconds and stored in milliseconds: 60 shown here,
                // and 90 typed below is stored as 90000.
                Assert.Equal("180", Ui.Field<TextBox>(dialog, "txtDaysToTrack").Text);
                Assert.Equal("60", Ui.Field<TextBox>(dialog, "txtPublicRefresh").Text);

                Ui.Field<TextBox>(dialog, "txtServer").Text = "http://e2.example/";
                Ui.Field<CheckBox>(dialog, "chkRememberPassword").Checked = true;
                Ui.Field<TextBox>(dialog, "txtPublicRefresh").Text = "90";
                Ui.Field<TextBox>(dialog, "txtPrivateRefresh").Text = "30";
                Ui.Field<TextBox>(dialog, "txtDaysToTrack").Text = "45";
                // Item 1 is Reputation (Highest), which reads back with the prefix 0. The checked
                // items keep 1, so the leading digit holds the checked state.
                Ui.Field<CheckedListBox>(dialog, "lstHomeNodeLists").SetItemChecked(1, false);
                Ui.Field<TextBox>(dialog, "txtNodegelDaylogChar").Text = "D";
                Ui.Field<CheckBox>(dialog, "chkFollowSoftLinks").Checked = true;
                Ui.Call(dialog, "cmdOK_Click", dialog, EventArgs.Empty);

                // An empty password is passed, so the values read are the stored ones, not the
                // dialog's object.
                var read = new UserPreferences("alice", "");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // Private refresh is checked on the object passed by ref. Typing 30 seconds leaves
                // 600000 there.
                Assert.Equal(600000, prefs.ChatterboxPrivateRefresh); // under two minutes: raised as at login
                Assert.Equal("http://e2.example/", read.Server);
                Assert.Equal(1, read.RememberPassword);
                Assert.Equal(90000, read.ChatterboxPublicRefresh);
                Assert.Equal(45, read.DaysToTrack);
                Assert.StartsWith("1User Statistics,0Reputation (Highest),1Reputation (Lowest),", read.HomeNodeLists);
                Assert.Equal("D", read.NodegelVisualizerDaylogChar);
                Assert.Equal(1, read.FollowSoftLinks);
            }
        }

        [Fact]
        public void AFieldWithoutANumberOrAServerWithoutItsSlashIsRefusedAndNothingSaved()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "secret", "0", "http://127.1/", DateTime.Now);
                var prefs = new UserPreferences("alice", "secret");
                var dialog = new frmPreferences(1, ref prefs);
                // A valid server is typed first, so the later check that it was not stored shows a
                // failing field keeps every field from being saved.
                Ui.Field<TextBox>(dialog, "txtServer").Text = "http://e2.example/";
                Ui.Field<TextBox>(dialog, "txtNodegelHeight").Text = "tall";
                using (var boxes = new MessageBoxes("OK"))
                {
                    Ui.Call(dialog, "cmdOK_Click", dialog, EventArgs.Empty);
                    // The first OK fails on the non-number height, and the message names that
                    // field. The second fails only because the server has no trailing slash.
                    Assert.Contains("Nodegel visualizer height", boxes.Texts[0]);
                    Ui.Field<TextBox>(dialog, "txtNodegelHeight").Text = "2";
                    Ui.Field<TextBox>(dialog, "txtServer").Text = "http://127.1";
                    Ui.Call(dialog, "cmdOK_Click", dialog, EventArgs.Empty);
                    Assert.Contains("ends with a forward slash", boxes.Texts[1]);
                }

                Assert.Equal("http://127.1/", new UserPreferences("alice", "").Server);
                // MyPreferences holds no row at all, since AddNoder alone writes none there.
                Assert.Equal(0L, dir.Sql("SELECT COUNT(*) FROM MyPreferences"));
            }
        }
    }
}
