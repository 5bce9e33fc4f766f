/*
 * Runs a fixed-size login dialog backed by a local Jet database. On startup it fills the username,
 * password and server fields from the Noders table. On Login it checks the server URL and looks
 * the user up in that table. When needed, it posts the credentials to the server's index.pl and
 * keeps the returned Set-Cookie header in the public cookie field. A successful login updates the
 * user's row, prunes that user's old MySession and MyNode rows and closes with DialogResult.OK. A
 * refused login closes with Retry. An unknown name can become a new Noders row through
 * CreateNewProfile. Each database method opens its own connection, and caught errors go to
 * frmParent.LogErrors with a method-specific code.
 */
namespace E2LinkAndLogger
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data.OleDb;
	using System.Net;
	using System.Net.Sockets;
	using System.Text.RegularExpressions;
	using AxSHDocVw;
	using Microsoft.Win32;
	using System.IO;
	
	/// <summary>
	/// Summary description for frmLogin.
	/// </summary>
	public class frmLogin : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds either the user's stored cookie or the Set-Cookie value from the last E2Login
		/// call, which sets it to empty on refusal; MsgAuthor sends it and CreateNewProfile stores
		/// it, and being public it stays readable after the dialog closes.
		/// </summary>
		public string cookie;
		public System.Windows.Forms.TextBox txtPassword;
		public System.Windows.Forms.ComboBox cboUsername;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cmdLogin;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chkRememberPassword;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Button cmdHelp;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls, then reads every Noders row in username order, adding each name to
		/// the combo box and loading the server, name and remembered password from the row with the
		/// latest dateLogged.
		/// </summary>
		public frmLogin()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			const string DEFAULT_SERVER = "http://everything2.com/";

			//Find the last logged in user and load their user info
			DateTime latestDateTime = new DateTime(2000,1,1,0,0,0);
			// Overwritten by every row read, but it only reaches txtServer for a row that becomes
			// the newest so far; with no rows, txtServer keeps the text set in
			// InitializeComponent.
			string currentServer = DEFAULT_SERVER;
			try
			{
				// The database file is looked up in the current working directory, not the
				// executable's folder, so starting the program from elsewhere makes Open fail and
				// the error is logged below.
				OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +  System.IO.Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
				OleDbCommand mySelectQuery = new OleDbCommand("SELECT dateLogged,username,e2password,rememberPassword,e2server FROM Noders ORDER BY username", myConnection);
				mySelectQuery.Connection.Open();
				OleDbDataReader myReader = mySelectQuery.ExecuteReader();
				while (myReader.Read())
				{
					//Add the username to the combo box
					cboUsername.Items.Add(myReader["username"].ToString());

					currentServer = myReader["e2server"].ToString() + "";

					// The comparison is strict, so on equal timestamps the row earlier in username
					// order wins; e.g. rows logged at 09:00 and 11:00 leave the 11:00 user's
					// details in the fields.
					if (Convert.ToDateTime(myReader["dateLogged"]) > latestDateTime)
					{
						//This is the last logged in user
						txtServer.Text = currentServer;
						cboUsername.Text = myReader["username"].ToString();
						latestDateTime = Convert.ToDateTime(myReader["dateLogged"]);

						//Check if we're remembering the password
						if (myReader["rememberPassword"].ToString() + "" == "1")
						{
							txtPassword.Text = myReader["e2password"].ToString();
							chkRememberPassword.Checked = true;
							cmdLogin.Focus();
						}
						else
						{
							txtPassword.Text="";
							chkRememberPassword.Checked = false;
						}
					}
					else
					{
						// Runs for every row that is not the newest so far, so the final focus
						// depends on the order rows arrive in.
						txtPassword.Focus();
					}
				}
				myReader.Close();
			}
			catch (OleDbException errorException)
			{
				// Code "1" marks errors from this constructor; only OleDbException is caught here.
				frmParent.LogErrors("LG","1",errorException.Message + "\r\n" + errorException.StackTrace);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on an explicit Dispose, not during
			// finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates and positions the controls; AcceptButton makes Enter run cmdLogin_Click, and
		/// equal minimum and maximum sizes of 328 by 280 keep the window from being resized.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmLogin));
			this.label1 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.cboUsername = new System.Windows.Forms.ComboBox();
			this.cmdLogin = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.chkRememberPassword = new System.Windows.Forms.CheckBox();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cmdHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Username";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(8, 104);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(304, 20);
			this.txtPassword.TabIndex = 4;
			this.txtPassword.Text = "";
			// 
			// cboUsername
			// 
			this.cboUsername.Location = new System.Drawing.Point(8, 56);
			this.cboUsername.Name = "cboUsername";
			this.cboUsername.Size = new System.Drawing.Size(304, 21);
			this.cboUsername.TabIndex = 2;
			this.cboUsername.SelectedIndexChanged += new System.EventHandler(this.cboUsername_SelectedIndexChanged);
			// 
			// cmdLogin
			// 
			this.cmdLogin.Location = new System.Drawing.Point(240, 216);
			this.cmdLogin.Name = "cmdLogin";
			this.cmdLogin.Size = new System.Drawing.Size(72, 23);
			this.cmdLogin.TabIndex = 8;
			this.cmdLogin.Text = "Login";
			this.cmdLogin.Click += new System.EventHandler(this.cmdLogin_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(192, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Password";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(304, 32);
			this.label3.TabIndex = 0;
			this.label3.Text = "Enter your Everything2 username and password";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// chkRememberPassword
			// 
			this.chkRememberPassword.Location = new System.Drawing.Point(160, 128);
			this.chkRememberPassword.Name = "chkRememberPassword";
			this.chkRememberPassword.Size = new System.Drawing.Size(152, 24);
			this.chkRememberPassword.TabIndex = 5;
			this.chkRememberPassword.Text = "Remember my password";
			this.chkRememberPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(8, 168);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(304, 20);
			this.txtServer.TabIndex = 7;
			this.txtServer.Text = "http://everything2.com/";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 152);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(200, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Server";
			// 
			// cmdHelp
			// 
			this.cmdHelp.Location = new System.Drawing.Point(8, 216);
			this.cmdHelp.Name = "cmdHelp";
			this.cmdHelp.TabIndex = 9;
			this.cmdHelp.Text = "Help";
			this.cmdHelp.Click += new System.EventHandler(this.cmdHelp_Click);
			// 
			// frmLogin
			// 
			this.AcceptButton = this.cmdLogin;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 246);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.cmdHelp,
																		   this.label4,
																		   this.txtServer,
																		   this.chkRememberPassword,
																		   this.label3,
																		   this.label2,
																		   this.cmdLogin,
																		   this.cboUsername,
																		   this.txtPassword,
																		   this.label1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(328, 280);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(328, 280);
			this.Name = "frmLogin";
			this.Text = "Login";
			this.Load += new System.EventHandler(this.frmLogin_Load);
			this.ResumeLayout(false);

		}





		#region Events

		/// <summary>
		/// Validates the inputs, resolves the user against Noders and decides whether a server
		/// login is needed, then records the result and seeds the client-wide preference rows.
		/// </summary>
		private void cmdLogin_Click(object sender, System.EventArgs e)
		{
			//Make sure the server url is entered
			Regex findURL = new Regex("http://([A-Za-z0-9\\-]+[\\.][A-Za-z0-9\\-]+)+/",RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			Match firstMatch = findURL.Match(txtServer.Text);
			if (!firstMatch.Success)
				MessageBox.Show("You did not enter a valid URL for the E2 Server.  Make sure the server name:\n * starts with 'http://'\n * contains a valid domain name\n * ends with a forward slash '/'","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			else if (txtPassword.Text + "" == "")
				MessageBox.Show("You must enter your password","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			else
			{
				// Any exception in the database or login steps below is logged with code "2" and
				// leaves the dialog open.
				try
				{
					OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +  System.IO.Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
					
					//Create a query to look for the given username in the databse
					OleDbCommand mySelectQuery = new OleDbCommand("SELECT username,e2password,rememberPassword,cookie FROM Noders WHERE username=?", myConnection);
					// OleDb binds parameters by position to each "?" placeholder, so the order of
					// the Add calls must match the order of the placeholders in the SQL text; the
					// names are ignored.
					mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
					mySelectQuery.Connection.Open();
					OleDbDataReader myReader = mySelectQuery.ExecuteReader();
					if (myReader.Read())
					{
						// Stays true when no server call is made, so a stored cookie alone lets
						// the user through.
						bool loginSuccessful = true;
						cookie = myReader["cookie"].ToString() + "";
						// Because && binds before ||, the server is contacted when the stored
						// cookie is empty, or when the typed password differs from the stored one
						// and rememberPassword is not "0"; with the flag "0" and a cookie present,
						// any password is accepted locally.
						if (txtPassword.Text != myReader["e2password"].ToString() && myReader["rememberPassword"].ToString() != "0" || cookie == "")
						{
							//The password needs to be updated
							loginSuccessful = E2Login(cboUsername.Text,txtPassword.Text);
						}
						myReader.Close();

						if (loginSuccessful)
						{
							if (chkRememberPassword.Checked)
							{
								// Remembering stores the typed password with the flag '1'; the
								// other branch blanks the stored password and sets '0'; both stamp
								// dateLogged, which the constructor uses to pick the next default
								// user.
								mySelectQuery = new OleDbCommand("UPDATE Noders SET dateLogged=?, rememberPassword='1', e2Password=?, e2server=? WHERE username=?", myConnection);
								mySelectQuery.Parameters.Add("@dateLogged", OleDbType.Date).Value = System.DateTime.Now;
								mySelectQuery.Parameters.AddWithValue("@e2Password", txtPassword.Text);
								mySelectQuery.Parameters.AddWithValue("@e2server", txtServer.Text);
								mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
							}
							else
							{
								mySelectQuery = new OleDbCommand("UPDATE Noders SET dateLogged=?, rememberPassword='0', e2Password='', e2server=? WHERE username=?", myConnection);
								mySelectQuery.Parameters.Add("@dateLogged", OleDbType.Date).Value = System.DateTime.Now;
								mySelectQuery.Parameters.AddWithValue("@e2server", txtServer.Text);
								mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
							}
							mySelectQuery.ExecuteNonQuery();
							// Runs on its own connection and has no catch, so its failures land in
							// the catch of this method.
							DeleteOldRecords();
							DialogResult=DialogResult.OK;
							Close();
						}
						else
						{
							MessageBox.Show("Could not log in to Everything2.com.\n\nCheck your internet connection, or re-enter your password and try again.","Login Problem",MessageBoxButtons.OK,MessageBoxIcon.Warning);
							// Retry tells the caller the server refused the login, as opposed to
							// OK.
							DialogResult=DialogResult.Retry;
							Close();
						}
					}
					else
					{
						DialogResult dr;
						dr = MessageBox.Show("The username <" + cboUsername.Text + "> was not found in the E2 Link and Logger database.  Would you like to create a new profile for use with this application?", "Create New Profile?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						// A profile is created only after the server accepts the credentials;
						// CreateNewProfile then calls this handler again, which now finds the new
						// row.
						if (dr == DialogResult.Yes)
						{
							//Validate that the username and password are correct
							if (E2Login(cboUsername.Text,txtPassword.Text))
								CreateNewProfile();
						}
					}
					// Every branch above, including the ones that closed the form, continues into
					// the preference check below on the same connection.
					myReader.Close();

					//Check if the client has been used
					bool isLastCompactDate=false;
					bool isLastLowWUDate=false;
					bool isLowWU1=false;
					bool isLowWU2=false;
					bool isLowWU3=false;
					// These rows are shared by all users under one fixed username; each of the
					// five names is inserted only if it is missing, so repeated logins add no
					// duplicates.
					mySelectQuery = new OleDbCommand("SELECT * FROM MyPreferences WHERE username='E2 Link and Logger Client'", myConnection);
					myReader = mySelectQuery.ExecuteReader();
					while (myReader.Read())
					{
						switch (myReader["name"].ToString())
						{
							case "LastCompactDate":
								isLastCompactDate=true;
								break;
							case "LastLowWUDate":
								isLastLowWUDate=true;
								break;
							case "LowWU1":
								isLowWU1=true;
								break;
							case "LowWU2":
								isLowWU2=true;
								break;
							case "LowWU3":
								isLowWU3=true;
								break;
						}
					}
					myReader.Close();
					if (!isLastCompactDate)
					{
						// The timestamp is embedded as its current-culture string, so the database
						// must parse that text as a date.
						mySelectQuery = new OleDbCommand("INSERT INTO MyPreferences (username, name, dateValue) VALUES ('E2 Link and Logger Client', 'LastCompactDate', '" + System.DateTime.Now + "')", myConnection);
						mySelectQuery.ExecuteNonQuery();
					}
					if (!isLastLowWUDate)
					{
						// Seeded two months before now rather than at now, unlike LastCompactDate.
						mySelectQuery = new OleDbCommand("INSERT INTO MyPreferences (username, name, dateValue) VALUES ('E2 Link and Logger Client', 'LastLowWUDate', '" + System.DateTime.Now.AddMonths(-2) + "')", myConnection);
						mySelectQuery.ExecuteNonQuery();
					}
					if (!isLowWU1)
					{
						// The three LowWU rows start with the client's own fixed name as their
						// text value.
						mySelectQuery = new OleDbCommand("INSERT INTO MyPreferences (username, name, textValue) VALUES ('E2 Link and Logger Client', 'LowWU1', 'E2 Link and Logger Client')", myConnection);
						mySelectQuery.ExecuteNonQuery();
					}
					if (!isLowWU2)
					{
						mySelectQuery = new OleDbCommand("INSERT INTO MyPreferences (username, name, textValue) VALUES ('E2 Link and Logger Client', 'LowWU2', 'E2 Link and Logger Client')", myConnection);
						mySelectQuery.ExecuteNonQuery();
					}
					if (!isLowWU3)
					{
						mySelectQuery = new OleDbCommand("INSERT INTO MyPreferences (username, name, textValue) VALUES ('E2 Link and Logger Client', 'LowWU3', 'E2 Link and Logger Client')", myConnection);
						mySelectQuery.ExecuteNonQuery();
					}
					myReader.Close();
					// Closed only on the success path; an exception skips this and goes straight
					// to the catch.
					myConnection.Close();
				}
				catch (Exception errorException)
				{
					frmParent.LogErrors("LG","2",errorException.Message + "\r\n" + errorException.StackTrace);
				}
			}
		}

		/// <summary>
		/// Inserts a Noders row from the current fields and the cookie set by E2Login; no
		/// rememberPassword value is supplied, so that column takes whatever the table gives it.
		/// </summary>
		private void CreateNewProfile()
		{
			try
			{
				OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +  System.IO.Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
				OleDbCommand mySelectQuery = new OleDbCommand("INSERT INTO Noders (dateLogged, username, e2password, cookie, e2Server) VALUES (?, ?, ?, ?, ?)", myConnection);
				mySelectQuery.Parameters.Add("@dateLogged", OleDbType.Date).Value = System.DateTime.Now;
				mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
				mySelectQuery.Parameters.AddWithValue("@e2password", txtPassword.Text);
				mySelectQuery.Parameters.AddWithValue("@cookie", cookie);
				mySelectQuery.Parameters.AddWithValue("@e2Server", txtServer.Text);
				mySelectQuery.Connection.Open();
				mySelectQuery.ExecuteNonQuery();

				//Notify the author
				MsgAuthor();
			}
			catch (Exception errorException)
			{
				// Code "3" marks insert or notification errors; the re-run of cmdLogin_Click below
				// still happens after such an error.
				frmParent.LogErrors("LG","3",errorException.Message + "\r\n" + errorException.StackTrace);
			}

			//Fire the cmdLogin_Click event to refresh the screens
			EventArgs tempEvent = new EventArgs();
			// Re-entering the Login handler makes it find the new row and run the normal success
			// path.
			cmdLogin_Click(this,tempEvent);
		}

		/// <summary>
		/// Keeps DaysToTrack days of MySession and MyNode history, 365 unless the user's
		/// preferences say otherwise, counted back from the user's latest session rather than from
		/// now; e.g. a last session at time T with DaysToTrack 30 deletes rows logged before T
		/// minus 30 days.
		/// </summary>
		private void DeleteOldRecords()
		{
			//Delete records that are too old
			int daysToTrack=365;
			// If the user has no sessions, this far-back baseline is used, so the cutoff lands
			// even earlier.
			string userLoggedInDate = new DateTime(2000,1,1,0,0,0).ToString();
			OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +  System.IO.Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
			OleDbCommand mySelectQuery = new OleDbCommand("SELECT numberValue FROM MyPreferences WHERE username=? AND name='DaysToTrack'", myConnection);
			mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
			mySelectQuery.Connection.Open();
			OleDbDataReader myReader = mySelectQuery.ExecuteReader();
			if (myReader.Read())
				daysToTrack = Convert.ToInt32(myReader["numberValue"].ToString());
			myReader.Close();
			
			//Get the most recent session date
			mySelectQuery = new OleDbCommand("SELECT dateLogged FROM MySession WHERE username=? ORDER BY dateLogged DESC", myConnection);
			mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
			myReader = mySelectQuery.ExecuteReader();
			if (myReader.Read())
			{
				userLoggedInDate = myReader["dateLogged"].ToString();
			}
			myReader.Close();

			//Get the date before which to delete old records
			DateTime deleteBefore = Convert.ToDateTime(userLoggedInDate);
			// The string read above is parsed back into a DateTime before the days are subtracted.
			deleteBefore = deleteBefore.AddDays(-daysToTrack);

			//Remove old records
			mySelectQuery = new OleDbCommand("DELETE FROM MySession WHERE username=? AND dateLogged < ?", myConnection);
			mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
			mySelectQuery.Parameters.Add("@deleteBefore", OleDbType.Date).Value = deleteBefore;
			mySelectQuery.ExecuteNonQuery();
			mySelectQuery = new OleDbCommand("DELETE FROM MyNode WHERE username=? AND dateLogged < ?", myConnection);
			mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
			mySelectQuery.Parameters.Add("@deleteBefore", OleDbType.Date).Value = deleteBefore;
			mySelectQuery.ExecuteNonQuery();
			// Reached only without an exception; errors propagate to cmdLogin_Click, which logs
			// them.
			mySelectQuery.Connection.Close();
		}

		/// <summary>
		/// Posts the login form to the server's index.pl and treats the presence of a Set-Cookie
		/// response header as success; the response body is ignored.
		/// </summary>
		private bool E2Login(string u, string p)
		{
			//Attempts to log the user in to www.everything2.com
			string site = txtServer.Text;
			WebClient client = new WebClient();
			client.Headers.Add("Content-Type","application/x-www-form-urlencoded");
			System.Collections.Specialized.NameValueCollection reqString = new System.Collections.Specialized.NameValueCollection();
			reqString.Add("node","Universal Message XML Ticker");
			reqString.Add("op","login");
			reqString.Add("user",u);
			reqString.Add("passwd",p);
			reqString.Add("expires","+10y");
			reqString.Add("login","Login");
			reqString.Add(".cgifields","expires");

			try
			{
				// WebClient throws on network failures and HTTP error statuses, which the catch
				// below reports and logs as code "4".
				byte[] responsedata = client.UploadValues(site + "index.pl","POST",reqString);
				// Get returns null when the header is absent; appending "" turns that into an
				// empty string for the test.
				string tmpCookie = client.ResponseHeaders.Get("Set-Cookie") + "";
				if (tmpCookie != "")
				{
					this.cookie = client.ResponseHeaders.Get("Set-Cookie");				
					return true;
				}
				else
				{
					MessageBox.Show("The web site \"" + site + "\" did not accept your login.  Check your username and password, make sure you are connected to the internet, and try again.","Login Problem",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					this.cookie = "";
					return false;
				}

			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:  Could not log in.  If this is your first time logging in, or you recently changed your E2 password, you must be connected to the Intranet to log in.\n\nDetails:  " + ex.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				frmParent.LogErrors("LG","4",ex.Message + "\r\n" + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Refreshes the server and password fields for the chosen name; the loop leaves the last
		/// matching row's values in place.
		/// </summary>
		private void cboUsername_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Get the user info from the database
			OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +  System.IO.Directory.GetCurrentDirectory() + "\\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notset");
			OleDbCommand mySelectQuery = new OleDbCommand("SELECT E2password,rememberPassword,E2Server FROM Noders WHERE username=?", myConnection);
			mySelectQuery.Parameters.AddWithValue("@username", cboUsername.Text);
			mySelectQuery.Connection.Open();
			OleDbDataReader myReader = mySelectQuery.ExecuteReader();
			while (myReader.Read())
			{
				//This is the last logged in user
				txtServer.Text = myReader["E2Server"].ToString();

				//Check if we're remembering the password
				if (myReader["rememberPassword"].ToString() == "1")
				{
					txtPassword.Text = myReader["E2password"].ToString();
					chkRememberPassword.Checked = true;
					cmdLogin.Focus();
				}
				else
				{
					// The password box is not cleared here, so it keeps any text from a previously
					// selected user.
					chkRememberPassword.Checked = false;
					txtPassword.Focus();
				}
			}
		}

		/// <summary>
		/// Called only from CreateNewProfile, so the question appears once per profile created
		/// here.
		/// </summary>
		private void MsgAuthor()
		{
			//Check if it's ok to send a message
			DialogResult response;
			response = MessageBox.Show("Would you like to notify the author of this application that you have decided to try out the E2 Link and Logger Client?  You will only be asked this question once.\n\nIf you answer yes, a /msg will automatically be sent from you to [lannolio] stating \"" + cboUsername.Text + " has logged into your E2LnL client for the first time.\".  No other messages or information will be sent.\n\nThis just helps the author know that people are downloading and using his E2 Client.  It will also allow the author to add a link to your homenode from the E2 Link and Logger Client writeup.", "Notify Author?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (response == DialogResult.Yes)
			{
				try
				{
					//POST http://www.everything2.com/index.pl HTTP/1.1
					//Content-Type: application/x-www-form-urlencoded
					//Content-Length: xxx
					//
					//op=message&
					//message=MESSAGE%20TEXT&
					//message_send=talk&
					//node_id=123456

					//Send the /msg
					WebClient client = new WebClient();
					// Sends the cookie obtained by E2Login so the server treats the post as coming
					// from the logged-in user.
					client.Headers["Cookie"] = this.cookie;
					System.Collections.Specialized.NameValueCollection reqString = new System.Collections.Specialized.NameValueCollection();
					reqString.Add("op","message");
					reqString.Add("message","/msg lannolio [" + cboUsername.Text + "] has logged into your [E2 Link and Logger Client|E2LnL] client for the first time.");
					reqString.Add("message_send","talk");
					reqString.Add("node_id","407473");
					// The same fields are also set as the query string, so they go in both the URL
					// and the POST body.
					client.QueryString = reqString;
					byte[] responsedata = client.UploadValues(txtServer.Text + "index.pl","POST",reqString);
				}
				catch (Exception errorException)
				{
					// Failures only log code "5"; profile creation carries on regardless.
					frmParent.LogErrors("LG","5",errorException.Message + "\r\n" + errorException.StackTrace);
				}

			}
		}

		/// <summary>
		/// Attached to Load but empty; all startup loading happens in the constructor.
		/// </summary>
		private void frmLogin_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// The help file name is relative, so it is resolved against the current working directory,
		/// as the database path is.
		/// </summary>
		private void cmdHelp_Click(object sender, System.EventArgs e)
		{
			//Open the help file
			System.Diagnostics.Process.Start("E2LinkAndLoggerClientHelp.chm");
		}
		#endregion




	}
}
