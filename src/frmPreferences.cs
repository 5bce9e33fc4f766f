/*
 * Dialog that edits the user's preferences. The constructor copies each setting into a control,
 * converting millisecond times to whole seconds. OK validates the numeric fields and the server
 * URL, writes the values back (seconds times 1000), saves them with SetDBPreferences and reloads
 * them with GetDBPreferences before closing. Cancel closes without writing anything to
 * userPreferences.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for frmPreferences.
	/// </summary>
	public class frmPreferences : System.Windows.Forms.Form
	{
		private UserPreferences userPreferences;
		/// <summary>
		/// Stored from the constructor argument; nothing in this form reads it.
		/// </summary>
		private int ID;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.CheckBox chkRememberPassword;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtOtherUsersRefresh;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtPublicRefresh;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtPrivateRefresh;
		private System.Windows.Forms.CheckBox chkShowArchive;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtDaysToTrack;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckedListBox lstHomeNodeLists;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtHomeNodeListCount;
		private System.Windows.Forms.CheckBox chkCountTiesAsOne;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox txtNodegelWidth;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox txtNodegelHeight;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox txtNodegelDefaultChar;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox txtNodegelCoolChar;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox txtNodegelDaylogChar;
		private System.Windows.Forms.CheckBox chkFollowSoftLinks;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TextBox txtSoftLinkSleepTime;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmPreferences(int i, ref UserPreferences p)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ID = i;
			userPreferences = p;

			txtServer.Text = userPreferences.Server;
			txtPassword.Text = userPreferences.Password;
			chkRememberPassword.Checked = userPreferences.RememberPassword == 1;
			// Integer division drops fractions, so a stored 1500 ms shows as "1" and is saved back
			// as 1000.
			txtOtherUsersRefresh.Text = (userPreferences.OtherUsersRefresh / 1000).ToString();
			txtPublicRefresh.Text = (userPreferences.ChatterboxPublicRefresh / 1000).ToString();
			txtPrivateRefresh.Text = (userPreferences.ChatterboxPrivateRefresh / 1000).ToString();
			chkShowArchive.Checked = userPreferences.ChatterboxShowArchive == 1;
			txtDaysToTrack.Text = userPreferences.DaysToTrack.ToString();
			// Entries use the same flag-plus-name format as the node tracker's lists; the first
			// character sets the check state, and entries shorter than two characters are skipped.
			foreach (string list in userPreferences.HomeNodeLists.Split(','))
				if (list.Length > 1)
					lstHomeNodeLists.Items.Add(list.Substring(1), list.Substring(0, 1) == "1");
			txtHomeNodeListCount.Text = userPreferences.HomeNodeListCount.ToString();
			chkCountTiesAsOne.Checked = userPreferences.CountHomeNodeListTiesAsOne == 1;
			txtNodegelWidth.Text = userPreferences.NodegelVisualizerWidth.ToString();
			txtNodegelHeight.Text = userPreferences.NodegelVisualizerHeight.ToString();
			txtNodegelDefaultChar.Text = userPreferences.NodegelVisualizerDefaultChar;
			txtNodegelCoolChar.Text = userPreferences.NodegelVisualizerCoolChar;
			txtNodegelDaylogChar.Text = userPreferences.NodegelVisualizerDaylogChar;
			chkFollowSoftLinks.Checked = userPreferences.FollowSoftLinks == 1;
			txtSoftLinkSleepTime.Text = (userPreferences.SoftLinkSleepTime / 1000).ToString();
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
			this.label1 = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.chkRememberPassword = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtOtherUsersRefresh = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtPublicRefresh = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtPrivateRefresh = new System.Windows.Forms.TextBox();
			this.chkShowArchive = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtDaysToTrack = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.lstHomeNodeLists = new System.Windows.Forms.CheckedListBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtHomeNodeListCount = new System.Windows.Forms.TextBox();
			this.chkCountTiesAsOne = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtNodegelWidth = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.txtNodegelHeight = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.txtNodegelDefaultChar = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.txtNodegelCoolChar = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.txtNodegelDaylogChar = new System.Windows.Forms.TextBox();
			this.chkFollowSoftLinks = new System.Windows.Forms.CheckBox();
			this.label14 = new System.Windows.Forms.Label();
			this.txtSoftLinkSleepTime = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Server";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(8, 24);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(224, 20);
			this.txtServer.TabIndex = 1;
			this.txtServer.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(224, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Password";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(8, 64);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(224, 20);
			this.txtPassword.TabIndex = 3;
			this.txtPassword.Text = "";
			// 
			// chkRememberPassword
			// 
			this.chkRememberPassword.Location = new System.Drawing.Point(8, 88);
			this.chkRememberPassword.Name = "chkRememberPassword";
			this.chkRememberPassword.Size = new System.Drawing.Size(224, 24);
			this.chkRememberPassword.TabIndex = 4;
			this.chkRememberPassword.Text = "Remember my password";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 120);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(176, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "Other Users refresh (seconds)";
			// 
			// txtOtherUsersRefresh
			// 
			this.txtOtherUsersRefresh.Location = new System.Drawing.Point(184, 118);
			this.txtOtherUsersRefresh.Name = "txtOtherUsersRefresh";
			this.txtOtherUsersRefresh.Size = new System.Drawing.Size(48, 20);
			this.txtOtherUsersRefresh.TabIndex = 6;
			this.txtOtherUsersRefresh.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 144);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(176, 16);
			this.label4.TabIndex = 7;
			this.label4.Text = "Chatterbox refresh (seconds)";
			// 
			// txtPublicRefresh
			// 
			this.txtPublicRefresh.Location = new System.Drawing.Point(184, 142);
			this.txtPublicRefresh.Name = "txtPublicRefresh";
			this.txtPublicRefresh.Size = new System.Drawing.Size(48, 20);
			this.txtPublicRefresh.TabIndex = 8;
			this.txtPublicRefresh.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(176, 16);
			this.label5.TabIndex = 9;
			this.label5.Text = "Private messages refresh (seconds)";
			// 
			// txtPrivateRefresh
			// 
			this.txtPrivateRefresh.Location = new System.Drawing.Point(184, 166);
			this.txtPrivateRefresh.Name = "txtPrivateRefresh";
			this.txtPrivateRefresh.Size = new System.Drawing.Size(48, 20);
			this.txtPrivateRefresh.TabIndex = 10;
			this.txtPrivateRefresh.Text = "";
			// 
			// chkShowArchive
			// 
			this.chkShowArchive.Location = new System.Drawing.Point(8, 192);
			this.chkShowArchive.Name = "chkShowArchive";
			this.chkShowArchive.Size = new System.Drawing.Size(224, 24);
			this.chkShowArchive.TabIndex = 11;
			this.chkShowArchive.Text = "Show archived private messages";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 224);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(176, 16);
			this.label6.TabIndex = 12;
			this.label6.Text = "Days to track";
			// 
			// txtDaysToTrack
			// 
			this.txtDaysToTrack.Location = new System.Drawing.Point(184, 222);
			this.txtDaysToTrack.Name = "txtDaysToTrack";
			this.txtDaysToTrack.Size = new System.Drawing.Size(48, 20);
			this.txtDaysToTrack.TabIndex = 13;
			this.txtDaysToTrack.Text = "";
			// 
			// chkFollowSoftLinks
			// 
			this.chkFollowSoftLinks.Location = new System.Drawing.Point(8, 248);
			this.chkFollowSoftLinks.Name = "chkFollowSoftLinks";
			this.chkFollowSoftLinks.Size = new System.Drawing.Size(224, 24);
			this.chkFollowSoftLinks.TabIndex = 14;
			this.chkFollowSoftLinks.Text = "Soft Linker follows soft links";
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(8, 280);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(176, 16);
			this.label14.TabIndex = 15;
			this.label14.Text = "Soft link sleep time (seconds)";
			// 
			// txtSoftLinkSleepTime
			// 
			this.txtSoftLinkSleepTime.Location = new System.Drawing.Point(184, 278);
			this.txtSoftLinkSleepTime.Name = "txtSoftLinkSleepTime";
			this.txtSoftLinkSleepTime.Size = new System.Drawing.Size(48, 20);
			this.txtSoftLinkSleepTime.TabIndex = 16;
			this.txtSoftLinkSleepTime.Text = "";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(248, 8);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(224, 16);
			this.label7.TabIndex = 17;
			this.label7.Text = "Node Tracker home node lists";
			// 
			// lstHomeNodeLists
			// 
			this.lstHomeNodeLists.CheckOnClick = true;
			this.lstHomeNodeLists.Location = new System.Drawing.Point(248, 24);
			this.lstHomeNodeLists.Name = "lstHomeNodeLists";
			this.lstHomeNodeLists.Size = new System.Drawing.Size(224, 124);
			this.lstHomeNodeLists.TabIndex = 18;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(248, 160);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(176, 16);
			this.label8.TabIndex = 19;
			this.label8.Text = "Items in each list";
			// 
			// txtHomeNodeListCount
			// 
			this.txtHomeNodeListCount.Location = new System.Drawing.Point(424, 158);
			this.txtHomeNodeListCount.Name = "txtHomeNodeListCount";
			this.txtHomeNodeListCount.Size = new System.Drawing.Size(48, 20);
			this.txtHomeNodeListCount.TabIndex = 20;
			this.txtHomeNodeListCount.Text = "";
			// 
			// chkCountTiesAsOne
			// 
			this.chkCountTiesAsOne.Location = new System.Drawing.Point(248, 184);
			this.chkCountTiesAsOne.Name = "chkCountTiesAsOne";
			this.chkCountTiesAsOne.Size = new System.Drawing.Size(224, 24);
			this.chkCountTiesAsOne.TabIndex = 21;
			this.chkCountTiesAsOne.Text = "Count ties as one";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(248, 216);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(176, 16);
			this.label9.TabIndex = 22;
			this.label9.Text = "Nodegel visualizer width";
			// 
			// txtNodegelWidth
			// 
			this.txtNodegelWidth.Location = new System.Drawing.Point(424, 214);
			this.txtNodegelWidth.Name = "txtNodegelWidth";
			this.txtNodegelWidth.Size = new System.Drawing.Size(48, 20);
			this.txtNodegelWidth.TabIndex = 23;
			this.txtNodegelWidth.Text = "";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(248, 240);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(176, 16);
			this.label10.TabIndex = 24;
			this.label10.Text = "Nodegel visualizer height";
			// 
			// txtNodegelHeight
			// 
			this.txtNodegelHeight.Location = new System.Drawing.Point(424, 238);
			this.txtNodegelHeight.Name = "txtNodegelHeight";
			this.txtNodegelHeight.Size = new System.Drawing.Size(48, 20);
			this.txtNodegelHeight.TabIndex = 25;
			this.txtNodegelHeight.Text = "";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(248, 264);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(176, 16);
			this.label11.TabIndex = 26;
			this.label11.Text = "Default character";
			// 
			// txtNodegelDefaultChar
			// 
			this.txtNodegelDefaultChar.Location = new System.Drawing.Point(424, 262);
			this.txtNodegelDefaultChar.Name = "txtNodegelDefaultChar";
			this.txtNodegelDefaultChar.Size = new System.Drawing.Size(48, 20);
			this.txtNodegelDefaultChar.TabIndex = 27;
			this.txtNodegelDefaultChar.Text = "";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(248, 288);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(176, 16);
			this.label12.TabIndex = 28;
			this.label12.Text = "C! character";
			// 
			// txtNodegelCoolChar
			// 
			this.txtNodegelCoolChar.Location = new System.Drawing.Point(424, 286);
			this.txtNodegelCoolChar.Name = "txtNodegelCoolChar";
			this.txtNodegelCoolChar.Size = new System.Drawing.Size(48, 20);
			this.txtNodegelCoolChar.TabIndex = 29;
			this.txtNodegelCoolChar.Text = "";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(248, 312);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(176, 16);
			this.label13.TabIndex = 30;
			this.label13.Text = "Day log character";
			// 
			// txtNodegelDaylogChar
			// 
			this.txtNodegelDaylogChar.Location = new System.Drawing.Point(424, 310);
			this.txtNodegelDaylogChar.Name = "txtNodegelDaylogChar";
			this.txtNodegelDaylogChar.Size = new System.Drawing.Size(48, 20);
			this.txtNodegelDaylogChar.TabIndex = 31;
			this.txtNodegelDaylogChar.Text = "";
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(320, 344);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(72, 23);
			this.cmdOK.TabIndex = 32;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Location = new System.Drawing.Point(400, 344);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 23);
			this.cmdCancel.TabIndex = 33;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// frmPreferences
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(480, 376);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdCancel,
																		  this.cmdOK,
																		  this.txtNodegelDaylogChar,
																		  this.label13,
																		  this.txtNodegelCoolChar,
																		  this.label12,
																		  this.txtNodegelDefaultChar,
																		  this.label11,
																		  this.txtNodegelHeight,
																		  this.label10,
																		  this.txtNodegelWidth,
																		  this.label9,
																		  this.chkCountTiesAsOne,
																		  this.txtHomeNodeListCount,
																		  this.label8,
																		  this.lstHomeNodeLists,
																		  this.label7,
																		  this.txtSoftLinkSleepTime,
																		  this.label14,
																		  this.chkFollowSoftLinks,
																		  this.txtDaysToTrack,
																		  this.label6,
																		  this.chkShowArchive,
																		  this.txtPrivateRefresh,
																		  this.label5,
																		  this.txtPublicRefresh,
																		  this.label4,
																		  this.txtOtherUsersRefresh,
																		  this.label3,
																		  this.chkRememberPassword,
																		  this.txtPassword,
																		  this.label2,
																		  this.txtServer,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPreferences";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Preferences";
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			//Make sure each number field holds a number
			TextBox[] numberFields = new TextBox[] {txtOtherUsersRefresh, txtPublicRefresh, txtPrivateRefresh, txtDaysToTrack, txtHomeNodeListCount, txtNodegelWidth, txtNodegelHeight, txtSoftLinkSleepTime};
			// Must stay parallel to numberFields, because the label at the same index names the
			// field in the warning.
			Label[] numberLabels = new Label[] {label3, label4, label5, label6, label8, label9, label10, label14};
			for (int i = 0; i < numberFields.Length; i++)
			{
				// One to six digits after trimming, so negatives and decimals are rejected. The
				// largest value, 999999 times 1000, is 999,999,000, which still fits in an int.
				if (!Regex.IsMatch(numberFields[i].Text.Trim(), "^[0-9]{1,6}$"))
				{
					MessageBox.Show("You must enter a number for \"" + numberLabels[i].Text + "\".", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					numberFields[i].Focus();
					return;
				}
			}

			//Make sure the server url is entered
			Regex findURL = new Regex("http://([A-Za-z0-9\\-]+[\\.][A-Za-z0-9\\-]+)+/",RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			if (!findURL.Match(txtServer.Text.Trim()).Success)
			{
				MessageBox.Show("You did not enter a valid URL for the E2 Server.  Make sure the server name:\n * starts with 'http://'\n * contains a valid domain name\n * ends with a forward slash '/'","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				txtServer.Focus();
				return;
			}

			userPreferences.Server = txtServer.Text.Trim();
			// Unlike the server, the password is stored untrimmed, so leading or trailing spaces
			// are kept.
			userPreferences.Password = txtPassword.Text;
			userPreferences.RememberPassword = chkRememberPassword.Checked ? 1 : 0;
			userPreferences.OtherUsersRefresh = Convert.ToInt32(txtOtherUsersRefresh.Text.Trim()) * 1000;
			userPreferences.ChatterboxPublicRefresh = Convert.ToInt32(txtPublicRefresh.Text.Trim()) * 1000;
			userPreferences.ChatterboxPrivateRefresh = Convert.ToInt32(txtPrivateRefresh.Text.Trim()) * 1000;
			userPreferences.ChatterboxShowArchive = chkShowArchive.Checked ? 1 : 0;
			userPreferences.DaysToTrack = Convert.ToInt32(txtDaysToTrack.Text.Trim());
			string lists = "";
			// Rebuilds the setting in the list's current order, such as "1User Statistics,0Votes
			// (Most)".
			for (int i = 0; i < lstHomeNodeLists.Items.Count; i++)
				lists += (i > 0 ? "," : "") + (lstHomeNodeLists.GetItemChecked(i) ? "1" : "0") + lstHomeNodeLists.Items[i].ToString();
			userPreferences.HomeNodeLists = lists;
			userPreferences.HomeNodeListCount = Convert.ToInt32(txtHomeNodeListCount.Text.Trim());
			userPreferences.CountHomeNodeListTiesAsOne = chkCountTiesAsOne.Checked ? 1 : 0;
			userPreferences.NodegelVisualizerWidth = Convert.ToInt32(txtNodegelWidth.Text.Trim());
			userPreferences.NodegelVisualizerHeight = Convert.ToInt32(txtNodegelHeight.Text.Trim());
			userPreferences.NodegelVisualizerDefaultChar = txtNodegelDefaultChar.Text;
			userPreferences.NodegelVisualizerCoolChar = txtNodegelCoolChar.Text;
			userPreferences.NodegelVisualizerDaylogChar = txtNodegelDaylogChar.Text;
			userPreferences.FollowSoftLinks = chkFollowSoftLinks.Checked ? 1 : 0;
			userPreferences.SoftLinkSleepTime = Convert.ToInt32(txtSoftLinkSleepTime.Text.Trim()) * 1000;
			userPreferences.SetDBPreferences();
			//Raises times under the program's minimums, as at login
			userPreferences.GetDBPreferences();

			// Setting DialogResult lets a caller using ShowDialog tell a saved dialog from a
			// cancelled one.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
