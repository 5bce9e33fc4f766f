/*
 * Tests the scratch pad in frmViewerEditor. A pad is saved under a title and type, reopened
 * through frmViewerEditorOpen, and refused when it has no title. Counts and contents are checked
 * in the list, the editor fields and MyScratchPad.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace E2LinkAndLogger.Tests
{
    public class ScratchPadTests
    {
        [Fact]
        public void ASavedPadComesBackWholeFromTheOpenDialog()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "", "0", "http://127.1/", DateTime.Now);
                dir.AddNoder("bob", "", "0", "http://127.1/", DateTime.Now);
                // bob saves a pad first, so the open dialog's list can be shown to hold only
                // alice's.
                var bob = new UserPreferences("bob", "");
                var bobsEditor = new frmViewerEditor(1, ref bob);
                Ui.Field<TextBox>(bobsEditor, "txtTitle").Text = "Bob's pad";
                Ui.Call(bobsEditor, "cmdSave_Click", bobsEditor, EventArgs.Empty);

                var prefs = new UserPreferences("alice", "");
                var editor = new frmViewerEditor(2, ref prefs);
                Ui.Field<TextBox>(editor, "txtTitle").Text = "Stone Soup";
                Ui.Field<ComboBox>(editor, "cboType").SelectedItem = "recipe";
                Ui.Field<TextBox>(editor, "txtWriteup").Text = "First draft";
                // The pad is saved twice under the same title and type. Only one entry is listed
                // later, and the second text comes back, so saving again replaces the stored pad.
                Ui.Call(editor, "cmdSave_Click", editor, EventArgs.Empty);
                // A line break, markup and an ampersand must all come back unchanged.
                Ui.Field<TextBox>(editor, "txtWriteup").Text = "Take a stone.\r\nAdd <b>water</b> & wait.";
                Ui.Call(editor, "cmdSave_Click", editor, EventArgs.Empty);
                Ui.Call(editor, "cmdNew_Click", editor, EventArgs.Empty);
                Assert.Equal("", Ui.Field<TextBox>(editor, "txtWriteup").Text);

                string[] listed = null;
                // The callback runs while the open dialog is shown. It captures the list, whose
                // entries read "title (type)", then selects one and confirms it, which loads that
                // pad into the editor.
                using (Ui.OnShown<frmViewerEditorOpen>(open =>
                {
                    listed = open.lstOpen.Items.Cast<string>().ToArray();
                    open.lstOpen.SelectedItem = "Stone Soup (recipe)";
                    Ui.Call(open, "button1_Click", open, EventArgs.Empty);
                }))
                    Ui.Call(editor, "cmdOpen_Click", editor, EventArgs.Empty);

                Assert.Equal(new[] { "Stone Soup (recipe)" }, listed);
                Assert.Equal("Stone Soup", Ui.Field<TextBox>(editor, "txtTitle").Text);
                Assert.Equal("recipe", Ui.Field<ComboBox>(editor, "cboType").Text);
                Assert.Equal("Take a stone.\r\nAdd <b>water</b> & wait.", Ui.Field<TextBox>(editor, "txtWriteup").Text);
            }
        }

        [Fact]
        public void AnEmptyTitleSavesNothing()
        {
            using (var dir = new WorkDir())
            {
                dir.AddNoder("alice", "", "0", "http://127.1/", DateTime.Now);
                var prefs = new UserPreferences("alice", "");
                var editor = new frmViewerEditor(1, ref prefs);
                Ui.Field<TextBox>(editor, "txtWriteup").Text = "Words without a node";
                // The one message box is answered OK, and it must mention the node title.
                using (var boxes = new MessageBoxes("OK"))
                {
                    Ui.Call(editor, "cmdSave_Click", editor, EventArgs.Empty);
                    Assert.Contains("Node Title", boxes.Texts.Single());
                }

                Assert.Equal(0L, dir.Sql("SELECT COUNT(*) FROM MyScratchPad"));
            }
        }
    }
}
