/*
 * A dialog that lists the current user's scratch pad entries so one can be picked to open. On load
 * it reads MyScratchpad rows for that username, ordered by title, into lstOpen as "title (type)"
 * and selects the first one. Open closes with DialogResult.OK only when an item is selected, and
 * Cancel closes with DialogResult.Cancel. lstOpen is public so the caller can read the chosen
 * entry.
 */
#region

using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

#endregion

namespace E2LinkAndLogger
{
    /// <summary>
    ///     Summary description for frmViewerEditorOpen.
    /// </summary>
    public class frmViewerEditorOpen : Form
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        public ListBox lstOpen;

        private readonly Container components = null;
        private Button cmdCancel;
        private Button cmdOpen;
        private readonly string username;

        /// <summary>
        /// u is passed by ref but only copied into username; the constructor never assigns it back.
        /// </summary>
        public frmViewerEditorOpen(ref string u)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            username = u;
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources =
                new System.Resources.ResourceManager(typeof(frmViewerEditorOpen));
            lstOpen = new ListBox();
            cmdOpen = new Button();
            cmdCancel = new Button();
            SuspendLayout();
            // 
            // lstOpen
            // 
            lstOpen.Anchor =
                (
                    ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            lstOpen.Location = new Point(8, 8);
            lstOpen.Name = "lstOpen";
            lstOpen.Size = new Size(312, 121);
            lstOpen.TabIndex = 0;
            // 
            // cmdOpen
            // 
            cmdOpen.Anchor =
                (
                    ((AnchorStyles.Top | AnchorStyles.Right)));
            cmdOpen.Location = new Point(328, 8);
            cmdOpen.Name = "cmdOpen";
            cmdOpen.TabIndex = 1;
            cmdOpen.Text = "Open";
            cmdOpen.Click += button1_Click;
            // 
            // cmdCancel
            // 
            cmdCancel.Anchor =
                (
                    ((AnchorStyles.Top | AnchorStyles.Right)));
            cmdCancel.Location = new Point(328, 40);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.TabIndex = 2;
            cmdCancel.Text = "Cancel";
            cmdCancel.Click += cmdCancel_Click;
            // 
            // frmViewerEditorOpen
            // 
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(408, 142);
            Controls.AddRange(
                new Control[]
                {
                    cmdCancel,
                    cmdOpen,
                    lstOpen
                });
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "frmViewerEditorOpen";
            Text = "Open Scratch Pad";
            Load += frmViewerEditorOpen_Load;
            ResumeLayout(false);
        }

        #endregion

        private void button1_Click(object sender, EventArgs e)
        {
            // -1 means nothing is selected. Load selects the first item whenever rows exist, so
            // this warning shows mainly when the list is empty.
            if (lstOpen.SelectedIndex != -1)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show("You must select a writeup to view.", "Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void frmViewerEditorOpen_Load(object sender, EventArgs e)
        {
            // This handler has no catch, so a database error raised while loading propagates out
            // of the Load event.
            var con =
                new OleDbConnection(
                    @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Directory.GetCurrentDirectory() +
                    @"\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
            var cmd =
                new OleDbCommand("SELECT * FROM MyScratchpad WHERE username=? ORDER BY nodeTitle",
                    con);
            // A null username is bound as an empty string, so the parameter always has a value.
            cmd.Parameters.AddWithValue("@username", username ?? "");
            cmd.Connection.Open();
            OleDbDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // Only display text goes into the list, so finding the row later means working
                // from this "title (type)" string.
                lstOpen.Items.Add(dr["nodeTitle"] + " (" + dr["writeupType"] + ")");
            }
            if (lstOpen.Items.Count > 0)
            {
                lstOpen.SelectedIndex = 0;
            }
            dr.Close();
            cmd.Connection.Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
