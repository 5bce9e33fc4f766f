/*
 * Shows a window listing the user's node angels fetched from the configured server. On load or
 * when Refresh is clicked, a background thread downloads the ticker XML into the shared XMLContent
 * buffer. BeginInvoke then runs ParseContent on the UI thread, which fills the grid and the combo
 * box with "title (id)" entries. Choosing a grid row selects the matching combo entry. View starts
 * another thread that takes the id from the combo text, downloads that angel, and has
 * ParseContentText show its decoded body.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;


namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for frmNodeHeaven.
	/// </summary>
	public class frmNodeHeaven : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabList;
		private System.Windows.Forms.TabPage tabContent;
		private System.Windows.Forms.DataGrid gridNodeHeaven;
		private UserPreferences userPreferences;
		private int ID;
		private StringBuilder XMLContent;
		private string nodeID;

		private System.Windows.Forms.ComboBox cboAngel;
		private System.Windows.Forms.TextBox txtAngel;
		private System.Windows.Forms.Button cmdView;
		private System.Windows.Forms.LinkLabel lblRefresh;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// nodeID starts as "0"; the preferences object supplies the Server prefix and Cookie that
		/// Download sends.
		/// </summary>
		public frmNodeHeaven(int i, ref UserPreferences p)
		{
			InitializeComponent();
			nodeID = "0";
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
				if(components != null)
					components.Dispose();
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
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabList = new System.Windows.Forms.TabPage();
			this.lblRefresh = new System.Windows.Forms.LinkLabel();
			this.gridNodeHeaven = new System.Windows.Forms.DataGrid();
			this.tabContent = new System.Windows.Forms.TabPage();
			this.cmdView = new System.Windows.Forms.Button();
			this.txtAngel = new System.Windows.Forms.TextBox();
			this.cboAngel = new System.Windows.Forms.ComboBox();
			this.tabControl1.SuspendLayout();
			this.tabList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridNodeHeaven)).BeginInit();
			this.tabContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.tabList,
																					   this.tabContent});
			this.tabControl1.Location = new System.Drawing.Point(0, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(536, 284);
			this.tabControl1.TabIndex = 0;
			// 
			// tabList
			// 
			this.tabList.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.lblRefresh,
																				  this.gridNodeHeaven});
			this.tabList.Location = new System.Drawing.Point(4, 22);
			this.tabList.Name = "tabList";
			this.tabList.Size = new System.Drawing.Size(528, 258);
			this.tabList.TabIndex = 0;
			this.tabList.Text = "List";
			// 
			// lblRefresh
			// 
			this.lblRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblRefresh.Location = new System.Drawing.Point(8, 240);
			this.lblRefresh.Name = "lblRefresh";
			this.lblRefresh.Size = new System.Drawing.Size(512, 16);
			this.lblRefresh.TabIndex = 1;
			this.lblRefresh.TabStop = true;
			this.lblRefresh.Text = "Refresh";
			this.lblRefresh.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblRefresh.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblRefresh_LinkClicked);
			// 
			// gridNodeHeaven
			// 
			this.gridNodeHeaven.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.gridNodeHeaven.DataMember = "";
			this.gridNodeHeaven.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridNodeHeaven.Location = new System.Drawing.Point(8, 8);
			this.gridNodeHeaven.Name = "gridNodeHeaven";
			this.gridNodeHeaven.ReadOnly = true;
			this.gridNodeHeaven.Size = new System.Drawing.Size(512, 232);
			this.gridNodeHeaven.TabIndex = 0;
			this.gridNodeHeaven.CurrentCellChanged += new System.EventHandler(this.gridNodeHeaven_CurrentCellChanged);
			// 
			// tabContent
			// 
			this.tabContent.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.cmdView,
																					 this.txtAngel,
																					 this.cboAngel});
			this.tabContent.Location = new System.Drawing.Point(4, 22);
			this.tabContent.Name = "tabContent";
			this.tabContent.Size = new System.Drawing.Size(528, 258);
			this.tabContent.TabIndex = 1;
			this.tabContent.Text = "Content";
			// 
			// cmdView
			// 
			this.cmdView.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdView.Location = new System.Drawing.Point(472, 8);
			this.cmdView.Name = "cmdView";
			this.cmdView.Size = new System.Drawing.Size(48, 23);
			this.cmdView.TabIndex = 1;
			this.cmdView.Text = "View";
			this.cmdView.Click += new System.EventHandler(this.cmdView_Click);
			// 
			// txtAngel
			// 
			this.txtAngel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.txtAngel.Location = new System.Drawing.Point(8, 40);
			this.txtAngel.Multiline = true;
			this.txtAngel.Name = "txtAngel";
			this.txtAngel.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAngel.Size = new System.Drawing.Size(512, 212);
			this.txtAngel.TabIndex = 2;
			this.txtAngel.Text = "Select a node angel from the dropdown list above, then click view.";
			// 
			// cboAngel
			// 
			this.cboAngel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.cboAngel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboAngel.Location = new System.Drawing.Point(8, 8);
			this.cboAngel.Name = "cboAngel";
			this.cboAngel.Size = new System.Drawing.Size(456, 21);
			this.cboAngel.TabIndex = 0;
			// 
			// frmNodeHeaven
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(544, 294);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabControl1});
			this.Name = "frmNodeHeaven";
			this.Text = "Node Heaven";
			this.Load += new System.EventHandler(this.frmNodeHeaven_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabList.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridNodeHeaven)).EndInit();
			this.tabContent.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// Column 3 holds NodeID and column 0 holds Title, per the table built in ParseContent.
			nodeID = gridNodeHeaven[gridNodeHeaven.CurrentCell.RowNumber,3].ToString();
			cboAngel.SelectedItem = gridNodeHeaven[gridNodeHeaven.CurrentCell.RowNumber,0].ToString() + " (" + nodeID + ")";
		}

		private void frmNodeHeaven_Load(object sender, System.EventArgs e)
		{
			Thread t1;
			// The download runs off the UI thread so the form can appear without waiting on the
			// network.
			t1 = new Thread(new ThreadStart(RefreshContent));
			t1.Start();
		}

		private void ParseContent() 
		{
			DataSet dataSet = new DataSet("New Writeups");
			DataTable table = new DataTable("NewWriteups");

			// Column order matters: the grid handlers read index 0 as Title and index 3 as NodeID.
			table.Columns.Add("Title", typeof(string));
			table.Columns.Add("Reputation", typeof(string));
			table.Columns.Add("Create Time", typeof(string));
			table.Columns.Add("NodeID", typeof(string));

			dataSet.Tables.Add(table);

			Regex regEx;
			Match regMatch;
			DataRow dtr = null;
			int angelCount = 0;

			// Cleared before refilling so a Refresh does not duplicate entries.
			cboAngel.Items.Clear();
			// Attributes must appear in this order inside one element. For example, <nodeangel
			// node_id="12" title="Foo" reputation="-3" createtime="x">…</nodeangel> gives group 1
			// "12", group 2 "Foo", group 3 "-3" and group 4 "x".
			regEx = new Regex(@"<nodeangel[\s\S]*?node_id=""([0-9]*?)""[\s\S]*?title=""([\s\S]*?)""[\s\S]*?reputation=""([\-0-9]*?)""[\s\S]*?createtime=""([\s\S]*?)""[\s\S]*?</nodeangel>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			regMatch = regEx.Match(XMLContent.ToString());
			while(regMatch.Success) 
			{
				angelCount++;
				dtr = table.NewRow();
				dtr["Title"] = regMatch.Groups[2].ToString();
				dtr["Reputation"] = regMatch.Groups[3].ToString();
				dtr["Create Time"] = regMatch.Groups[4].ToString();
				dtr["NodeID"] = regMatch.Groups[1].ToString();
				table.Rows.Add(dtr);
				// The "Title (id)" format is parsed back by RefreshContentText and rebuilt by the
				// grid handler to select the item.
				cboAngel.Items.Add(regMatch.Groups[2].ToString() + " (" + regMatch.Groups[1].ToString() + ")");
				regMatch = regMatch.NextMatch();
			}
			gridNodeHeaven.SetDataBinding(dataSet, "NewWriteups");
			gridNodeHeaven.CaptionText = "Your " + angelCount + " Node Angels";
		}

		private StringBuilder Download(string url, NameValueCollection queryStr) 
		{
			// Query values are appended to the URL, and the stored cookie carries the user's
			// session.
			WebClient httpClient = new WebClient();
			httpClient.QueryString = queryStr;
			httpClient.Headers["Cookie"] = userPreferences.Cookie;
			byte[] temp;
			try 
			{
				temp = httpClient.DownloadData(url);
			} 
			catch(WebException w)
			{
				// A failed request yields an empty page, so the parsers find no matches. Messages
				// containing "underlying connection was closed" are not logged.
				temp = new byte[0];
				if(w.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("NW", "2", w.Message + "\r\n" + w.StackTrace);
			}
			// ASCII decoding turns any byte above 127 into '?'.
			StringBuilder PageContents = new StringBuilder(Encoding.ASCII.GetString(temp));
			return PageContents;
		}

		private void RefreshContent() 
		{
			this.Cursor = Cursors.WaitCursor;
			Thread.Sleep(1);
			NameValueCollection queryStr = new NameValueCollection();
			queryStr.Add("node", "Node Heaven XML Ticker");
			XMLContent = Download(userPreferences.Server + "index.pl", queryStr);
			try 
			{
				// Controls must be updated on the UI thread, so parsing is queued there with
				// BeginInvoke; any exception from queuing is ignored.
				MethodInvoker updater = new MethodInvoker(ParseContent);
				BeginInvoke(updater);
			} 
			catch(Exception) 
			{

			}
			this.Cursor = Cursors.Default;
		}

		private void lblRefresh_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Thread t1;
			t1 = new Thread(new ThreadStart(RefreshContent));
			t1.Start();
		}

		private void cmdView_Click(object sender, System.EventArgs e)
		{
			Thread t1;
			t1 = new Thread(new ThreadStart(RefreshContentText));
			t1.Start();
		}
		private void RefreshContentText() 
		{
			if((cboAngel.Text + "") != "")
			{
				string nodeIDValue = cboAngel.Text;
				int beginString = nodeIDValue.LastIndexOf("(");
                // Example: "Foo (12)" has length 8 and "(" at index 4, so Substring(5, 8-2-4)
                // gives "12". LastIndexOf keeps this working when the title itself contains
                // parentheses.
                nodeIDValue = nodeIDValue.Substring(beginString + 1, nodeIDValue.Length - 2 - beginString);
				NameValueCollection queryStr = new NameValueCollection();
				queryStr.Add("node", "Node Heaven XML Ticker");
				queryStr.Add("visitnode_id", nodeIDValue);
				queryStr.Add("links_noparse", "1");
				XMLContent = Download(userPreferences.Server + "index.pl", queryStr);
				try 
				{
					MethodInvoker updater = new MethodInvoker(ParseContentText);
					BeginInvoke(updater);
				} 
				catch(Exception) 
				{
					
				}
			}
			else
			{
				MessageBox.Show("You must select a node to view.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		
		private void ParseContentText() 
		{
			Regex regEx;
			Match regMatch;
			// Captures the inner text of the first nodeangel element. An empty download fails the
			// match and shows the error text.
			regEx = new Regex(@"<nodeangel[\s\S]*?>([\s\S]*?)</nodeangel>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			regMatch = regEx.Match(XMLContent.ToString());
			if(regMatch.Success) 
			{
				txtAngel.Text = HTMLDecode(regMatch.Groups[1].ToString());
			}
			else
			{
				txtAngel.Text = "Error:  Could not download the node angel you requested.";
			}
		}

		private string HTMLDecode(string encodedText) 
		{
			string retStr = encodedText;

			retStr = retStr.Replace("&lt;", "<");
			retStr = retStr.Replace("&gt;", ">");
			// &amp; is replaced last, so "&amp;lt;" becomes "&lt;" rather than "<", and each
			// entity is decoded only once.
			retStr = retStr.Replace("&amp;", "&");
			retStr = retStr.Replace("&quot;", "\"");

			return retStr.ToString();
		}

		private void gridNodeHeaven_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// Builds the same "Title (id)" text the combo holds, so selecting a row selects the
			// matching angel.
			cboAngel.SelectedItem = gridNodeHeaven[gridNodeHeaven.CurrentCell.RowNumber,0].ToString() + " (" + gridNodeHeaven[gridNodeHeaven.CurrentCell.RowNumber,3].ToString() + ")";
		}
		

	}
}
