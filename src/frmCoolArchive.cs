/*
 * Shows a pageable, sortable list of cooled writeups fetched from the server and lets the user
 * open each writeup, author or cooler in the browser. Loading the form starts a background thread
 * that refreshes at once and then every 300000 ms (five minutes). Refresh, Prev and Next each
 * start a one-off refresh thread. RefreshCoolArchive builds the query from startat, the page size,
 * the sort order and an optional user filter, and stores the response in XMLContent. It then
 * queues ParseContent on the UI thread to fill the grid. Changing any filter resets startat to 0
 * and disables paging until Refresh is pressed.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace E2LinkAndLogger
{
	public partial class frmCoolArchive : Form
	{
		private int ID;
		private UserPreferences userPreferences;				
		/// <summary>
		/// Offset of the first row requested. Prev and Next move it by the page size, and
		/// ParseContent numbers rows from it.
		/// </summary>
		private int startat;
		/// <summary>
		/// Node IDs of the selected row, filled by gridCoolArchive_CurrentCellChanged and read by
		/// the link-click handlers.
		/// </summary>
		private string writeupID = "";
		private string authorID = "";
		private string cooledbyID = "";
		/// <summary>
		/// Written by RefreshCoolArchive on a worker thread and read by ParseContent on the UI
		/// thread.
		/// </summary>
		private System.Text.StringBuilder XMLContent;

		public frmCoolArchive(int i, ref UserPreferences p)
		{
			InitializeComponent();
			
			ID = i;		  
			userPreferences = p;
		}

		private void gridCoolArchive_CurrentCellChanged(object sender, System.EventArgs e)
		{
			
			// Columns 4 to 6 are WriteupID, AuthorID and CooledByID, and columns 1 to 3 are Title,
			// Author and Cooled By, following the column order built in ParseContent.
			writeupID = gridCoolArchive[gridCoolArchive.CurrentCell.RowNumber, 4].ToString();
			authorID = gridCoolArchive[gridCoolArchive.CurrentCell.RowNumber, 5].ToString();
			cooledbyID = gridCoolArchive[gridCoolArchive.CurrentCell.RowNumber, 6].ToString();
			
			// Clears the visited state so links for a newly selected row show as unvisited.
			lblWriteup.LinkVisited = false;
			lblAuthor.LinkVisited = false;
			lblCooledBy.LinkVisited = false;
			
			lblWriteup.Text = gridCoolArchive[gridCoolArchive.CurrentCell.RowNumber, 1].ToString();
			lblAuthor.Text = gridCoolArchive[gridCoolArchive.CurrentCell.RowNumber, 2].ToString();
			lblCooledBy.Text = gridCoolArchive[gridCoolArchive.CurrentCell.RowNumber, 3].ToString();												
		}

		private void frmCoolArchive_Load(object sender, System.EventArgs e)
		{
			// Puts the current user's name ahead of the designer's entry in the filter list.
			cboBy.Items.Insert(0, userPreferences.Username);
			
			// Setting this fires cboSortOrder_SelectedIndexChanged, which resets startat and
			// disables paging.
			cboSortOrder.SelectedIndex = 0;
			
			startat = 0;
			
			// The first fetch happens here, after Refresher's 100 ms delay.
			Thread thdRefresher = new Thread(new ThreadStart(Refresher));
			thdRefresher.Start();
		}
		
		private void chkListAll_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkListAll.Checked == true)
			{
				cboBy.Text = "";
				cboBy.Enabled = false;
			}
			else
				cboBy.Enabled = true;

			// A new filter makes the current offset meaningless. Paging is re-enabled only by
			// Refresh.
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void chkCooledBy_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkCooledBy.Checked == true)
				cboBy.Enabled = true;

			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void chkWrittenBy_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkWrittenBy.Checked == true)
				cboBy.Enabled = true;

			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void cmdRefresh_Click(object sender, System.EventArgs e)
		{
			startat = 0;
			// Next is enabled because the view restarts at offset 0. Prev stays off because there
			// is no earlier page.
			cmdNext.Enabled = true;
			cmdPrev.Enabled = false;

			Thread thdCoolArchiveRefresh = new Thread(new ThreadStart(RefreshCoolArchive));
			thdCoolArchiveRefresh.Start();
		}

		private void cmdPrev_Click(object sender, EventArgs e)
		{
			// For example, startat 50 with a page size of 50 returns to 0, and RefreshCoolArchive
			// then disables Prev.
			startat -= (int) numWriteups.Value;

			Thread thdCoolArchiveRefresh = new Thread(new ThreadStart(RefreshCoolArchive));
			thdCoolArchiveRefresh.Start();
		}

		private void cmdNext_Click(object sender, EventArgs e)
		{
			startat += (int) numWriteups.Value;

			Thread thdCoolArchiveRefresh = new Thread(new ThreadStart(RefreshCoolArchive));
			thdCoolArchiveRefresh.Start();
		}

		private void numWriteups_ValueChanged(object sender, System.EventArgs e)
		{
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void cboBy_SelectedIndexChanged(object sender, EventArgs e)
		{
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}
		
		private void cboBy_TextChanged(object sender, EventArgs e)
		{
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		private void cboSortOrder_SelectedIndexChanged(object sender, EventArgs e)
		{
			startat = 0;
			cmdNext.Enabled = false;
			cmdPrev.Enabled = false;
		}

		/// <summary>
		/// Maps the displayed sort label to the server's sort value. Any other text falls back to
		/// recentcool.
		/// </summary>
		private string GetSortOrder()
		{
			if (cboSortOrder.Text == "Newest Cools")
				return "recentcool";
			else if (cboSortOrder.Text == "Oldest Cools")
				return "oldercool";
			else if (cboSortOrder.Text == "Highest Rep")
				return "highestrep";
			else if (cboSortOrder.Text == "Lowest Rep")
				return "lowestrep";
			else if (cboSortOrder.Text == "WU Create Time")
				return "tstamp";
			else
				return "recentcool";
		}

		/// <summary>
		/// Requests Server + "index.pl" with the session cookie and query, and decodes the bytes as
		/// ASCII. On WebException it shows a message and logs the error unless the connection was
		/// closed, then returns an empty builder, so ParseContent finds no rows.
		/// </summary>
		private System.Text.StringBuilder Download(string url, NameValueCollection queryStr)
		{
			WebClient wcConnection;
			
			wcConnection = new WebClient();
			wcConnection.Headers["Cookie"] = userPreferences.Cookie;
			wcConnection.QueryString = queryStr;
			
			byte[] bnData;

			try
			{				
				bnData = wcConnection.DownloadData(userPreferences.Server + "index.pl");
			}
			catch (WebException ex)
			{
				bnData = new byte[0];

				MessageBox.Show("Error: Could not download data from Everything2.com.\nCheck your internet connection.\n\nDetails: " + ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
			
				if (ex.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("CA", "1", ex.Message + "\r\n" + ex.StackTrace);
			}
			
			System.Text.StringBuilder strData = new System.Text.StringBuilder(System.Text.Encoding.ASCII.GetString(bnData));

			return strData;			
		}

		private void ParseContent()
		{
			DataSet dsCoolArchive = new DataSet("New Writeups");
            DataTable dtCoolArchive = new DataTable("NewWriteups");
            
			dtCoolArchive.Columns.Add(new DataColumn("Order", typeof(int)));
            dtCoolArchive.Columns.Add(new DataColumn("Title", typeof(string)));
            dtCoolArchive.Columns.Add(new DataColumn("Author", typeof(string)));
			dtCoolArchive.Columns.Add(new DataColumn("Cooled By", typeof(string)));
			dtCoolArchive.Columns.Add(new DataColumn("WriteupID", typeof(string)));
			dtCoolArchive.Columns.Add(new DataColumn("AuthorID", typeof(string)));
			dtCoolArchive.Columns.Add(new DataColumn("CooledByID", typeof(string)));
                                    
			dsCoolArchive.Tables.Add(dtCoolArchive);

			Regex rgxWriteup;
			Match betterMatch;

			DataRow dr = null;
			// Row numbers are absolute and 1-based. With startat 50, the first row gets Order 51.
			int i = startat;

			// Each match is one cool element holding writeup, author and cooledby e2links in that
			// order. Odd groups capture node_id values and even groups capture link text.
			rgxWriteup = new Regex("<cool[\\s\\S]*?>[\\s\\S]*?<writeup[\\s\\S]*?>[\\s\\S]*?<e2link[\\s\\S]*?node_id=\"([0-9]+?)\"[\\s\\S]*?>([\\s\\S]*?)</e2link>[\\s\\S]*?</writeup>[\\s\\S]*?<author[\\s\\S]*?>[\\s\\S]*?<e2link[\\s\\S]*?node_id=\"([0-9]+?)\"[\\s\\S]*?>([\\s\\S]*?)</e2link>[\\s\\S]*?</author>[\\s\\S]*?<cooledby[\\s\\S]*?>[\\s\\S]*?<e2link[\\s\\S]*?node_id=\"([0-9]+?)\"[\\s\\S]*?>([\\s\\S]*?)</e2link>[\\s\\S]*?</cooledby>[\\s\\S]*?</cool>", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.Singleline);

			betterMatch = rgxWriteup.Match((XMLContent).ToString());
			
			while (betterMatch.Success)
			{
				i++;
				
				dr = dtCoolArchive.NewRow();
				dr["Order"] = i;
				dr["Title"] = betterMatch.Groups[2].ToString();
				dr["Author"] = betterMatch.Groups[4].ToString();
				dr["Cooled By"] = betterMatch.Groups[6].ToString();
				dr["WriteupID"] = betterMatch.Groups[1].ToString();
				dr["AuthorID"] = betterMatch.Groups[3].ToString();
				dr["CooledByID"] = betterMatch.Groups[5].ToString();
				
				dtCoolArchive.Rows.Add(dr);

				betterMatch = betterMatch.NextMatch();
			}

			// Rebinding replaces the grid's rows on every refresh.
			gridCoolArchive.SetDataBinding(dsCoolArchive, "NewWriteups");
			
			// With startat 50 and 20 matches, the caption reads "51 - 70". With no matches it
			// reads "51 - 50".
			gridCoolArchive.CaptionText = "Cooled Writeups: " + (startat + 1) + " - " + i;

			// An empty page leaves i equal to startat, so startat steps back one page. For
			// example, startat 100 with a page size of 50 becomes 50.
			if (i < startat + 1)
				startat -= (int) numWriteups.Value;
		}

		private void Refresher()
		{	
			Thread.Sleep(100);
			
			while (true)
			{
				RefreshCoolArchive();
				Thread.Sleep(300000);
			}			
		}

		private void RefreshCoolArchive()
		{			
			//Change cursor
			this.Cursor = Cursors.WaitCursor;

			// Prev is enabled only when a full earlier page exists. startat 50 with a page size of
			// 50 enables it, while startat 30 does not.
			if (startat >= numWriteups.Value)
				cmdPrev.Enabled = true;
			else
				cmdPrev.Enabled = false;
				
			NameValueCollection nvcQuery = new NameValueCollection();
			
			nvcQuery.Add("startat", startat.ToString());
			nvcQuery.Add("node", "Cool Nodes XML Ticker II");
			nvcQuery.Add("limit", numWriteups.Value.ToString());
			nvcQuery.Add("sort", this.GetSortOrder());

			// A filter is added only when its radio button is checked and the text is non-empty,
			// so "list all" sends none. Appending "" turns a null Text into an empty string.
			if (chkCooledBy.Checked == true)
				if ((cboBy.Text + "") != "")
					nvcQuery.Add("cooledby", cboBy.Text);

			if (chkWrittenBy.Checked == true)
				if ((cboBy.Text + "") != "")
					nvcQuery.Add("writtenby", cboBy.Text);

			// The response is stored in the shared field before ParseContent is queued to read it.
			XMLContent = Download(userPreferences.Server + "index.pl", nvcQuery);

			MethodInvoker drawCoolArchive;

			try
			{
				drawCoolArchive = new MethodInvoker(this.ParseContent);
				// BeginInvoke runs ParseContent on the UI thread that owns the grid. Any exception
				// from queuing it is ignored and the cursor is still reset.
				this.BeginInvoke(drawCoolArchive);
			}
			catch(Exception)
			{				
			}

			this.Cursor = Cursors.Default;
		}

		private void lblWriteup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			lblWriteup.LinkVisited = true;

			// Opens the node URL with the system's default handler, passing the last node ID from
			// the preferences.
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node_id=" + writeupID + "&lastnode_id=" + userPreferences.GetLastNodeID());
		}
        
		private void lblAuthor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			lblAuthor.LinkVisited = true;
			
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node_id=" + authorID + "&lastnode_id=" + userPreferences.GetLastNodeID());
		}

		private void lblCooledBy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			lblCooledBy.LinkVisited = true;
			
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node_id=" + cooledbyID + "&lastnode_id=" + userPreferences.GetLastNodeID());
		}		
	}
}
