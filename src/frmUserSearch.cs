/*
 * Searches a named user's writeups on the server and shows them one page at a time in a grid.
 * Refresh, Prev and Next set the shared offset startat and start a worker thread running
 * RefreshContent. That method builds the query, fetches the XML through Download into XMLContent,
 * then uses BeginInvoke to run ParseContent on the UI thread, which fills a DataTable bound to the
 * grid. Changing the author, page size or sort order resets the offset and disables paging until
 * Refresh runs again. Selecting a grid row fills the three link labels, which open the matching
 * pages in the default browser.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using System.Net;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections.Specialized;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for UserSearch.
	/// </summary>
	public class frmUserSearch : System.Windows.Forms.Form
	{
		/// <summary>
		/// Supplies Username, Cookie, Server and GetLastNodeID for requests and links.
		/// </summary>
		private UserPreferences userPreferences;
		/// <summary>
		/// Zero-based offset of the first writeup on the current page. It is sent as the startat
		/// parameter and used as the base for row numbers.
		/// </summary>
		private int startat; // for refresh purpose
	    /// <summary>
	    /// Written by RefreshContent on the worker thread and read by ParseContent once it is
	    /// marshalled to the UI thread.
	    /// </summary>
	    private StringBuilder XMLContent;
		private int ID;
		/// <summary>
		/// Holds grid column 5, the parent node's ID, for the node link. writeupID holds column 6
		/// for the writeup link.
		/// </summary>
		private string nodeID;
		private string writeupID;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cboAuthor;
		private System.Windows.Forms.NumericUpDown numWriteups;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cboSortOrder;
		private System.Windows.Forms.Button cmdRefresh;
		private System.Windows.Forms.Button cmdPrev;
		private System.Windows.Forms.Button cmdNext;
		private System.Windows.Forms.DataGrid gridUserSearch;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.LinkLabel lblNode;
		private System.Windows.Forms.LinkLabel lblWriteup;
		private System.Windows.Forms.LinkLabel lblHomenode;
		private System.ComponentModel.Container components = null;

		public frmUserSearch(int i, ref UserPreferences p)
		{
			// 
			// Required for Windows Form Designer support
			// 
			InitializeComponent();

			ID = i;
			userPreferences = p;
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
            this.gridUserSearch = new System.Windows.Forms.DataGrid();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cboAuthor = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.numWriteups = new System.Windows.Forms.NumericUpDown();
            this.cboSortOrder = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmdRefresh = new System.Windows.Forms.Button();
            this.cmdPrev = new System.Windows.Forms.Button();
            this.cmdNext = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblNode = new System.Windows.Forms.LinkLabel();
            this.lblWriteup = new System.Windows.Forms.LinkLabel();
            this.lblHomenode = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.gridUserSearch)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWriteups)).BeginInit();
            this.SuspendLayout();
            // 
            // gridUserSearch
            // 
            this.gridUserSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridUserSearch.DataMember = "";
            this.gridUserSearch.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridUserSearch.Location = new System.Drawing.Point(8, 8);
            this.gridUserSearch.Name = "gridUserSearch";
            this.gridUserSearch.Size = new System.Drawing.Size(400, 232);
            this.gridUserSearch.TabIndex = 13;
            this.gridUserSearch.CurrentCellChanged += new System.EventHandler(this.gridUserSearch_CurrentCellChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.cboAuthor,
                                                                                    this.label2,
                                                                                    this.label1,
                                                                                    this.numWriteups});
            this.groupBox1.Location = new System.Drawing.Point(416, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(128, 104);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Get";
            // 
            // cboAuthor
            // 
            this.cboAuthor.Items.AddRange(new object[] {
                                                           "sampleuser"});
            this.cboAuthor.Location = new System.Drawing.Point(8, 72);
            this.cboAuthor.Name = "cboAuthor";
            this.cboAuthor.Size = new System.Drawing.Size(112, 21);
            this.cboAuthor.TabIndex = 3;
            this.cboAuthor.TextChanged += new System.EventHandler(this.cboAuthor_TextChanged);
            this.cboAuthor.SelectedIndexChanged += new System.EventHandler(this.cboAuthor_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "written by";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(56, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "writeups";
            // 
            // numWriteups
            // 
            this.numWriteups.Location = new System.Drawing.Point(8, 24);
            this.numWriteups.Maximum = new System.Decimal(new int[] {
                                                                        99999,
                                                                        0,
                                                                        0,
                                                                        0});
            this.numWriteups.Minimum = new System.Decimal(new int[] {
                                                                        1,
                                                                        0,
                                                                        0,
                                                                        0});
            this.numWriteups.Name = "numWriteups";
            this.numWriteups.Size = new System.Drawing.Size(48, 20);
            this.numWriteups.TabIndex = 0;
            this.numWriteups.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numWriteups.Value = new System.Decimal(new int[] {
                                                                      50,
                                                                      0,
                                                                      0,
                                                                      0});
            this.numWriteups.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // cboSortOrder
            // 
            this.cboSortOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSortOrder.Items.AddRange(new object[] {
                                                              "Create Time (Lowest First)",
                                                              "Reputation (Highest First)",
                                                              "Title (A-Z)"});
            this.cboSortOrder.Location = new System.Drawing.Point(416, 144);
            this.cboSortOrder.Name = "cboSortOrder";
            this.cboSortOrder.Size = new System.Drawing.Size(128, 21);
            this.cboSortOrder.TabIndex = 3;
            this.cboSortOrder.SelectedIndexChanged += new System.EventHandler(this.cboSortOrder_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Location = new System.Drawing.Point(416, 128);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Sort Order";
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRefresh.Location = new System.Drawing.Point(416, 184);
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Size = new System.Drawing.Size(128, 23);
            this.cmdRefresh.TabIndex = 4;
            this.cmdRefresh.Text = "Refresh";
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // cmdPrev
            // 
            this.cmdPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPrev.Enabled = false;
            this.cmdPrev.Location = new System.Drawing.Point(416, 208);
            this.cmdPrev.Name = "cmdPrev";
            this.cmdPrev.Size = new System.Drawing.Size(64, 23);
            this.cmdPrev.TabIndex = 6;
            this.cmdPrev.Text = "< Prev";
            this.cmdPrev.Click += new System.EventHandler(this.cmdPrev_Click);
            // 
            // cmdNext
            // 
            this.cmdNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdNext.Enabled = false;
            this.cmdNext.Location = new System.Drawing.Point(480, 208);
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new System.Drawing.Size(64, 23);
            this.cmdNext.TabIndex = 5;
            this.cmdNext.Text = "Next >";
            this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.Location = new System.Drawing.Point(8, 280);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 16);
            this.label4.TabIndex = 11;
            this.label4.Text = "Visit Homenode:";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label5.Location = new System.Drawing.Point(8, 264);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 16);
            this.label5.TabIndex = 9;
            this.label5.Text = "Visit Writeup:";
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.Location = new System.Drawing.Point(8, 248);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(88, 16);
            this.label6.TabIndex = 7;
            this.label6.Text = "Visit Node:";
            // 
            // lblNode
            // 
            this.lblNode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNode.Location = new System.Drawing.Point(96, 248);
            this.lblNode.Name = "lblNode";
            this.lblNode.Size = new System.Drawing.Size(448, 16);
            this.lblNode.TabIndex = 8;
            this.lblNode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblNode_LinkClicked);
            // 
            // lblWriteup
            // 
            this.lblWriteup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWriteup.Location = new System.Drawing.Point(96, 264);
            this.lblWriteup.Name = "lblWriteup";
            this.lblWriteup.Size = new System.Drawing.Size(448, 16);
            this.lblWriteup.TabIndex = 10;
            this.lblWriteup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblWriteup_LinkClicked);
            // 
            // lblHomenode
            // 
            this.lblHomenode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHomenode.Location = new System.Drawing.Point(96, 280);
            this.lblHomenode.Name = "lblHomenode";
            this.lblHomenode.Size = new System.Drawing.Size(448, 16);
            this.lblHomenode.TabIndex = 12;
            this.lblHomenode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblHomenode_LinkClicked);
            // 
            // frmUserSearch
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(552, 302);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.lblHomenode,
                                                                          this.lblWriteup,
                                                                          this.lblNode,
                                                                          this.label6,
                                                                          this.label5,
                                                                          this.label4,
                                                                          this.cmdNext,
                                                                          this.cmdPrev,
                                                                          this.cmdRefresh,
                                                                          this.label3,
                                                                          this.cboSortOrder,
                                                                          this.groupBox1,
                                                                          this.gridUserSearch});
            this.Name = "frmUserSearch";
            this.Text = "User Search";
            this.Load += new System.EventHandler(this.frmUserSearch_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridUserSearch)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numWriteups)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		private void frmUserSearch_Load(object sender, System.EventArgs e)
		{
			// Setting SelectedIndex to 0 picks the creation sort and also raises
			// cboSortOrder_SelectedIndexChanged, which resets paging.
			startat = 0;
			cboSortOrder.SelectedIndex = 0;
		}

		private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
		{
			// Any change to the query makes the current offset meaningless, so it goes back to 0
			// and paging stays off until Refresh.
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void cboAuthor_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void cboAuthor_TextChanged(object sender, System.EventArgs e)
		{
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void cmdRefresh_Click(object sender, System.EventArgs e)
		{
			cmdNext.Enabled = true;
			cmdPrev.Enabled = false;
			// Appending "" turns a null Text into an empty string, so an empty author falls back
			// to the logged-in user's name.
			if ((cboAuthor.Text + "") == "") 
				cboAuthor.Text = userPreferences.Username;

			startat = 0;
			// The search starts before the self-search notice, so the download runs while the
			// message box is open.
			Thread t = new Thread(new ThreadStart(RefreshContent));
			t.Start();

			// Compares names case-insensitively by upper-casing both sides.
			if (cboAuthor.Text.ToUpper() == userPreferences.Username.ToUpper())
				MessageBox.Show("It looks like you are doing a User Search on yourself.  To view more complete information including reputation, C!s, vote count, and other statistics about your own writeups you should use the Node Tracker instead.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void cboSortOrder_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void gridUserSearch_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// Column indexes follow ParseContent: 1 Title, 2 Type, 5 NodeID, 6 WriteupID. A title
			// "Foo" of type "idea" shows as "Foo (idea)".
			writeupID = gridUserSearch[gridUserSearch.CurrentCell.RowNumber,6].ToString();
			nodeID = gridUserSearch[gridUserSearch.CurrentCell.RowNumber,5].ToString();
            lblNode.LinkVisited = false;
            lblWriteup.LinkVisited = false;
            lblHomenode.LinkVisited = false;
			lblNode.Text = gridUserSearch[gridUserSearch.CurrentCell.RowNumber,1].ToString();
			lblWriteup.Text = gridUserSearch[gridUserSearch.CurrentCell.RowNumber,1].ToString() + " (" + gridUserSearch[gridUserSearch.CurrentCell.RowNumber,2].ToString() + ")";
			// Uses the combo's current text, which may have been edited since the last search.
			lblHomenode.Text = cboAuthor.Text;
		}

		private void cmdPrev_Click(object sender, System.EventArgs e)
		{
			// Moves back one page and clamps at 0. For example, startat 30 with 50 per page gives
			// 0.
			startat = startat - (int)numWriteups.Value;
			if (startat < 0)
				startat = 0;
			
			Thread t = new Thread(new ThreadStart(RefreshContent));
			t.Start();
		}

		private void cmdNext_Click(object sender, System.EventArgs e)
		{
			// Has no upper bound. ParseContent steps back one page if the page it gets is empty.
			startat = startat + (int)numWriteups.Value;

			Thread t = new Thread(new ThreadStart(RefreshContent));
			t.Start();
		}

		private string GetSortOrder()
		{
			// Maps the combo's display text to the server's sort keys. Any other text falls back
			// to "creation".
			if (cboSortOrder.Text == "Create Time (Lowest First)")
				return "creation";
			else if (cboSortOrder.Text == "Reputation (Highest First)")
				return "rep";
			else if (cboSortOrder.Text == "Title (A-Z)")
				return "title";
			else
				return "creation";
		}

		private System.Text.StringBuilder Download(string url, System.Collections.Specialized.NameValueCollection queryStr)
		{
			// Download the XML in the background and store into a string for parsing later.
			// The session cookie is sent as a request header.

			WebClient webclient = new WebClient();
			// Sends the session cookie as a header. The WebClient appends the QueryString pairs to
			// the request URL.
			webclient.Headers["Cookie"] = this.userPreferences.Cookie;
			webclient.QueryString =  queryStr;

			byte[] abyte;
			try
			{
				abyte = webclient.DownloadData(userPreferences.Server + "index.pl");
			}
			catch (WebException ex)
			{
				// On failure the empty byte array becomes empty text, so ParseContent shows an
				// empty grid. Errors whose message says the connection was closed are not logged.
				abyte = new byte[0];
				MessageBox.Show("Error: Could not download data from Everything2.com.\nCheck your internet connection.\n\nDetails: " + ex.Message, "Error!", MessageBoxButtons.OK , MessageBoxIcon.Error);
				if (ex.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("CA", "1", ex.Message + "\r\n" + ex.StackTrace);
			}
			
			// ASCII decoding turns any non-ASCII byte into '?'.
			System.Text.StringBuilder stringbuilder = new StringBuilder(System.Text.Encoding.ASCII.GetString(abyte));
			
			return stringbuilder;
		}

		private void ParseContent()
		{
            // Parse the downloaded data from everything2.com and put the writeups into
            // a DataTable that is bound to the grid.

			DataSet DS_NewWU = new DataSet("New Writeups");
			DataTable DT_NewWU = new DataTable("NewWriteups");
			DT_NewWU.Columns.Add(new DataColumn("Order",         typeof(System.Int32 )));
			DT_NewWU.Columns.Add(new DataColumn("Title",         typeof(System.String)));
			DT_NewWU.Columns.Add(new DataColumn("Type",          typeof(System.String)));
			DT_NewWU.Columns.Add(new DataColumn("Cools",         typeof(System.String)));
			DT_NewWU.Columns.Add(new DataColumn("Create Time",   typeof(System.String)));
			DT_NewWU.Columns.Add(new DataColumn("NodeID",        typeof(System.String)));
			DT_NewWU.Columns.Add(new DataColumn("WriteupID",     typeof(String)));
			
			DS_NewWU.Tables.Add(DT_NewWU);

            // Finds one match per wu element. Group 1 is createtime, 2 is cools (digits only) and
            // 3 is wrtype, in that order. Group 4 is the node_id of the first e2link, 5 is the
            // node_id of the e2link inside parent, and 6 is that link's text, used as the title.
            Regex regex = new Regex(@"<wu[\s\S]*?createtime=""([\s\S]*?)""[\s\S]*?cools=""([0-9]*?)""[\s\S]*?wrtype=""([\s\S]*?)""[\s\S]*?>[\s\S]*?<e2link[\s\S]*?node_id=""([0-9]+?)""[\s\S]*?>[\s\S]*?</e2link>[\s\S]*?<parent[\s\S]*?>[\s\S]*?<e2link[\s\S]*?node_id=""([0-9]+?)""[\s\S]*?>([\s\S]*?)</e2link>[\s\S]*?</parent>[\s\S]*?</wu>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			Match match;

			DataRow row = null;
			// Row numbers continue from the offset. With startat 50 and three matches, the rows
			// are 51, 52 and 53.
			int order = startat;
			for (match = regex.Match(XMLContent.ToString()); match.Success; match = match.NextMatch())
			{
				order ++;

				row = DT_NewWU.NewRow();
				row[0] = order;
				// &amp; is the only entity that is unescaped.
				row[1] = match.Groups[6].ToString().Replace("&amp;", "&");
				row[2] = match.Groups[3].ToString();
				row[3] = match.Groups[2].ToString();
				row[4] = match.Groups[1].ToString();
				row[5] = match.Groups[5].ToString();
				row[6] = match.Groups[4].ToString();

				DT_NewWU.Rows.Add(row);
			}
			
			gridUserSearch.SetDataBinding(DS_NewWU, "NewWriteups");
			
			// For example "User Search: 51 - 53". With no matches, order stays at startat, so the
			// caption reads "51 - 50".
			gridUserSearch.CaptionText = "User Search: " + (startat + 1).ToString() + " - " + order.ToString();
			
			// An empty page rolls the offset back one page, so the next Next or Prev works from
			// the last page that had results. For example, startat 100 with limit 50 becomes 50.
			if (order < (startat + 1))
				startat = startat - (int)numWriteups.Value;
		}

		private void RefreshContent()
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			
			// Prev is enabled only when at least one full page lies before the offset.
			if (startat >= numWriteups.Value)
				cmdPrev.Enabled = true;
			else
				cmdPrev.Enabled = false;

			System.Collections.Specialized.NameValueCollection queryStr = new System.Collections.Specialized.NameValueCollection();
			// The limit parameter is the page size, and startat is the offset as it stood when
			// this thread read it.
			queryStr.Add("startat", startat.ToString());
			queryStr.Add("node", "User Search XML Ticker II");
			queryStr.Add("limit", numWriteups.Value.ToString());
			queryStr.Add("searchuser", cboAuthor.Text);
			queryStr.Add("sort",GetSortOrder());
			
			XMLContent = Download(userPreferences.Server + "index.pl", queryStr);

			try 
			{
				// BeginInvoke queues ParseContent on the UI thread without waiting, so the cursor
				// may reset before the grid is filled. Exceptions, such as when the form has
				// already closed, are swallowed.
				MethodInvoker e = new MethodInvoker(ParseContent);
				BeginInvoke(e);
			}
			catch(Exception) {
				//catch BeginInvoke exception
			}
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		private void lblNode_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblNode.LinkVisited = true;
			Random random = new Random();
			// The shell opens the URL in the default browser. lastnode_id comes from the
			// preferences.
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node_id=" + nodeID + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		private void lblWriteup_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblWriteup.LinkVisited = true;
			Random random = new Random();
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node_id=" + writeupID + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		private void lblHomenode_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblHomenode.LinkVisited = true;
			Random random = new Random();
			// The homenode is addressed by user name rather than by node ID.
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=" + lblHomenode.Text + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

	}
}
