/*
 * Visits every result of a keyword search while naming one chosen node as the previous node, to
 * soft link that node to each result. Start_Click checks the two text boxes and runs Softlink on a
 * worker thread; pressing the button again aborts that thread. Softlink first fetches the chosen
 * node as XML to get its node_id and to confirm its type. It then downloads the search results
 * into the list box as "Title (id)". Last, it requests each listed id with the chosen node as
 * lastnode_id, pausing between requests. All requests go through Download, which shares one
 * WebClient that carries the user's cookie.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for frmSoftlinkASearch.
	/// </summary>
	public class frmSoftlinkASearch : Form
	{
		private Thread threadSoftLink;
		private UserPreferences userPreferences;
		/// <summary>
		/// One client is shared by every Download call. Its cookie header is set once in the
		/// constructor, so all requests carry the user's cookie.
		/// </summary>
		private WebClient webClient;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Button cmdStart;
		private System.Windows.Forms.ProgressBar pbarProgress;
		private System.Windows.Forms.ListBox cboResults;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmSoftlinkASearch(int i, ref UserPreferences p)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSoftlinkASearch));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cboResults = new System.Windows.Forms.ListBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.pbarProgress = new System.Windows.Forms.ProgressBar();
			this.cmdStart = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(384, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "Thanks for taking the time to read the About Box.  Here\'s a handy little extra fe" +
				"ature for you to soft link a writeup to all of the results of an E2 search.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(144, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Node Title to Soft Link:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(144, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Search Words to Soft Link:";
			// 
			// cboResults
			// 
			this.cboResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cboResults.Enabled = false;
			this.cboResults.Location = new System.Drawing.Point(184, 56);
			this.cboResults.Name = "cboResults";
			this.cboResults.Size = new System.Drawing.Size(208, 121);
			this.cboResults.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label4.Location = new System.Drawing.Point(184, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(208, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Search Results:";
			// 
			// txtTitle
			// 
			this.txtTitle.Location = new System.Drawing.Point(8, 64);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(160, 20);
			this.txtTitle.TabIndex = 2;
			this.txtTitle.Text = "";
			// 
			// txtSearch
			// 
			this.txtSearch.Location = new System.Drawing.Point(8, 112);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(160, 20);
			this.txtSearch.TabIndex = 4;
			this.txtSearch.Text = "";
			// 
			// pbarProgress
			// 
			this.pbarProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pbarProgress.Location = new System.Drawing.Point(8, 192);
			this.pbarProgress.Name = "pbarProgress";
			this.pbarProgress.Size = new System.Drawing.Size(384, 16);
			this.pbarProgress.TabIndex = 8;
			// 
			// cmdStart
			// 
			this.cmdStart.Location = new System.Drawing.Point(8, 144);
			this.cmdStart.Name = "cmdStart";
			this.cmdStart.Size = new System.Drawing.Size(160, 23);
			this.cmdStart.TabIndex = 5;
			this.cmdStart.Text = "Start";
			this.cmdStart.Click += new System.EventHandler(this.Start_Click);
			// 
			// frmSoftlinkASearch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 214);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdStart,
																		  this.pbarProgress,
																		  this.txtSearch,
																		  this.txtTitle,
																		  this.label4,
																		  this.cboResults,
																		  this.label3,
																		  this.label2,
																		  this.label1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(408, 248);
			this.Name = "frmSoftlinkASearch";
			this.Text = "Soft Link A Search";
			this.ResumeLayout(false);

		}
		#endregion

		private void Start_Click(object sender, System.EventArgs e)
		{
			// The button caption doubles as the run state: Softlink sets it to "Abort" while
			// running and back to "Start" when it finishes.
			if (cmdStart.Text == "Start")
			{
				if (txtTitle.Text == "")
				{
					MessageBox.Show("You must enter a Node Title to soft link!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if (txtSearch.Text == "")
				{
					MessageBox.Show("You must enter one or more words to search!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{					
					threadSoftLink = new Thread(new ThreadStart(Softlink));
					threadSoftLink.Start();
				}
			}
			else
			{
				// Aborting stops Softlink part way, so its own closing lines never run; the UI is
				// reset here instead.
				threadSoftLink.Abort();
				cmdStart.Text = "Start";
				pbarProgress.Value = pbarProgress.Maximum;
				this.Cursor = Cursors.Default;
			}
		}

		private void Softlink()
		{
			Regex regex;
			Match match;

			string nodeTitleToSoftlink = txtTitle.Text.Trim();
			string searchKeyword = txtSearch.Text.Trim();

			this.Cursor = Cursors.WaitCursor;
			this.cmdStart.Text = "Abort";
			pbarProgress.Value = 0;
			cboResults.Items.Clear();
			cboResults.Items.Add("Downloading \"" + nodeTitleToSoftlink + "\"...");

			StringBuilder rawHTML = new StringBuilder();
			NameValueCollection querystr = new NameValueCollection();
			
			// 1.) Find the type and node_id of the node we want to soft link.
			querystr.Add("node", nodeTitleToSoftlink);
			// This parameter asks the server for the node as XML, which the regex below parses.
			querystr.Add("displaytype", "xmltrue");
			rawHTML = Download(userPreferences.Server + "index.pl", querystr);
			querystr.Clear();

			cboResults.Items.Add("Getting node_id and determining node type...");

			// Matches the first node element's node_id (group 1) and the text of the type element
			// after it (group 2).
			regex = new Regex("<node[\\s\\S]+?node_id=\"([0-9]+?)\"[\\s\\S]+?<type[\\s\\S]*?>([\\s\\S]+?)</type>", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			match = regex.Match(rawHTML.ToString());
			
			string lastNodeID;

			if (match.Success)
			{
				lastNodeID = match.Groups[1].ToString();
				// The type is upper-cased before comparing, so "e2node" in any letter case passes.
				// Any other type stops the run before any node is visited.
				if (match.Groups[2].ToString().ToUpper() != "E2NODE")
				{
					MessageBox.Show("The node \"" + nodeTitleToSoftlink + "\" is not a valid node type to soft link (" + match.Groups[2].ToString() + ")", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					cboResults.Items.Add("Invalid node type.  Quitting.");
					return;
				}
			}
			else
			{
				MessageBox.Show("Information required to soft link the node \"" + nodeTitleToSoftlink + "\" could not be determined.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				cboResults.Items.Add("Unable to continue.  Quitting.");
				return;
			}
			
			// 2.) Loop through the results of the search and populate the list
			cboResults.Items.Add("Downloading search page...");
			querystr.Add("node", "E2 XML Search Interface");
			querystr.Add("typerestrict", "e2node");
			querystr.Add("keywords", searchKeyword);
			rawHTML = Download(userPreferences.Server + "index.pl", querystr);

			// Clear the list then start parsing the search results			
			cboResults.Items.Clear();
			int c = 0;

			regex = new Regex("<e2link[\\s\\S]+?node_id=\"([0-9]+?)\"[\\s\\S]*?>([\\s\\S]+?)</e2link>", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			match = regex.Match(rawHTML.ToString());
			
			while(match.Success)
			{
				// Each item is written as "Title (id)"; step 3 recovers the id from this text.
				cboResults.Items.Add(match.Groups[2].ToString() + " (" + match.Groups[1].ToString() + ")");
				c++;
				match = match.NextMatch();
			}

			// 3.) Visit every node in the list from the node we want to link
			pbarProgress.Maximum = c + 1;
			querystr.Clear();
			// lastnode_id stays fixed for the whole run; only node_id is replaced for each item.
			querystr.Add("lastnode_id", lastNodeID);
			querystr.Add("node_id", "0");
			
			for (int i = 0; i < cboResults.Items.Count; i++)
			{
				cboResults.SelectedIndex = i;
				string curnode = cboResults.Items[i].ToString();
				int x = curnode.LastIndexOf("(");
				// Takes the text between the last "(" and the final character. For "Foo (42)", the
				// length is 8 and x is 4, so Substring(5, 2) gives "42".
				string curnode_id = curnode.Substring(x + 1, curnode.Length - 2 - x); 
				querystr["node_id"] = curnode_id;
				Console.WriteLine(i + ".) [" + curnode + "] - [" + curnode_id + "]");
				for (int j = 0; j < querystr.Count; j++)
				{
					Console.WriteLine("   " + j + ".) [" + querystr.GetKey(j) + "] - [" + querystr[j].ToString() + "]");
				}
				// The response is discarded; only the request itself matters here.
				Download(userPreferences.Server + "index.pl", querystr);
				pbarProgress.Value = pbarProgress.Value + 1;
				// The pause between visits comes from the user's preferences.
				Thread.Sleep(userPreferences.SoftLinkSleepTime);
			}
			pbarProgress.Value = pbarProgress.Maximum;

			cboResults.Items.Add("Complete");
			// This selects the "Complete" item. After c results the selection is at c - 1, so it
			// moves to c; with no results the index goes from -1 to 0.
			cboResults.SelectedIndex = cboResults.SelectedIndex + 1;

			this.cmdStart.Text = "Start";
			this.Cursor = Cursors.Default;
		}

		private StringBuilder Download(string url, NameValueCollection queryStr)
		{
			// Assigning the collection makes it the client's query string. Softlink reuses one
			// collection and clears or overwrites it between steps, so a stale key would be sent
			// along.
			webClient.QueryString = queryStr;
			byte[] pageData;
			
			try
			{
				pageData = webClient.DownloadData(url);
			}
			catch(WebException webEx)
			{
				pageData = new byte[0];
				// A failed download shows a message box on the worker thread and returns empty
				// text. The regexes then find nothing, so step 1 quits and step 2 lists no
				// results.
				MessageBox.Show("Error #1: Could not download node\n\nDetails: " + webEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				// Closed-connection errors are not logged; all others are logged under tag "SL",
				// code "2".
				if (webEx.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("SL", "2", webEx.Message + "\r\n" + webEx.StackTrace);
			}			

			StringBuilder xmlPage = new StringBuilder(System.Text.Encoding.ASCII.GetString(pageData));
			return xmlPage;
		}
	}
}
