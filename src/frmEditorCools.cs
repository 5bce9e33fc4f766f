/*
 * Shows a grid of recent editor-endorsed writeups fetched as XML from the configured server. On
 * load a background thread calls RefreshContent after a short pause and then every five minutes,
 * and the Refresh button starts another one-off thread. RefreshContent downloads the ticker into
 * the shared XMLContent field, then queues ParseContent on the UI thread, which turns regex
 * matches into a DataTable bound to the grid. Selecting a cell copies that row's ids into fields
 * the two link labels use to open pages in the default browser.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace E2LinkAndLogger
{
	public class frmEditorCools : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cmdRefresh;
		private System.Windows.Forms.NumericUpDown numWriteups;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.LinkLabel lblNode;
		private System.Windows.Forms.LinkLabel lblEndorsedBy;
		private System.Windows.Forms.DataGrid gridEditorCools;
		private string nodeID;
		private string endorserID;
		private UserPreferences userPreferences;
		private int ID;
		private System.Text.StringBuilder XMLContent;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// p supplies the Server prefix and GetLastNodeID used by every request and link.
		/// </summary>
		public frmEditorCools(int i, ref UserPreferences p)
		{
			InitializeComponent();
			ID = i;
			userPreferences = p;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.gridEditorCools = new System.Windows.Forms.DataGrid();
			this.label1 = new System.Windows.Forms.Label();
			this.cmdRefresh = new System.Windows.Forms.Button();
			this.numWriteups = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblNode = new System.Windows.Forms.LinkLabel();
			this.lblEndorsedBy = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.gridEditorCools)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numWriteups)).BeginInit();
			this.SuspendLayout();
			// 
			// gridEditorCools
			// 
			this.gridEditorCools.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.gridEditorCools.DataMember = "";
			this.gridEditorCools.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridEditorCools.Location = new System.Drawing.Point(8, 8);
			this.gridEditorCools.Name = "gridEditorCools";
			this.gridEditorCools.PreferredColumnWidth = 150;
			this.gridEditorCools.ReadOnly = true;
			this.gridEditorCools.Size = new System.Drawing.Size(368, 192);
			this.gridEditorCools.TabIndex = 8;
			this.gridEditorCools.CurrentCellChanged += new System.EventHandler(this.gridEditorCools_CurrentCellChanged);
			// 
			// label1
			// 
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.label1.Location = new System.Drawing.Point(384, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Writeups to Display";
			// 
			// cmdRefresh
			// 
			this.cmdRefresh.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdRefresh.Location = new System.Drawing.Point(384, 56);
			this.cmdRefresh.Name = "cmdRefresh";
			this.cmdRefresh.Size = new System.Drawing.Size(104, 23);
			this.cmdRefresh.TabIndex = 3;
			this.cmdRefresh.Text = "Refresh";
			this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
			// 
			// numWriteups
			// 
			this.numWriteups.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.numWriteups.Location = new System.Drawing.Point(384, 24);
			this.numWriteups.Maximum = new System.Decimal(new int[] {
																		50,
																		0,
																		0,
																		0});
			this.numWriteups.Minimum = new System.Decimal(new int[] {
																		1,
																		0,
																		0,
																		0});
			this.numWriteups.Name = "numWriteups";
			this.numWriteups.Size = new System.Drawing.Size(40, 20);
			this.numWriteups.TabIndex = 2;
			this.numWriteups.Value = new System.Decimal(new int[] {
																	  50,
																	  0,
																	  0,
																	  0});
			// 
			// label2
			// 
			this.label2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label2.Location = new System.Drawing.Point(8, 224);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Endorsed By:";
			// 
			// label3
			// 
			this.label3.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label3.Location = new System.Drawing.Point(8, 208);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Node:";
			// 
			// lblNode
			// 
			this.lblNode.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblNode.Location = new System.Drawing.Point(80, 208);
			this.lblNode.Name = "lblNode";
			this.lblNode.Size = new System.Drawing.Size(408, 16);
			this.lblNode.TabIndex = 5;
			this.lblNode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblNode_LinkClicked);
			// 
			// lblEndorsedBy
			// 
			this.lblEndorsedBy.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblEndorsedBy.Location = new System.Drawing.Point(80, 224);
			this.lblEndorsedBy.Name = "lblEndorsedBy";
			this.lblEndorsedBy.Size = new System.Drawing.Size(408, 16);
			this.lblEndorsedBy.TabIndex = 7;
			this.lblEndorsedBy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblEndorsedBy_LinkClicked);
			// 
			// frmEditorCools
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 246);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblEndorsedBy,
																		  this.lblNode,
																		  this.label3,
																		  this.label2,
																		  this.numWriteups,
																		  this.cmdRefresh,
																		  this.label1,
																		  this.gridEditorCools});
			this.Name = "frmEditorCools";
			this.Text = "Editor Cools";
			this.Load += new System.EventHandler(this.frmEditorCools_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridEditorCools)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numWriteups)).EndInit();
			this.ResumeLayout(false);

		}

		private void frmEditorCools_Load(object sender, System.EventArgs e)
		{
			System.Threading.Thread thrTheThread = new System.Threading.Thread(new System.Threading.ThreadStart(Refresher));
			thrTheThread.Start();		
		}

		private void Refresher()
		{
			// Waits 100 ms before the first fetch, then refreshes every 300000 ms, which is five
			// minutes.
			System.Threading.Thread.Sleep(100);
			while(true)
			{
				RefreshContent();
				System.Threading.Thread.Sleep(300000);
			}
		}

		/// <summary>
		/// Sends queryStr as the URL query string and decodes the reply as ASCII, so any non-ASCII
		/// byte becomes '?'.
		/// </summary>
		private System.Text.StringBuilder Download(	string url,
												  	System.Collections.Specialized.NameValueCollection queryStr)
		{
			System.Net.WebClient wcClient = new System.Net.WebClient();
			wcClient.QueryString = queryStr;

			byte[] brtReceived;

			try
			{
				brtReceived = wcClient.DownloadData(url);
			}
			catch(System.Net.WebException we)
			{
				// On a WebException the result is an empty builder, so ParseContent finds no
				// matches and binds an empty table; errors whose message contains the
				// closed-connection text are not logged.
				brtReceived = new byte[0];
				if(we.Message.IndexOf("underlying connection was closed")==-1)
					frmParent.LogErrors("NW", "1", we.Message + "\r\n" + we.StackTrace );
			}

			System.Text.StringBuilder sbReceived = new System.Text.StringBuilder(System.Text.Encoding.ASCII.GetString(brtReceived));
			return sbReceived;
		}

		private void ParseContent()
		{
			System.Data.DataSet NewWriteups = new System.Data.DataSet("New Writeups");

			System.Data.DataTable table = new System.Data.DataTable("NewWriteups");
			table.Columns.Add("Title", typeof(String));
			table.Columns.Add("Endorsed By", typeof(String));
			table.Columns.Add("NodeID", typeof(String));
			table.Columns.Add("EditorID", typeof(String));

			NewWriteups.Tables.Add(table);
        
			System.Text.RegularExpressions.Regex r;
			System.Text.RegularExpressions.Match m;
			System.Data.DataRow theRow = null;
			int count = 0;

			// Groups are 1 the endorser's node_id, 2 the endorser's name, 3 the writeup's node_id
			// and 4 its title. For example, an edselection holding endorsed node_id="12" with text
			// X and e2link node_id="34" with text Foo gives the row Foo, X, 34, 12.
			r = new System.Text.RegularExpressions.Regex("<edselection[\\s\\S]*?>[\\s\\S]*?<endorsed[\\s\\S]*?node_id=\"([0-9]+?)\"[\\s\\S]*?>([\\s\\S]*?)</endorsed>[\\s\\S]*?<e2link[\\s\\S]*?node_id=\"([0-9]+?)\"[\\s\\S]*?>([\\s\\S]*?)</e2link>[\\s\\S]*?</edselection>",
			                                             System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			for (m = r.Match(XMLContent.ToString()); m.Success; m = m.NextMatch()) 
			{
				count++;
				theRow = table.NewRow();
				theRow["Title"] = m.Groups[4].ToString();
				theRow["Endorsed By"] = m.Groups[2].ToString();
				theRow["NodeID"] = m.Groups[3].ToString();
				theRow["EditorID"] = m.Groups[1].ToString();
				table.Rows.Add(theRow);
			}

			// Each call binds a fresh DataSet, replacing the previous rows; the caption shows the
			// number of matches, which can be lower than the requested count.
			gridEditorCools.SetDataBinding(NewWriteups, "NewWriteups");
			gridEditorCools.CaptionText = "Top " + count + " Most Recent Editor Cools";
		}

		private void cmdRefresh_Click(object sender, System.EventArgs e)
		{
			System.Threading.Thread thrTheThread = new System.Threading.Thread(new System.Threading.ThreadStart(RefreshContent));
			thrTheThread.Start();
		}

		private void RefreshContent()
		{
			this.Cursor = Cursors.WaitCursor;
			System.Collections.Specialized.NameValueCollection qsNameTitle = new System.Collections.Specialized.NameValueCollection();
			qsNameTitle.Add("node", "Editor Cools XML Ticker");
			// numWriteups allows 1 to 50 and starts at 50.
			qsNameTitle.Add("count", numWriteups.Value.ToString());

			XMLContent = Download(userPreferences.Server + "index.pl", qsNameTitle);

			try
			{
				// ParseContent updates grid controls, so it is marshalled to the UI thread;
				// BeginInvoke queues it and returns without waiting.
				System.Windows.Forms.MethodInvoker mi = new System.Windows.Forms.MethodInvoker(ParseContent);		
				this.BeginInvoke(mi);
			}
			catch(Exception)
			{
			}

			this.Cursor = Cursors.Default;
		}

		private void gridEditorCools_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// Column indexes follow the order ParseContent adds them: 0 Title, 1 Endorsed By, 2
			// NodeID, 3 EditorID, so reordering those columns changes what these lines read.
			nodeID = gridEditorCools[gridEditorCools.CurrentCell.RowNumber, 2].ToString();
			endorserID = gridEditorCools[gridEditorCools.CurrentCell.RowNumber, 3].ToString();
			// Resets the visited look so the links for the newly selected row appear unvisited.
			lblNode.LinkVisited = false;
			lblEndorsedBy.LinkVisited = false;
			lblNode.Text = gridEditorCools[gridEditorCools.CurrentCell.RowNumber, 0].ToString();
			lblEndorsedBy.Text = gridEditorCools[gridEditorCools.CurrentCell.RowNumber, 1].ToString();
		}

		private void lblNode_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Set the appearance of the link label to indicate that the 
			// link has been visited. 
			lblNode.LinkVisited = true;
			// Opens the selected writeup's page by node_id, passing the last node id as
			// lastnode_id.
			System.Diagnostics.Process.Start(	userPreferences.Server + "index.pl?node_id=" + nodeID +
												"&lastnode_id=" + userPreferences.GetLastNodeID() +
												"");
		}

		private void lblEndorsedBy_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblEndorsedBy.LinkVisited = true;
			// Opens the endorser's page using the EditorID stored from the selected row.
			System.Diagnostics.Process.Start(	userPreferences.Server + "index.pl?node_id=" + endorserID +
												"&lastnode_id=" + userPreferences.GetLastNodeID() +
												"");
		}
	}
}
