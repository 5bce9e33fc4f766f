/*
 * Shows the newest writeups from the server's XML ticker in a grid and opens the node, writeup or
 * author page for the selected row. When the form loads, a background thread refreshes the grid
 * shortly after start and then every five minutes; the Refresh button starts an extra one-off
 * thread that does the same. Each refresh downloads the ticker into XMLContent and then queues
 * ParseNewWriteups on the UI thread with BeginInvoke. ParseNewWriteups reads the XML with a regex
 * and binds the result to the grid. Selecting a cell copies that row's three IDs into fields,
 * which the link handlers turn into URLs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections.Specialized;
using System.Text;


namespace E2LinkAndLogger {
	/// <summary>
	/// Summary description for frmNewWriteups.
	/// </summary>
	public class frmNewWriteups : System.Windows.Forms.Form {
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button cmdRefresh;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.LinkLabel lblVisitNode;
		private System.Windows.Forms.LinkLabel lblVisitWriteup;		
		private System.Windows.Forms.LinkLabel lblVisitHomenode;
		/// <summary>
		/// Limited to 1 to 300 with a default of 15, and sent to the server as the count parameter.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numCount;
		private System.Windows.Forms.DataGrid gridNewWriteups;

		//Class vars
		private UserPreferences userPreferences;
		private int ID;
		/// <summary>
		/// Latest downloaded ticker text, written on a worker thread and read by ParseNewWriteups
		/// once BeginInvoke has moved it to the UI thread.
		/// </summary>
		private System.Text.StringBuilder XMLContent;
		/// <summary>
		/// Periodic refresh thread started on Load, running Refresher's endless loop.
		/// </summary>
		private System.Threading.Thread threadRefresher;
		/// <summary>
		/// IDs from the currently selected grid row, each "0" until a cell is chosen.
		/// </summary>
		private string nodeID = "0";
		private string writeupID = "0";
		private string authorID = "0";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmNewWriteups( int i, ref UserPreferences p ) {
			InitializeComponent();									
			ID = i;
			userPreferences = p;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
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
		private void InitializeComponent() {
			this.label2 = new System.Windows.Forms.Label();
			this.numCount = new System.Windows.Forms.NumericUpDown();
			this.cmdRefresh = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lblVisitNode = new System.Windows.Forms.LinkLabel();
			this.lblVisitWriteup = new System.Windows.Forms.LinkLabel();
			this.lblVisitHomenode = new System.Windows.Forms.LinkLabel();
			this.gridNewWriteups = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.numCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridNewWriteups)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Location = new System.Drawing.Point(408, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Writeups to Display";
			// 
			// numCount
			// 
			this.numCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.numCount.Location = new System.Drawing.Point(408, 24);
			this.numCount.Maximum = new System.Decimal(new int[] {
																	 300,
																	 0,
																	 0,
																	 0});
			this.numCount.Minimum = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 0});
			this.numCount.Name = "numCount";
			this.numCount.Size = new System.Drawing.Size(40, 20);
			this.numCount.TabIndex = 2;
			this.numCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numCount.Value = new System.Decimal(new int[] {
																   15,
																   0,
																   0,
																   0});
			// 
			// cmdRefresh
			// 
			this.cmdRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdRefresh.Location = new System.Drawing.Point(408, 56);
			this.cmdRefresh.Name = "cmdRefresh";
			this.cmdRefresh.Size = new System.Drawing.Size(104, 23);
			this.cmdRefresh.TabIndex = 3;
			this.cmdRefresh.Text = "Refresh";
			this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.Location = new System.Drawing.Point(8, 248);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Node:";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label4.Location = new System.Drawing.Point(8, 264);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Writeup:";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label5.Location = new System.Drawing.Point(8, 280);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Author:";
			// 
			// lblVisitNode
			// 
			this.lblVisitNode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblVisitNode.Location = new System.Drawing.Point(56, 248);
			this.lblVisitNode.Name = "lblVisitNode";
			this.lblVisitNode.Size = new System.Drawing.Size(456, 16);
			this.lblVisitNode.TabIndex = 5;
			this.lblVisitNode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblVisitNode_LinkClicked);
			// 
			// lblVisitWriteup
			// 
			this.lblVisitWriteup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblVisitWriteup.Location = new System.Drawing.Point(56, 264);
			this.lblVisitWriteup.Name = "lblVisitWriteup";
			this.lblVisitWriteup.Size = new System.Drawing.Size(456, 16);
			this.lblVisitWriteup.TabIndex = 7;
			this.lblVisitWriteup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblVisitWriteup_LinkClicked);
			// 
			// lblVisitHomenode
			// 
			this.lblVisitHomenode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblVisitHomenode.Location = new System.Drawing.Point(56, 280);
			this.lblVisitHomenode.Name = "lblVisitHomenode";
			this.lblVisitHomenode.Size = new System.Drawing.Size(456, 16);
			this.lblVisitHomenode.TabIndex = 9;
			this.lblVisitHomenode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblVisitHomenode_LinkClicked);
			// 
			// gridNewWriteups
			// 
			this.gridNewWriteups.AlternatingBackColor = System.Drawing.SystemColors.ControlLight;
			this.gridNewWriteups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gridNewWriteups.DataMember = "";
			this.gridNewWriteups.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridNewWriteups.Location = new System.Drawing.Point(8, 8);
			this.gridNewWriteups.Name = "gridNewWriteups";
			this.gridNewWriteups.ReadOnly = true;
			this.gridNewWriteups.Size = new System.Drawing.Size(392, 240);
			this.gridNewWriteups.TabIndex = 10;
			this.gridNewWriteups.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// frmNewWriteups
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 302);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gridNewWriteups,
																		  this.lblVisitHomenode,
																		  this.lblVisitWriteup,
																		  this.lblVisitNode,
																		  this.label5,
																		  this.label4,
																		  this.label3,
																		  this.cmdRefresh,
																		  this.numCount,
																		  this.label2});
			this.MinimumSize = new System.Drawing.Size(376, 168);
			this.Name = "frmNewWriteups";
			this.Text = "New Writeups";
			this.Load += new System.EventHandler(this.frmNewWriteups_Load);
			((System.ComponentModel.ISupportInitialize)(this.numCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridNewWriteups)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The column indexes follow the table built in ParseNewWriteups: 1 is Title, 2 Type, 3
		/// Author, 4 NodeID, 5 WriteupID and 6 AuthorID. Change both places together.
		/// </summary>
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e) {
			nodeID = gridNewWriteups[gridNewWriteups.CurrentCell.RowNumber, 4].ToString();
			writeupID = gridNewWriteups[gridNewWriteups.CurrentCell.RowNumber, 5].ToString();
			authorID = gridNewWriteups[gridNewWriteups.CurrentCell.RowNumber, 6].ToString();
			// Resetting the visited flags shows the newly selected row's links as not yet visited.
			this.lblVisitNode.LinkVisited = false;
			this.lblVisitWriteup.LinkVisited = false;			
			this.lblVisitHomenode.LinkVisited = false;
			this.lblVisitNode.Text = gridNewWriteups[gridNewWriteups.CurrentCell.RowNumber, 1].ToString();
			this.lblVisitWriteup.Text = gridNewWriteups[gridNewWriteups.CurrentCell.RowNumber, 1].ToString() + " (" + gridNewWriteups[gridNewWriteups.CurrentCell.RowNumber, 2].ToString() + ")";
			this.lblVisitHomenode.Text = gridNewWriteups[gridNewWriteups.CurrentCell.RowNumber, 3].ToString();						
		}

		private void cmdRefresh_Click(object sender, System.EventArgs e) {
			// Each click starts a fresh thread that runs independently of the periodic refresher.
			Thread manualRefresh = new Thread( new ThreadStart(RefreshNewWriteups) );
			manualRefresh.Start();
		}

		/// <summary>
		/// Waits 100 ms, then refreshes every 300000 ms, which is five minutes. The loop has no
		/// exit condition.
		/// </summary>
		private void Refresher()  {
			System.Threading.Thread.Sleep(100);
			do {
				this.RefreshNewWriteups();
				System.Threading.Thread.Sleep(300000);
			} while (true);
		}

		/// <summary>
		/// Runs on a worker thread and requests index.pl with node set to the ticker name and count
		/// taken from numCount.
		/// </summary>
		private void RefreshNewWriteups() {
			Cursor = Cursors.WaitCursor;
			System.Threading.Thread.Sleep(1);
			NameValueCollection queryStr = new NameValueCollection();			
			queryStr.Add("node", "New Writeups XML Ticker");
			queryStr.Add("count", this.numCount.Value.ToString());
			this.XMLContent = Download( userPreferences.Server + "index.pl", queryStr );
			
			MethodInvoker parser = null;
			try {
				parser = this.ParseNewWriteups;
				// BeginInvoke queues the parse on the form's thread without waiting for it. If the
				// call throws, for instance because the window handle does not exist, the
				// exception is swallowed and that refresh is skipped.
				BeginInvoke( parser );
			}
			catch( Exception ) {
				;
			}
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// WebClient appends queryStr to url. On a WebException the result is empty, so the parse
		/// finds no rows and the grid shows zero writeups.
		/// </summary>
		private StringBuilder Download(string url, NameValueCollection queryStr) {
			WebClient wc = new WebClient();
			wc.QueryString = queryStr;

			byte[] result;
			try {
				result = wc.DownloadData(url);
			}
			catch(System.Net.WebException ex) {
				result = new byte[]{};
				// Logs through frmParent.LogErrors unless the message mentions a closed underlying
				// connection.
				if( ex.Message.IndexOf("underlying connection was closed") == -1 )
					frmParent.LogErrors("NW","2",ex.Message + "\r\n" + ex.StackTrace);
			}
			// ASCII decoding turns every byte above 127 into '?', so non-ASCII titles and names
			// appear with question marks.
			StringBuilder htmlSrc = new StringBuilder(System.Text.Encoding.ASCII.GetString(result));			
			return htmlSrc;
		}

		private void ParseNewWriteups() {
			DataSet ds = new DataSet("New Writeups");
			DataTable nwTable = new DataTable("NewWriteups");

			nwTable.Columns.Add(new DataColumn("Order",typeof(int)));
			nwTable.Columns.Add(new DataColumn("Title",typeof(string)));
			nwTable.Columns.Add(new DataColumn("Type",typeof(string)));
			nwTable.Columns.Add(new DataColumn("Author",typeof(string)));
			nwTable.Columns.Add(new DataColumn("NodeID",typeof(string)));
			nwTable.Columns.Add(new DataColumn("WriteupID",typeof(string)));
			nwTable.Columns.Add(new DataColumn("AuthorID",typeof(string)));

			ds.Tables.Add(nwTable);

			// Each match is one wu element. Group 1 is the wrtype value, group 2 the node_id of
			// the first e2link (the writeup), groups 3 and 4 the author's node_id and name, and
			// groups 5 and 6 the parent's node_id and title.
			Regex expOne = new Regex(@"<wu[\s\S]+?wrtype=""([\s\S]*?)""[\s\S]*?>[\s\S]*?<e2link[\s\S]*?node_id=""([0-9]+?)""[\s\S]*?>[\s\S]*?</e2link>[\s\S]*?<author[\s\S]*?>[\s\S]*?<e2link[\s\S]*?node_id=""([0-9]+?)""[\s\S]*?>([\s\S]*?)</e2link>[\s\S]*?</author>[\s\S]*?<parent[\s\S]*?>[\s\S]*?<e2link[\s\S]*?node_id=""([0-9]+?)""[\s\S]*?>([\s\S]*?)</e2link>[\s\S]*?</parent>[\s\S]*?</wu>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			Match m_One = expOne.Match(this.XMLContent.ToString());

			DataRow drNW = null;
			int rowNum = 0;
			// Rows are numbered from 1 in document order. rowNum ends as the match count, so 15
			// matches produce the caption "Top 15 Newest Writeups".
			while (m_One.Success) {
				rowNum++;
				drNW = nwTable.NewRow();
				drNW["Order"] = rowNum;
				drNW["Title"] = m_One.Groups[6].ToString();
				drNW["Type"] = m_One.Groups[1].ToString();
				drNW["Author"] = m_One.Groups[4].ToString();
				drNW["NodeID"] = m_One.Groups[5].ToString();
				drNW["WriteupID"] = m_One.Groups[2].ToString();
				drNW["AuthorID"] = m_One.Groups[3].ToString();
				nwTable.Rows.Add(drNW);								
				m_One = m_One.NextMatch();
			}

			// Binding a new DataSet replaces the grid's whole contents on every refresh.
			gridNewWriteups.SetDataBinding( ds, "NewWriteups");	
			gridNewWriteups.CaptionText = "Top " + rowNum + " Newest Writeups";
		}

		private void lblVisitNode_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			this.lblVisitNode.LinkVisited = true;
			// Opens the parent node by nodeID; "0" if no row has been selected yet.
			System.Diagnostics.Process.Start( userPreferences.Server + "index.pl?node_id=" + nodeID + "&lastnode_id=" + userPreferences.GetLastNodeID() + "" );		
		}

		private void lblVisitWriteup_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			this.lblVisitWriteup.LinkVisited = true;
			System.Diagnostics.Process.Start( userPreferences.Server + "index.pl?node_id=" + writeupID + "&lastnode_id=" + userPreferences.GetLastNodeID() + "" );		
		}

		private void lblVisitHomenode_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			this.lblVisitHomenode.LinkVisited = true;
			System.Diagnostics.Process.Start( userPreferences.Server + "index.pl?node_id=" + authorID + "&lastnode_id=" + userPreferences.GetLastNodeID() + "" );		
		}

		/// <summary>
		/// Load happens after the window handle exists, so the refresher's BeginInvoke calls have a
		/// handle to post to.
		/// </summary>
		private void frmNewWriteups_Load(object sender, System.EventArgs e) {
			threadRefresher = new Thread( new ThreadStart(Refresher) );
			threadRefresher.Start();
		}
	}
}
