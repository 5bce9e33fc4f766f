/*
 * Edits writeup drafts kept per user in the MyScratchPad table of an Access database file in the
 * current working directory. A row is keyed by username, node title and writeup type together.
 * Open lets the user pick a saved pad in frmViewerEditorOpen and splits its "title (type)" label
 * back into that key. Save replaces the row for the current key by deleting it and then inserting
 * the edited text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for frmViewerEditor.
	/// </summary>
	public class frmViewerEditor : System.Windows.Forms.Form
	{
		private UserPreferences userPreferences;
		private int ID;

		private System.Windows.Forms.Button cmdNew;
		private System.Windows.Forms.Button cmdOpen;
		private System.Windows.Forms.Button cmdSave;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.TextBox txtWriteup;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmViewerEditor(int i, ref UserPreferences p)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ID = i;
			userPreferences = p;
			// The form starts on the first type, "idea", and New resets to the same.
			cboType.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmdNew = new System.Windows.Forms.Button();
			this.cmdOpen = new System.Windows.Forms.Button();
			this.cmdSave = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cboType = new System.Windows.Forms.ComboBox();
			this.txtWriteup = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cmdNew
			// 
			this.cmdNew.Location = new System.Drawing.Point(8, 8);
			this.cmdNew.Name = "cmdNew";
			this.cmdNew.Size = new System.Drawing.Size(72, 23);
			this.cmdNew.TabIndex = 0;
			this.cmdNew.Text = "New";
			this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
			// 
			// cmdOpen
			// 
			this.cmdOpen.Location = new System.Drawing.Point(88, 8);
			this.cmdOpen.Name = "cmdOpen";
			this.cmdOpen.Size = new System.Drawing.Size(72, 23);
			this.cmdOpen.TabIndex = 1;
			this.cmdOpen.Text = "Open";
			this.cmdOpen.Click += new System.EventHandler(this.cmdOpen_Click);
			// 
			// cmdSave
			// 
			this.cmdSave.Location = new System.Drawing.Point(168, 8);
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.Size = new System.Drawing.Size(72, 23);
			this.cmdSave.TabIndex = 2;
			this.cmdSave.Text = "Save";
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Node Title:";
			// 
			// txtTitle
			// 
			this.txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtTitle.Location = new System.Drawing.Point(72, 38);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(216, 20);
			this.txtTitle.TabIndex = 4;
			this.txtTitle.Text = "";
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Location = new System.Drawing.Point(296, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Type:";
			// 
			// cboType
			// 
			this.cboType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Items.AddRange(new object[] {
														 "idea",
														 "thing",
														 "person",
														 "place",
														 "definition",
														 "essay",
														 "fiction",
														 "poetry",
														 "recipe",
														 "review",
														 "log"});
			this.cboType.Location = new System.Drawing.Point(336, 37);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(96, 21);
			this.cboType.TabIndex = 6;
			// 
			// txtWriteup
			// 
			this.txtWriteup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtWriteup.Location = new System.Drawing.Point(8, 66);
			this.txtWriteup.Multiline = true;
			this.txtWriteup.Name = "txtWriteup";
			this.txtWriteup.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtWriteup.Size = new System.Drawing.Size(424, 224);
			this.txtWriteup.TabIndex = 7;
			this.txtWriteup.Text = "";
			// 
			// frmViewerEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 298);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.txtWriteup,
																		  this.cboType,
																		  this.label2,
																		  this.txtTitle,
																		  this.label1,
																		  this.cmdSave,
																		  this.cmdOpen,
																		  this.cmdNew});
			this.MinimumSize = new System.Drawing.Size(448, 200);
			this.Name = "frmViewerEditor";
			this.Text = "Writeup Editor/Scratch Pad";
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdNew_Click(object sender, System.EventArgs e)
		{
			txtTitle.Text = "";
			cboType.SelectedIndex = 0;
			txtWriteup.Text = "";
		}

		private void cmdOpen_Click(object sender, System.EventArgs e)
		{
			string username = userPreferences.Username;
			// username is passed by ref, so the dialog can change which user's pad the query below
			// loads.
			frmViewerEditorOpen openPad = new frmViewerEditorOpen(ref username);
			if (openPad.ShowDialog() == DialogResult.OK)
			{
				string pad = openPad.lstOpen.SelectedItem.ToString();
				// Take the label "My Node (idea)": the last "(" is at 8, so the title is the 7
				// characters before the space. The type runs from 9 for 14 - 2 - 8 = 4 characters,
				// giving "idea". Using the last parenthesis lets titles contain their own.
				int x = pad.LastIndexOf("(");
				OleDbConnection con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
				// OleDb binds ? placeholders by position, not by parameter name, so the three
				// values must be added in this order.
				OleDbCommand cmd = new OleDbCommand("SELECT * FROM MyScratchPad WHERE username=? AND nodeTitle=? AND writeupType=?", con);
				cmd.Parameters.AddWithValue("@username", username);
				cmd.Parameters.AddWithValue("@nodeTitle", pad.Substring(0, x - 1));
				cmd.Parameters.AddWithValue("@writeupType", pad.Substring(x + 1, pad.Length - 2 - x));
				cmd.Connection.Open();
				OleDbDataReader dr = cmd.ExecuteReader();
				// Only the first matching row is read; if none matches, the editor keeps its
				// current contents.
				if (dr.Read())
				{
					txtTitle.Text = dr["nodeTitle"].ToString();
					cboType.SelectedItem = dr["writeupType"].ToString();
					txtWriteup.Text = dr["writeupText"].ToString();
				}
				dr.Close();
				con.Close();
			}
			openPad.Dispose();
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			if (txtTitle.Text.Trim() == "")
			{
				MessageBox.Show("You must enter a Node Title to save the scratch pad!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			try
			{
				OleDbConnection con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
				// Deleting first turns the insert into an overwrite, so a user, title and type
				// keep one saved row.
				OleDbCommand cmd = new OleDbCommand("DELETE FROM MyScratchPad WHERE username=? AND nodeTitle=? AND writeupType=?", con);
				cmd.Parameters.AddWithValue("@username", userPreferences.Username);
				cmd.Parameters.AddWithValue("@nodeTitle", txtTitle.Text.Trim());
				cmd.Parameters.AddWithValue("@writeupType", cboType.Text);
				cmd.Connection.Open();
				cmd.ExecuteNonQuery();

				// This command reuses the connection opened for the delete, and its four values
				// follow the placeholder order.
				cmd = new OleDbCommand("INSERT INTO MyScratchPad (username, nodeTitle, writeupType, writeupText) VALUES (?, ?, ?, ?)", con);
				cmd.Parameters.AddWithValue("@username", userPreferences.Username);
				cmd.Parameters.AddWithValue("@nodeTitle", txtTitle.Text.Trim());
				cmd.Parameters.AddWithValue("@writeupType", cboType.Text);
				cmd.Parameters.AddWithValue("@writeupText", txtWriteup.Text);
				cmd.ExecuteNonQuery();
				con.Close();
			}
			catch (OleDbException oleEx)
			{
				// Only OleDbException is handled here; its message and stack trace are also passed
				// to frmParent.LogErrors.
				MessageBox.Show("Error:  The scratch pad was not saved.\n\nDetails:  " + oleEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				frmParent.LogErrors("VE", "392", oleEx.Message + "\r\n" + oleEx.StackTrace);
			}
		}
	}
}
