/*
 * Shows the server's best-users XML ticker in a grid. On load, a worker thread runs Refresher,
 * which fetches once after a short delay and then every five minutes, and the Refresh button
 * starts an extra one-off fetch thread. RefreshBestUsers downloads the page with the user's cookie
 * into the shared XMLContent buffer and then queues ParseContent on the UI thread. ParseContent
 * turns each bestuser element into a grid row. Selecting a row stores that user's id so the link
 * label can open the user's page.
 */
namespace E2LinkAndLogger
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Windows.Forms;
	using System.Collections.Specialized;
	using System.Net;
	using System.Text;
	using System.Threading;
	using System.Text.RegularExpressions;

	public class frmBestUsers : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// User id taken from column 5 of the selected row; it stays null until a cell is selected,
		/// and concatenating null gives an empty id in the URL.
		/// </summary>
		private string nodeID;
		private int ID;
		private UserPreferences userPreferences;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton chkInclude;
		private System.Windows.Forms.RadioButton chkExclude;
		private System.Windows.Forms.LinkLabel lblHomenode;
		private System.Windows.Forms.Button cmdRefresh;
		/// <summary>
		/// Written on a worker thread in RefreshBestUsers and read by ParseContent on the UI
		/// thread; an overlapping refresh can replace it before an earlier queued parse runs.
		/// </summary>
		private StringBuilder XMLContent;
		private System.Windows.Forms.DataGrid gridBestUsers;

		public frmBestUsers(int i, ref UserPreferences p)
		{
			InitializeComponent();
			ID = i;
			userPreferences = p;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.gridBestUsers = new System.Windows.Forms.DataGrid();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkExclude = new System.Windows.Forms.RadioButton();
			this.chkInclude = new System.Windows.Forms.RadioButton();
			this.lblHomenode = new System.Windows.Forms.LinkLabel();
			this.cmdRefresh = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.gridBestUsers)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gridBestUsers
			// 
			this.gridBestUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.gridBestUsers.DataMember = "";
			this.gridBestUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridBestUsers.Location = new System.Drawing.Point(8, 8);
			this.gridBestUsers.Name = "gridBestUsers";
			this.gridBestUsers.ReadOnly = true;
			this.gridBestUsers.Size = new System.Drawing.Size(416, 216);
			this.gridBestUsers.TabIndex = 4;
			this.gridBestUsers.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.groupBox1.Controls.Add(this.chkExclude);
			this.groupBox1.Controls.Add(this.chkInclude);
			this.groupBox1.Location = new System.Drawing.Point(432, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(80, 72);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Gods (@)";
			this.groupBox1.Visible = false;
			// 
			// chkExclude
			// 
			this.chkExclude.Location = new System.Drawing.Point(8, 40);
			this.chkExclude.Name = "chkExclude";
			this.chkExclude.Size = new System.Drawing.Size(64, 24);
			this.chkExclude.TabIndex = 1;
			this.chkExclude.Text = "Exclude";
			// 
			// chkInclude
			// 
			this.chkInclude.Checked = true;
			this.chkInclude.Location = new System.Drawing.Point(8, 16);
			this.chkInclude.Name = "chkInclude";
			this.chkInclude.Size = new System.Drawing.Size(64, 24);
			this.chkInclude.TabIndex = 0;
			this.chkInclude.TabStop = true;
			this.chkInclude.Text = "Include";
			// 
			// lblHomenode
			// 
			this.lblHomenode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblHomenode.Location = new System.Drawing.Point(8, 232);
			this.lblHomenode.Name = "lblHomenode";
			this.lblHomenode.Size = new System.Drawing.Size(504, 16);
			this.lblHomenode.TabIndex = 3;
			this.lblHomenode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblHomenode_LinkClicked);
			// 
			// cmdRefresh
			// 
			this.cmdRefresh.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cmdRefresh.Location = new System.Drawing.Point(432, 200);
			this.cmdRefresh.Name = "cmdRefresh";
			this.cmdRefresh.Size = new System.Drawing.Size(80, 23);
			this.cmdRefresh.TabIndex = 2;
			this.cmdRefresh.Text = "Refresh";
			this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
			// 
			// frmBestUsers
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 254);
			this.Controls.Add(this.cmdRefresh);
			this.Controls.Add(this.lblHomenode);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.gridBestUsers);
			this.Name = "frmBestUsers";
			this.Text = "Everything\'s Best Users";
			this.Load += new System.EventHandler(this.frmBestUsers_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridBestUsers)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void lblHomenode_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblHomenode.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node_id=" + nodeID + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		/// <summary>
		/// Column indexes follow ParseContent's column order: 1 is Username and 5 is UserID.
		/// Selecting the third row reads cells [2,1] and [2,5].
		/// </summary>
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			nodeID = gridBestUsers[gridBestUsers.CurrentCell.RowNumber,5].ToString();
			lblHomenode.LinkVisited = false;
			lblHomenode.Text = gridBestUsers[gridBestUsers.CurrentCell.RowNumber,1].ToString();
		}

		/// <summary>
		/// Fetches on a new thread so the UI stays responsive; this can run at the same time as the
		/// periodic Refresher loop.
		/// </summary>
		private void cmdRefresh_Click(object sender, System.EventArgs e)
		{
			Thread t = new Thread(new ThreadStart(RefreshBestUsers));
			t.Start();
		}

		/// <summary>
		/// Waits 100 ms, then refreshes forever every 300000 ms (five minutes); the loop never
		/// exits.
		/// </summary>
		private void Refresher()
		{
			Thread.Sleep(100);
			while(1!=0)
			{
				RefreshBestUsers();
				// sleep for 5 minutes, before you run again
				Thread.Sleep(300000);
			}
		}

		private void RefreshBestUsers()
		{
			this.Cursor = Cursors.WaitCursor;

			// ebu_noadmins is "0" when Include is checked and "1" otherwise. The radio group is
			// hidden, and Include starts checked.
			System.Collections.Specialized.NameValueCollection nvc  = new System.Collections.Specialized.NameValueCollection();
			nvc.Add("node", "Everything's Best Users XML Ticker");

			if (chkInclude.Checked)
				nvc.Add("ebu_noadmins", "0");
			else
				nvc.Add("ebu_noadmins", "1");

			XMLContent = Download(userPreferences.Server + "index.pl", nvc );
			Console.WriteLine(XMLContent.ToString());

			// ParseContent touches controls, so it is queued on the UI thread; any exception from
			// BeginInvoke, for example once the form's handle is gone, is swallowed.
			try
			{
				MethodInvoker x = new MethodInvoker(ParseContent);
				BeginInvoke(x);
			}
			catch(Exception)
			{
			}

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Logs each query pair, sends the stored cookie, and lets WebClient append queryStr to
		/// url. A WebException yields an empty buffer, so parsing then produces zero rows; messages
		/// containing "underlying connection was closed" are not logged. The bytes are decoded as
		/// ASCII.
		/// </summary>
		private StringBuilder Download(string url, System.Collections.Specialized.NameValueCollection queryStr) 
		{
			for (int i=0; i < queryStr.Count; i++)
				Console.WriteLine(queryStr.GetKey(i) + " - " + queryStr[i]);
			
			// now the fun part:  we download the xml page
			System.Net.WebClient Client = new WebClient();
			Client.Headers["Cookie"] = userPreferences.Cookie;
			Client.QueryString = queryStr;
		
			byte[] Response;
			try
			{
				Response= Client.DownloadData(url);
			}
			catch(System.Net.WebException err)
			{
				Response = new byte[0];
				if (err.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("BU", "2", err.Message + "\r\n" + err.StackTrace);
			}

			StringBuilder Content = new System.Text.StringBuilder(System.Text.Encoding.ASCII.GetString(Response));
			return Content;
		}

		/// <summary>
		/// Builds a new DataSet on every call and rebinds the grid. The regex captures experience
		/// (1), writeups (2), the e2link node_id (3), the link text used as username (4) and level
		/// (5); these tags must appear in that order inside each bestuser element.
		/// </summary>
		private void ParseContent()
		{
			DataSet dataSet = new DataSet("New Writeups");
			DataTable dataTable = new DataTable("NewWriteups");

			dataTable.Columns.Add(new DataColumn("Order", typeof(int)));
			dataTable.Columns.Add(new DataColumn("Username", typeof(string)));
			dataTable.Columns.Add(new DataColumn("Level", typeof(string)));
			dataTable.Columns.Add(new DataColumn("XP", typeof(int)));
			dataTable.Columns.Add(new DataColumn("Num Writeups", typeof(int)));
			dataTable.Columns.Add(new DataColumn("UserID", typeof(string)));

			dataSet.Tables.Add(dataTable);

			Regex r;
			Match m;
			DataRow dataRow = null;

			int i=0;
			r = new Regex("<bestuser[\\s\\S]*?>[\\s\\S]*?<experience[\\s\\S]*?>([0-9]*?)</experience>[\\s\\S]*?<writeups[\\s\\S]*?>([0-9]*?)</writeups>[\\s\\S]*?<e2link[\\s\\S]*?node_id=\"([0-9]+?)\"[\\s\\S]*?>([\\s\\S]*?)</e2link>[\\s\\S]*?<level[\\s\\S]*?>([\\s\\S]*?)</level>[\\s\\S]*?</bestuser>",RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
			for (m = r.Match(XMLContent.ToString()); m.Success; m = m.NextMatch())
			{
				i++;
				dataRow = dataTable.NewRow();
				// Rank is 1-based, in document order, and the DataRow converts the XP and writeup
				// strings to int.
				dataRow["Order"] = i;
				dataRow["Username"] = m.Groups[4].ToString();
				dataRow["Level"] = m.Groups[5].ToString();
				dataRow["XP"] = m.Groups[1].ToString();
				dataRow["Num Writeups"] = m.Groups[2].ToString();
				dataRow["UserID"] = m.Groups[3].ToString();

				dataTable.Rows.Add(dataRow);
			}
			gridBestUsers.SetDataBinding(dataSet, "NewWriteups");
			string incexc = "";
			if (chkInclude.Checked)
				incexc = " (Including Gods)";
			else
				incexc = " (Not Including Gods)";

			// Ten matches with Include checked give "Everything's Best 10 Users (Including Gods)".
			gridBestUsers.CaptionText = "Everything's Best " + i + " Users" + incexc;
		}

		private void frmBestUsers_Load(object sender, System.EventArgs e)
		{
			Thread t = new Thread(new ThreadStart(Refresher));
			t.Start();
		}
	}
}
