/*
 * Builds a table of the user's own writeups and shows it in three views: a grid, ranked "home node
 * lists" and a "nodegel" strip. Loading the form or pressing Refresh starts a background thread
 * running RefreshContent. That thread downloads the XML ticker 50 writeups at a time and parses it
 * with a regex into a DataTable. It compares the rows with the latest stored session in a local
 * Access database and then stores the current session. It then hands the table to DrawContent on
 * the UI thread through BeginInvoke. The writeups and previousSession fields carry the results
 * from the worker thread to the drawing methods.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Tracks one's own writeups between sessions, and makes home node lists and the nodegel visualizer from them.
	/// </summary>
	public class frmNodeTracker : System.Windows.Forms.Form
	{
		private UserPreferences userPreferences;
		/// <summary>
		/// Stored from the constructor argument; nothing in this form reads it.
		/// </summary>
		private int ID;
		/// <summary>
		/// Replaced by a newly built table on each refresh; DrawContent, Sum and both text
		/// generators read it.
		/// </summary>
		private DataTable writeups;
		/// <summary>
		/// Date of the most recent stored session, or "" when the user has none, which makes the
		/// caption say "first session".
		/// </summary>
		private string previousSession;

		private System.Windows.Forms.Button cmdRefresh;
		private System.Windows.Forms.TabControl tabNodeTracker;
		private System.Windows.Forms.TabPage tabWriteups;
		private System.Windows.Forms.TabPage tabHomeNodeLists;
		private System.Windows.Forms.TabPage tabNodegel;
		private System.Windows.Forms.DataGrid gridNodeTracker;
		private System.Windows.Forms.TextBox txtHomeNodeLists;
		private System.Windows.Forms.TextBox txtNodegel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmNodeTracker(int i, ref UserPreferences p)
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
			this.cmdRefresh = new System.Windows.Forms.Button();
			this.tabNodeTracker = new System.Windows.Forms.TabControl();
			this.tabWriteups = new System.Windows.Forms.TabPage();
			this.tabHomeNodeLists = new System.Windows.Forms.TabPage();
			this.tabNodegel = new System.Windows.Forms.TabPage();
			this.gridNodeTracker = new System.Windows.Forms.DataGrid();
			this.txtHomeNodeLists = new System.Windows.Forms.TextBox();
			this.txtNodegel = new System.Windows.Forms.TextBox();
			this.tabNodeTracker.SuspendLayout();
			this.tabWriteups.SuspendLayout();
			this.tabHomeNodeLists.SuspendLayout();
			this.tabNodegel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridNodeTracker)).BeginInit();
			this.SuspendLayout();
			// 
			// cmdRefresh
			// 
			this.cmdRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdRefresh.Location = new System.Drawing.Point(480, 4);
			this.cmdRefresh.Name = "cmdRefresh";
			this.cmdRefresh.Size = new System.Drawing.Size(72, 23);
			this.cmdRefresh.TabIndex = 1;
			this.cmdRefresh.Text = "Refresh";
			this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
			// 
			// tabNodeTracker
			// 
			this.tabNodeTracker.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabNodeTracker.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.tabWriteups,
																						 this.tabHomeNodeLists,
																						 this.tabNodegel});
			this.tabNodeTracker.Location = new System.Drawing.Point(8, 8);
			this.tabNodeTracker.Name = "tabNodeTracker";
			this.tabNodeTracker.SelectedIndex = 0;
			this.tabNodeTracker.Size = new System.Drawing.Size(544, 320);
			this.tabNodeTracker.TabIndex = 0;
			// 
			// tabWriteups
			// 
			this.tabWriteups.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.gridNodeTracker});
			this.tabWriteups.Name = "tabWriteups";
			this.tabWriteups.Text = "Writeups";
			// 
			// gridNodeTracker
			// 
			this.gridNodeTracker.CaptionText = "Node Tracker";
			this.gridNodeTracker.DataMember = "";
			this.gridNodeTracker.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridNodeTracker.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridNodeTracker.Name = "gridNodeTracker";
			this.gridNodeTracker.ReadOnly = true;
			this.gridNodeTracker.TabIndex = 0;
			// 
			// tabHomeNodeLists
			// 
			this.tabHomeNodeLists.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.txtHomeNodeLists});
			this.tabHomeNodeLists.Name = "tabHomeNodeLists";
			this.tabHomeNodeLists.Text = "Home Node Lists";
			// 
			// txtHomeNodeLists
			// 
			this.txtHomeNodeLists.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtHomeNodeLists.Multiline = true;
			this.txtHomeNodeLists.Name = "txtHomeNodeLists";
			this.txtHomeNodeLists.ReadOnly = true;
			this.txtHomeNodeLists.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtHomeNodeLists.TabIndex = 0;
			this.txtHomeNodeLists.Text = "";
			// 
			// tabNodegel
			// 
			this.tabNodegel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.txtNodegel});
			this.tabNodegel.Name = "tabNodegel";
			this.tabNodegel.Text = "Nodegel Visualizer";
			// 
			// txtNodegel
			// 
			this.txtNodegel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtNodegel.Multiline = true;
			this.txtNodegel.Name = "txtNodegel";
			this.txtNodegel.ReadOnly = true;
			this.txtNodegel.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtNodegel.TabIndex = 0;
			this.txtNodegel.Text = "";
			// 
			// frmNodeTracker
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(560, 336);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdRefresh,
																		  this.tabNodeTracker});
			this.MinimumSize = new System.Drawing.Size(400, 240);
			this.Name = "frmNodeTracker";
			this.Text = "Node Tracker";
			this.Load += new System.EventHandler(this.frmNodeTracker_Load);
			this.tabNodeTracker.ResumeLayout(false);
			this.tabWriteups.ResumeLayout(false);
			this.tabHomeNodeLists.ResumeLayout(false);
			this.tabNodegel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridNodeTracker)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs RefreshContent on its own thread so the network and database work does not block
		/// the form while it opens.
		/// </summary>
		private void frmNodeTracker_Load(object sender, System.EventArgs e)
		{
			Thread t = new Thread(new ThreadStart(RefreshContent));
			t.Start();
		}

		/// <summary>
		/// Each click starts a separate worker thread, just as loading the form does.
		/// </summary>
		private void cmdRefresh_Click(object sender, System.EventArgs e)
		{
			Thread t = new Thread(new ThreadStart(RefreshContent));
			t.Start();
		}

		/// <summary>
		/// Sends the preference cookie with the request, encodes the collection as the URL query
		/// string, and decodes the reply as ASCII. A WebException yields an empty builder, so
		/// callers see a page with no matches. It is logged unless its message contains "underlying
		/// connection was closed".
		/// </summary>
		private StringBuilder Download(string url, NameValueCollection queryStr)
		{
			WebClient webClient = new WebClient();
			webClient.Headers["Cookie"] = userPreferences.Cookie;
			webClient.QueryString = queryStr;
			byte[] pageData;

			try
			{
				pageData = webClient.DownloadData(url);
			}
			catch (WebException wex)
			{
				pageData = new byte[0];
				if (wex.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("NT", "1", wex.Message + "\r\n" + wex.StackTrace);
			}

			return new StringBuilder(System.Text.Encoding.ASCII.GetString(pageData));
		}

		/// <summary>
		/// Runs on a worker thread in three steps: fetch and parse, compare with the last session,
		/// record this session. It then schedules DrawContent on the UI thread. The "+/-" columns
		/// are strings, filled in step 2; Votes and Goodness are derived from the parsed counts.
		/// </summary>
		private void RefreshContent()
		{
			this.Cursor = Cursors.WaitCursor;

			DataTable table = new DataTable("Writeups");
			table.Columns.Add("Title", typeof(string));
			table.Columns.Add("Type", typeof(string));
			table.Columns.Add("Reputation", typeof(int));
			table.Columns.Add("Rep +/-", typeof(string));
			table.Columns.Add("Upvotes", typeof(int));
			table.Columns.Add("Up +/-", typeof(string));
			table.Columns.Add("Downvotes", typeof(int));
			table.Columns.Add("Down +/-", typeof(string));
			table.Columns.Add("Cools", typeof(int));
			table.Columns.Add("C! +/-", typeof(string));
			table.Columns.Add("Votes", typeof(int));
			table.Columns.Add("Goodness", typeof(double));
			table.Columns.Add("Create Time", typeof(string));
			table.Columns.Add("NodeID", typeof(string));

			// 1.) Read all of the user's writeups, a page at a time
			Regex regex = new Regex(@"<wu[\s\S]*?createtime=""([\s\S]*?)""[\s\S]*?cools=""([0-9]*?)""[\s\S]*?wrtype=""([\s\S]*?)""[\s\S]*?reputation=""([\-0-9]+?)""[\s\S]*?upvotes=""([0-9]+?)""[\s\S]*?downvotes=""([0-9]+?)""[\s\S]*?>[\s\S]*?<e2link[\s\S]*?node_id=""([0-9]+?)""[\s\S]*?>[\s\S]*?</e2link>[\s\S]*?<parent[\s\S]*?>[\s\S]*?<e2link[\s\S]*?node_id=""([0-9]+?)""[\s\S]*?>([\s\S]*?)</e2link>[\s\S]*?</parent>[\s\S]*?</wu>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			// Paging stops when a page yields fewer than 50 matches. For example, 120 writeups
			// take pages of 50, 50 and 20, while exactly 100 take a third request that returns 0.
			// A failed download also returns 0 and ends the loop.
			int startat = 0;
			int pageCount = 50;
			while (pageCount == 50)
			{
				NameValueCollection queryStr = new NameValueCollection();
				queryStr.Add("node", "User Search XML Ticker II");
				queryStr.Add("searchuser", userPreferences.Username);
				queryStr.Add("sort", "creation");
				queryStr.Add("startat", startat.ToString());
				queryStr.Add("limit", "50");
				StringBuilder xml = Download(userPreferences.Server + "index.pl", queryStr);
				pageCount = 0;
				for (Match m = regex.Match(xml.ToString()); m.Success; m = m.NextMatch())
				{
					pageCount++;
					DataRow row = table.NewRow();
					// Group 9 is the parent node's link text, and only "&amp;" is unescaped. Group
					// 7 is the node_id of the writeup's own link, and group 4 allows a minus sign
					// for negative reputation.
					row["Title"] = m.Groups[9].ToString().Replace("&amp;", "&");
					row["Type"] = m.Groups[3].ToString();
					row["Reputation"] = Convert.ToInt32(m.Groups[4].ToString());
					row["Upvotes"] = Convert.ToInt32(m.Groups[5].ToString());
					row["Downvotes"] = Convert.ToInt32(m.Groups[6].ToString());
					row["Cools"] = Convert.ToInt32(m.Groups[2].ToString());
					row["Votes"] = (int)row["Upvotes"] + (int)row["Downvotes"];
					// Goodness is the percentage of votes that are upvotes. For example, 9 up and
					// 3 down give 12 votes and 75.0; a writeup with no votes gets 0.0 instead of a
					// division by zero.
					row["Goodness"] = (int)row["Votes"] == 0 ? 0.0 : (int)row["Upvotes"] * 100.0 / (int)row["Votes"];
					row["Create Time"] = m.Groups[1].ToString();
					row["NodeID"] = m.Groups[7].ToString();
					table.Rows.Add(row);
				}
				startat += 50;
			}

			try
			{
				// Opens the .mdb file in the process's current working directory, so its location
				// depends on where the program was started.
				OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");

				// 2.) Compare with the previous session
				OleDbCommand myCommand = new OleDbCommand("SELECT dateLogged FROM MySession WHERE username=? ORDER BY dateLogged DESC", myConnection);
				myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
				myCommand.Connection.Open();
				OleDbDataReader myReader = myCommand.ExecuteReader();
				previousSession = "";
				// Only the first row is needed, because the query sorts newest first.
				if (myReader.Read())
					previousSession = myReader["dateLogged"].ToString();
				myReader.Close();

				Hashtable previous = new Hashtable();
				// OleDb binds "?" placeholders by position, so the username is added once for each
				// placeholder.
				myCommand = new OleDbCommand("SELECT * FROM MyNode WHERE username=? AND dateLogged=(SELECT MAX(dateLogged) FROM MySession WHERE username=?)", myConnection);
				myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
				myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
				myReader = myCommand.ExecuteReader();
				while (myReader.Read())
					previous[myReader["nodeID"].ToString()] = new int[] {Convert.ToInt32(myReader["reputation"]), Convert.ToInt32(myReader["upvotes"]), Convert.ToInt32(myReader["downvotes"]), Convert.ToInt32(myReader["cools"])};
				myReader.Close();

				foreach (DataRow row in table.Rows)
				{
					// A Hashtable returns null for a missing key, which marks writeups that were
					// not in the previous session as "new".
					int[] before = (int[])previous[row["NodeID"].ToString()];
					row["Rep +/-"] = before == null ? "new" : Change((int)row["Reputation"] - before[0]);
					row["Up +/-"] = before == null ? "new" : Change((int)row["Upvotes"] - before[1]);
					row["Down +/-"] = before == null ? "new" : Change((int)row["Downvotes"] - before[2]);
					row["C! +/-"] = before == null ? "new" : Change((int)row["Cools"] - before[3]);
				}

				// 3.) Record this session
				DateTime now = DateTime.Now;
				// The comparison must run before these inserts, or the MAX(dateLogged) subquery
				// would pick this new session and every difference would be zero.
				myCommand = new OleDbCommand("INSERT INTO MySession (username, dateLogged) VALUES (?, ?)", myConnection);
				myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
				myCommand.Parameters.Add("@dateLogged", OleDbType.Date).Value = now;
				myCommand.ExecuteNonQuery();
				foreach (DataRow row in table.Rows)
				{
					myCommand = new OleDbCommand("INSERT INTO MyNode (username, dateLogged, nodeID, title, writeupType, createTime, reputation, upvotes, downvotes, cools) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", myConnection);
					myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
					// Uses the same timestamp as the session row so that the next refresh's
					// MAX(dateLogged) subquery matches these node rows.
					myCommand.Parameters.Add("@dateLogged", OleDbType.Date).Value = now;
					myCommand.Parameters.AddWithValue("@nodeID", row["NodeID"]);
					myCommand.Parameters.AddWithValue("@title", row["Title"]);
					myCommand.Parameters.AddWithValue("@writeupType", row["Type"]);
					myCommand.Parameters.AddWithValue("@createTime", row["Create Time"]);
					myCommand.Parameters.AddWithValue("@reputation", row["Reputation"]);
					myCommand.Parameters.AddWithValue("@upvotes", row["Upvotes"]);
					myCommand.Parameters.AddWithValue("@downvotes", row["Downvotes"]);
					myCommand.Parameters.AddWithValue("@cools", row["Cools"]);
					myCommand.ExecuteNonQuery();
				}
				myConnection.Close();
			}
			catch (OleDbException oleEx)
			{
				// After a database error the table is still shown, but any "+/-" cells not yet
				// filled stay empty.
				frmParent.LogErrors("NT", "392", oleEx.Message + "\r\n" + oleEx.StackTrace);
			}

			writeups = table;
			try
			{
				MethodInvoker drawNodeTracker = new MethodInvoker(this.DrawContent);
				// BeginInvoke runs DrawContent on the UI thread that owns the controls. An
				// exception here, such as the form no longer having a window handle, is swallowed
				// and nothing is drawn.
				this.BeginInvoke(drawNodeTracker);
			}
			catch (Exception)
			{
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Formats a difference for the "+/-" columns: 3 gives "+3", -2 gives "-2" and 0 gives an
		/// empty string.
		/// </summary>
		private string Change(int difference)
		{
			if (difference > 0)
				return "+" + difference;
			else if (difference < 0)
				return difference.ToString();
			else
				return "";
		}

		private int Sum(string column)
		{
			// Compute returns DBNull when there are no rows, which is reported as 0. The column
			// name is pasted into the expression unbracketed, so it only works for names without
			// spaces.
			object total = writeups.Compute("Sum(" + column + ")", "");
			return total == DBNull.Value ? 0 : Convert.ToInt32(total);
		}

		/// <summary>
		/// A DataTable can belong to only one DataSet, so this relies on each refresh supplying a
		/// newly built table. The grid is bound by the table name "Writeups" given in
		/// RefreshContent.
		/// </summary>
		private void DrawContent()
		{
			DataSet dataSet = new DataSet("Node Tracker");
			dataSet.Tables.Add(writeups);
			gridNodeTracker.SetDataBinding(dataSet, "Writeups");
			gridNodeTracker.CaptionText = writeups.Rows.Count + " Writeups, " + Sum("Cools") + " C!s, Reputation " + Sum("Reputation") + ", " + Sum("Upvotes") + " Upvotes, " + Sum("Downvotes") + " Downvotes" +
				(previousSession == "" ? " (first session)" : " (since " + previousSession + ")");
			txtHomeNodeLists.Text = GetHomeNodeLists();
			txtNodegel.Text = GetNodegelVisualizer();
		}

		/// <summary>
		/// Each comma-separated preference entry is a "1" or "0" flag followed by a list name. Only
		/// entries flagged "1" are rendered, as HTML with titles in square brackets. A name the
		/// switch does not know keeps the default ranking: reputation, highest first, with no
		/// filter.
		/// </summary>
		private string GetHomeNodeLists()
		{
			StringBuilder lists = new StringBuilder();
			foreach (string list in userPreferences.HomeNodeLists.Split(','))
			{
				if (list.Length < 2 || list.Substring(0, 1) != "1")
					continue;
				string name = list.Substring(1);
				lists.Append("<b>" + name + "</b><br>\r\n");
				string column = "Reputation";
				string filter = "";
				string sort = " DESC";
				switch (name)
				{
					case "User Statistics":
						lists.Append("Writeups: " + writeups.Rows.Count + "<br>\r\nC!s: " + Sum("Cools") + "<br>\r\nReputation: " + Sum("Reputation") + "<br>\r\nVotes: " + Sum("Votes") + " (" + Sum("Upvotes") + " up, " + Sum("Downvotes") + " down)<br>\r\n<br>\r\n");
						// The statistics entry writes its own trailing blank line, and continue
						// skips the ranked listing below.
						continue;
					case "Reputation (Lowest)":
						sort = " ASC";
						break;
					case "C! (Highest Reputation)":
						filter = "Cools > 0";
						break;
					case "C! (Lowest Reputation)":
						filter = "Cools > 0";
						sort = " ASC";
						break;
					case "Goodness (Most)":
						column = "Goodness";
						filter = "Votes > 0";
						break;
					case "Goodness (Least)":
						column = "Goodness";
						filter = "Votes > 0";
						sort = " ASC";
						break;
					case "Votes (Most)":
						column = "Votes";
						break;
					case "Votes (Least)":
						column = "Votes";
						sort = " ASC";
						break;
					case "Votes (Most Upvotes)":
						column = "Upvotes";
						break;
					case "Votes (Most Downvotes)":
						column = "Downvotes";
						break;
					case "C! (Most)":
						column = "Cools";
						filter = "Cools > 0";
						break;
					case "Non-C! (Highest Reputation)":
						filter = "Cools = 0";
						break;
				}

				// Writeups tied on the value share one place when ties count as one
				DataRow[] rows = writeups.Select(filter, column + sort + ", Title ASC");
				// With ties counted as one, place advances only when the value changes, so values
				// 10, 10, 8 rank as 1, 1, 2. Otherwise place is the row position. Title is the
				// secondary sort key, so tied rows come out alphabetically.
				int place = 0;
				object last = null;
				for (int i = 0; i < rows.Length; i++)
				{
					if (userPreferences.CountHomeNodeListTiesAsOne != 1)
						place = i + 1;
					else if (last == null || !rows[i][column].Equals(last))
						place++;
					// The limit applies to places, not rows, so ties can put more than
					// HomeNodeListCount entries in a list.
					if (place > userPreferences.HomeNodeListCount)
						break;
					last = rows[i][column];
					// Goodness is shown rounded to a whole percent, so 66.67 becomes "67%".
					string value = column == "Goodness" ? Convert.ToDouble(last).ToString("0") + "%" : last.ToString();
					lists.Append(place + ". [" + rows[i]["Title"] + "] (" + value + ")<br>\r\n");
				}
				lists.Append("<br>\r\n");
			}
			return lists.ToString();
		}

		private string GetNodegelVisualizer()
		{
			StringBuilder line = new StringBuilder();
			// Create Time is a string column, so the order follows the text of the timestamps.
			foreach (DataRow row in writeups.Select("", "[Create Time] ASC"))
			{
				// A writeup with any C! uses the cool character even if its type is "log"; day
				// logs use the daylog character; all others use the default.
				string mark = userPreferences.NodegelVisualizerDefaultChar;
				if ((int)row["Cools"] > 0)
					mark = userPreferences.NodegelVisualizerCoolChar;
				else if (row["Type"].ToString() == "log")
					mark = userPreferences.NodegelVisualizerDaylogChar;
				// Each writeup is repeated Width times as "[Title|mark]". The whole line is then
				// repeated Height times, so 2 writeups with width 3 and height 2 give two lines of
				// 6 cells each, and a width or height of 0 gives empty output.
				for (int i = 0; i < userPreferences.NodegelVisualizerWidth; i++)
					line.Append("[" + row["Title"] + "|" + mark + "]");
			}
			StringBuilder nodegel = new StringBuilder();
			for (int i = 0; i < userPreferences.NodegelVisualizerHeight; i++)
				nodegel.Append(line.ToString() + "<br>\r\n");
			return nodegel.ToString();
		}
	}
}
