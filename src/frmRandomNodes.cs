/*
 * Shows a grid of random nodes fetched from the server and lets the user open one in a browser.
 * When the form loads, a worker thread refreshes once after 100 ms and then every 15 minutes, and
 * the Refresh button starts another refresh on its own thread. Each refresh downloads the ticker
 * text into the shared XMLContent field on the worker thread. It then queues ParseContent onto the
 * UI thread, where regexes turn that text into a heading and grid rows. Selecting a row fills the
 * link label and nodeID, and clicking the link opens that node's URL.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for frmRandomNodes.
	/// </summary>
	public class frmRandomNodes : Form
	{
		private UserPreferences userPreferences;
		/// <summary>
		/// Node id of the grid row selected last. It stays "0" until a cell is selected and is sent
		/// as node_id when the link is clicked.
		/// </summary>
		string nodeID = "0";
		private int ID;
		/// <summary>
		/// Written by RefreshContent on a worker thread and read by ParseContent on the UI thread,
		/// so it has to be assigned before ParseContent is queued.
		/// </summary>
		private StringBuilder XMLContent;
		
		private Thread threadRefresher;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button cmdRefresh;
		private System.Windows.Forms.Label lblWit;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel lblNode;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmRandomNodes(int i, ref UserPreferences p)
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
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.cmdRefresh = new System.Windows.Forms.Button();
			this.lblWit = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblNode = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(8, 24);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.PreferredColumnWidth = 200;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.Size = new System.Drawing.Size(416, 192);
			this.dataGrid1.TabIndex = 5;
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged_1);
			// 
			// cmdRefresh
			// 
			this.cmdRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdRefresh.Location = new System.Drawing.Point(432, 24);
			this.cmdRefresh.Name = "cmdRefresh";
			this.cmdRefresh.TabIndex = 2;
			this.cmdRefresh.Text = "Refresh";
			this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
			// 
			// lblWit
			// 
			this.lblWit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblWit.Location = new System.Drawing.Point(8, 8);
			this.lblWit.Name = "lblWit";
			this.lblWit.Size = new System.Drawing.Size(496, 16);
			this.lblWit.TabIndex = 0;
			this.lblWit.Text = "Random Nodes";
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.Location = new System.Drawing.Point(8, 224);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Visit:";
			// 
			// lblNode
			// 
			this.lblNode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblNode.Location = new System.Drawing.Point(40, 224);
			this.lblNode.Name = "lblNode";
			this.lblNode.Size = new System.Drawing.Size(464, 16);
			this.lblNode.TabIndex = 4;
			this.lblNode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblNode_LinkClicked);
			// 
			// frmRandomNodes
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 246);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblNode,
																		  this.label2,
																		  this.lblWit,
																		  this.cmdRefresh,
																		  this.dataGrid1});
			this.Name = "frmRandomNodes";
			this.Text = "Random Nodes";
			this.Load += new System.EventHandler(this.frmRandomNodes_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmRandomNodes_Load(object sender, System.EventArgs e)
		{
			// This thread's loop has no exit condition, so it keeps refreshing for as long as the
			// thread runs.
			threadRefresher = new Thread(new ThreadStart(Refresher));
			threadRefresher.Start();
		}

		private void cmdRefresh_Click(object sender, System.EventArgs e)
		{
			// Each click gets a new thread so the download does not block the UI; two quick clicks
			// can run two refreshes at once.
			Thread threadRefreshClick = new Thread(new ThreadStart(RefreshContent));
			threadRefreshClick.Start();
		}

		private void Refresher()
		{
			Thread.Sleep(100);

			while (true)
			{
				RefreshContent();
				// 900000 ms is 15 minutes between automatic refreshes.
				Thread.Sleep(900000);
			}
		}

		private void RefreshContent()
		{
			// Change cursor to wait cursor
			this.Cursor = Cursors.WaitCursor;
			Thread.Sleep(1);

			NameValueCollection querystr = new NameValueCollection();
			querystr.Add("node", "Random Nodes XML Ticker");
			
			XMLContent = this.Download(userPreferences.Server + "index.pl", querystr);

			try
			{
				MethodInvoker d = new MethodInvoker(this.ParseContent);
				// BeginInvoke runs ParseContent on the UI thread, which owns the grid and labels.
				// Any exception from queuing it, for example when the form has no window handle,
				// is swallowed.
				this.BeginInvoke(d);
			}
			catch(Exception) {}

			// Change cursor back to default
			this.Cursor = Cursors.Default;
		}

		private StringBuilder Download(string url, NameValueCollection queryStr)
		{
			WebClient webClient = new WebClient();
			webClient.QueryString = queryStr;
			byte[] pageData;

			try 
			{ 
				pageData = webClient.DownloadData(url); 
			}
			catch (WebException wex) 
			{ 
				// A failed download yields empty text, so ParseContent finds no rows and the
				// caption reads "0 Random Nodes".
				pageData = new byte[0]; 

				// Errors whose message mentions a closed connection are skipped; all others are
				// logged under tag "RD", code "1".
				if (wex.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("RD", "1", wex.Message + "\r\n" + wex.StackTrace);
				
			}

			// ASCII decoding turns every byte above 0x7F into '?', so non-ASCII titles show with
			// question marks.
			StringBuilder xmlPage = new StringBuilder(System.Text.Encoding.ASCII.GetString(pageData));
			return xmlPage;
		}

		private void ParseContent()
		{
			// A new DataSet is built on every call, so rebinding replaces the previous rows rather
			// than adding to them.
			DataSet ds = new DataSet("New Writeups");
			
			DataTable table = new System.Data.DataTable("NewWriteups");
			table.Columns.Add("Title", typeof(System.String));
			table.Columns.Add("NodeID", typeof(System.String));
			ds.Tables.Add(table);

			Regex regex;
			Match match;

			DataRow row = null;

			int rows = 0;

			// Use the ticker's wit text as the heading, if there is one.
			regex = new Regex("<wit[\\s\\S]*?>([\\s\\S]*?)</wit>", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			match = regex.Match(XMLContent.ToString());

			if (match.Success)
				lblWit.Text = match.Groups[1].ToString();
			else
				lblWit.Text = "Random Nodes";

			// Each node is an <e2link node_id="...">title</e2link> element.
			regex = new Regex("<e2link[\\s\\S]node_id=\"([0-9]*?)\"[\\s\\S]*?>([\\s\\S]*?)</e2link>", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			match = regex.Match(XMLContent.ToString());

			while(match.Success)
			{
				rows++;
				row = table.NewRow();

				row["Title"] = match.Groups[2].ToString();
				row["NodeID"] = match.Groups[1].ToString();

				table.Rows.Add(row);

				match = match.NextMatch();
			}

			object[] args = new object[2];
			args[0] = ds;
			args[1] = "NewWriteups";
			
			dataGrid1.SetDataBinding((object)ds, "NewWriteups");
			dataGrid1.CaptionText = rows + " Random Nodes";
		}

		private void dataGrid1_CurrentCellChanged_1(object sender, System.EventArgs e)
		{
			// Column 1 is NodeID and column 0 is Title, matching the order the columns are added
			// in ParseContent.
			nodeID = dataGrid1[dataGrid1.CurrentCell.RowNumber,1].ToString();
			lblNode.LinkVisited = false;
			lblNode.Text = dataGrid1[dataGrid1.CurrentCell.RowNumber,0].ToString();
		}

		private void lblNode_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblNode.LinkVisited = true;
			Random randomClass = new Random();
			// Process.Start hands the URL to the system's default handler. The URL also carries
			// lastnode_id from the preferences.
			Process.Start(userPreferences.Server + "index.pl?node_id=" + nodeID + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

	}
}
