/*
 * Soft-links one node to a list of others by requesting each target page with the source as the
 * referring node. Start_Click runs Softlink on a worker thread. Softlink resolves every title
 * through GetNodeID, keeps only e2node results, then requests each target in turn, pausing between
 * requests. Every request goes through Download, which reuses one WebClient carrying the user's
 * cookie. The Start button's caption doubles as run state: "Start" begins a run and "Abort"
 * cancels the running thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for frmSoftlinker.
	/// </summary>
	public class frmSoftlinker : Form
	{
		private Thread threadSoftLink;
		private UserPreferences userPreferences;
		/// <summary>
		/// A single client is used for every request, so the Cookie header set in the constructor
		/// goes with each download.
		/// </summary>
		private WebClient webClient;
		private int ID;

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtLinkTo;
		private System.Windows.Forms.Button cmdStart;
		private System.Windows.Forms.ProgressBar pbarProgress;
		private System.Windows.Forms.ListBox cboResults;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmSoftlinker(int i, ref UserPreferences p)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ID = i;
			userPreferences = p;
			webClient = new WebClient();
			webClient.Headers["Cookie"] = userPreferences.Cookie;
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
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cboResults = new System.Windows.Forms.ListBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.txtLinkTo = new System.Windows.Forms.TextBox();
			this.pbarProgress = new System.Windows.Forms.ProgressBar();
			this.cmdStart = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Node Title to Link From:";
			// 
			// txtTitle
			// 
			this.txtTitle.Location = new System.Drawing.Point(8, 24);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(160, 20);
			this.txtTitle.TabIndex = 1;
			this.txtTitle.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Node Titles to Link To (one a line):";
			// 
			// txtLinkTo
			// 
			this.txtLinkTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.txtLinkTo.Location = new System.Drawing.Point(8, 72);
			this.txtLinkTo.Multiline = true;
			this.txtLinkTo.Name = "txtLinkTo";
			this.txtLinkTo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLinkTo.Size = new System.Drawing.Size(160, 120);
			this.txtLinkTo.TabIndex = 3;
			this.txtLinkTo.Text = "";
			// 
			// cmdStart
			// 
			this.cmdStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdStart.Location = new System.Drawing.Point(8, 200);
			this.cmdStart.Name = "cmdStart";
			this.cmdStart.Size = new System.Drawing.Size(160, 23);
			this.cmdStart.TabIndex = 4;
			this.cmdStart.Text = "Start";
			this.cmdStart.Click += new System.EventHandler(this.Start_Click);
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label4.Location = new System.Drawing.Point(184, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(208, 16);
			this.label4.TabIndex = 5;
			this.label4.Text = "Results:";
			// 
			// cboResults
			// 
			this.cboResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cboResults.Enabled = false;
			this.cboResults.Location = new System.Drawing.Point(184, 24);
			this.cboResults.Name = "cboResults";
			this.cboResults.Size = new System.Drawing.Size(208, 199);
			this.cboResults.TabIndex = 6;
			// 
			// pbarProgress
			// 
			this.pbarProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pbarProgress.Location = new System.Drawing.Point(8, 232);
			this.pbarProgress.Name = "pbarProgress";
			this.pbarProgress.Size = new System.Drawing.Size(384, 16);
			this.pbarProgress.TabIndex = 7;
			// 
			// frmSoftlinker
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 254);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdStart,
																		  this.pbarProgress,
																		  this.txtLinkTo,
																		  this.txtTitle,
																		  this.label4,
																		  this.cboResults,
																		  this.label3,
																		  this.label2});
			this.MinimumSize = new System.Drawing.Size(408, 288);
			this.Name = "frmSoftlinker";
			this.Text = "Soft Linker";
			this.ResumeLayout(false);

		}
		#endregion

		private void Start_Click(object sender, System.EventArgs e)
		{
			// Softlink sets the caption to "Abort" when it begins, so any other caption means a
			// run is under way.
			if (cmdStart.Text == "Start")
			{
				if (txtTitle.Text.Trim() == "")
				{
					MessageBox.Show("You must enter a Node Title to soft link from!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if (txtLinkTo.Text.Trim() == "")
				{
					MessageBox.Show("You must enter one or more Node Titles to soft link to!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					threadSoftLink = new Thread(new ThreadStart(Softlink));
					threadSoftLink.Start();
				}
			}
			else
			{
				// Abort stops the thread mid-run, so Softlink's own closing steps never run; the
				// bar and cursor are reset here instead.
				threadSoftLink.Abort();
				cmdStart.Text = "Start";
				pbarProgress.Value = pbarProgress.Maximum;
				this.Cursor = Cursors.Default;
			}
		}

		private void Softlink()
		{
			string nodeTitleToSoftlink = txtTitle.Text.Trim();
			ArrayList titles = new ArrayList();
			// TextBox lines end in "\r\n", so splitting on '\n' leaves a trailing '\r' that Trim
			// removes; blank lines are dropped.
			foreach (string title in txtLinkTo.Text.Split('\n'))
				if (title.Trim() != "")
					titles.Add(title.Trim());

			this.Cursor = Cursors.WaitCursor;
			this.cmdStart.Text = "Abort";
			pbarProgress.Value = 0;
			// There is one step per lookup and one per visit, so 3 titles give a maximum of 7. The
			// last bar update fills whatever skipped titles left unused.
			pbarProgress.Maximum = titles.Count * 2 + 1;
			cboResults.Items.Clear();

			// 1.) Find the node_id of the node to link from, then of each node to link to (e2nodes only)
			string lastNodeID = GetNodeID(nodeTitleToSoftlink);
			// Without the source id, no visit can name a referring node, so the run stops before
			// any target is looked up.
			if (lastNodeID == "")
			{
				cboResults.Items.Add("Unable to continue.  Quitting.");
				this.cmdStart.Text = "Start";
				this.Cursor = Cursors.Default;
				return;
			}
			// These are parallel lists: index i of nodeIDs pairs with index i of nodeTitles, and
			// failed lookups are left out of both.
			ArrayList nodeIDs = new ArrayList();
			ArrayList nodeTitles = new ArrayList();
			foreach (string title in titles)
			{
				string nodeID = GetNodeID(title);
				if (nodeID != "")
				{
					nodeIDs.Add(nodeID);
					nodeTitles.Add(title);
				}
				pbarProgress.Value = pbarProgress.Value + 1;
			}

			// 2.) Visit every node in the list, from the node to link or, when following soft links, from the node before it
			NameValueCollection querystr = new NameValueCollection();
			querystr.Add("lastnode_id", lastNodeID);
			querystr.Add("node_id", "0");
			// With source 100 and targets 200 and 300, the requests are (lastnode 100, node 200)
			// then (100, 300). When FollowSoftLinks is 1 the second request is (200, 300), which
			// chains each target to the one before it.
			for (int i = 0; i < nodeIDs.Count; i++)
			{
				querystr["node_id"] = nodeIDs[i].ToString();
				Download(userPreferences.Server + "index.pl", querystr);
				cboResults.Items.Add(nodeTitles[i] + " (" + nodeIDs[i] + ")");
				cboResults.SelectedIndex = cboResults.Items.Count - 1;
				if (userPreferences.FollowSoftLinks == 1)
					querystr["lastnode_id"] = nodeIDs[i].ToString();
				pbarProgress.Value = pbarProgress.Value + 1;
				Thread.Sleep(userPreferences.SoftLinkSleepTime);
			}
			pbarProgress.Value = pbarProgress.Maximum;

			cboResults.Items.Add("Complete");
			cboResults.SelectedIndex = cboResults.Items.Count - 1;

			this.cmdStart.Text = "Start";
			this.Cursor = Cursors.Default;
		}

		private string GetNodeID(string nodeTitle)
		{
			NameValueCollection querystr = new NameValueCollection();
			querystr.Add("node", nodeTitle);
			querystr.Add("displaytype", "xmltrue");
			StringBuilder rawHTML = Download(userPreferences.Server + "index.pl", querystr);

			// Group 1 is the first node_id attribute after a "<node" tag, and group 2 is the text
			// of the first <type> element after it.
			Regex regex = new Regex("<node[\\s\\S]+?node_id=\"([0-9]+?)\"[\\s\\S]+?<type[\\s\\S]*?>([\\s\\S]+?)</type>", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			Match match = regex.Match(rawHTML.ToString());
			// A failed download yields an empty page, so it lands here and is reported as not
			// found.
			if (!match.Success)
			{
				cboResults.Items.Add("\"" + nodeTitle + "\" was not found.  Skipped.");
				return "";
			}
			if (match.Groups[2].ToString().ToUpper() != "E2NODE")
			{
				cboResults.Items.Add("\"" + nodeTitle + "\" is not a valid node type to soft link (" + match.Groups[2].ToString() + ").  Skipped.");
				return "";
			}
			return match.Groups[1].ToString();
		}

		private StringBuilder Download(string url, NameValueCollection queryStr)
		{
			// The whole query string is replaced, so no parameter carries over from the previous
			// call.
			webClient.QueryString = queryStr;
			byte[] pageData;
			
			try
			{
				pageData = webClient.DownloadData(url);
			}
			catch(WebException webEx)
			{
				pageData = new byte[0];
				// WebExceptions whose message contains this text are dropped silently. Others are
				// passed to frmParent.LogErrors with their stack trace, and the caller gets an
				// empty page.
				if (webEx.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("SL", "2", webEx.Message + "\r\n" + webEx.StackTrace);
			}			

			// ASCII decoding turns any byte above 127 into '?'.
			StringBuilder xmlPage = new StringBuilder(System.Text.Encoding.ASCII.GetString(pageData));
			return xmlPage;
		}
	}
}
