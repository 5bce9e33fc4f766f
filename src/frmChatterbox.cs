/*
 * Runs a chat window against the server named by userPreferences.Server. Background threads poll a
 * room message ticker, a private-message ticker and a user list, each on its own interval from
 * UserPreferences. Every request goes through one shared WebClient that carries the session
 * cookie. Responses are matched with regular expressions and rebuilt as HTML pages. The pages are
 * written into a temp folder under the working directory and shown in embedded browser controls,
 * whose navigation handlers keep only those temp pages inside the form. The user list is bound to
 * the grid on the UI thread through BeginInvoke, and choosing a room posts a change-room request
 * before the chatterbox is refreshed.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Data;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Resources;

namespace E2LinkAndLogger
{
	/// <summary>
	/// Summary description for frmChatterbox.
	/// </summary>
	public class frmChatterbox : System.Windows.Forms.Form
	{
		private Panel panelOtherUsers;
		private Splitter splitterVertical;
		private Panel panelAvailableRooms;
		private Panel panelPrivateMessages;
		private Splitter splitterHorizontal;
		private Panel panel1;
		private Label lblAvailableRooms;
		private ComboBox cboAvailableRooms;
		private Label lblPrivateMessages;
		private AxSHDocVw.AxWebBrowser axBrowserChatterbox;
		private AxSHDocVw.AxWebBrowser axBrowserPrivateMessages;
		private LinkLabel lblMessageInbox;
		private TextBox txtTalk;
		private Button cmdTalk;
		private Label lblChatterbox;
		private Label lblOtherUsers;
		private DataGrid gridOtherUsers;
		private LinkLabel linkLabel1;
		private LinkLabel lblRoomsRefresh;
		private LinkLabel linkLabel2;
		private LinkLabel linkLabel3;
		private LinkLabel lblPrivateMessage;
		private LinkLabel lblRoom;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// InitializeComponent runs first so the designer controls exist. The WebClient, room and
		/// message state are not set up until the Load event.
		/// </summary>
		public frmChatterbox(int i, ref UserPreferences p)
		{
			InitializeComponent();
			ID = i;
			userPreferences = p;

		}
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
		private void linkLabel3_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The one-off refresh runs on its own thread so the download does not block the UI.
			// The field is overwritten on each click, so an earlier run may still be in progress.
			threadSinglePrivateMessages = new Thread(new ThreadStart(this.RefreshPrivateMessages));
			threadSinglePrivateMessages.Start();
		}

		private void linkLabel2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Same pattern as the private-message link, here for the user list.
			threadSingleOtherUsers = new Thread(new ThreadStart(this.RefreshOtherUsers));
			threadSingleOtherUsers.Start();
		}
		/// <summary>
		/// Runs on a helper thread started from Load and launches the three endless polling loops.
		/// Each loop also sleeps before its first poll (1 ms, 100 ms and 1000 ms), which staggers
		/// their first requests on the shared WebClient.
		/// </summary>
		private void StartThreads()
		{
			Thread.Sleep(1);
			threadOtherUsers = new Thread(new ThreadStart(this.OtherUsersRefresher));
			threadOtherUsers.Start();
			Thread.Sleep(1);
			threadPrivateMessages = new Thread(new ThreadStart(this.PrivateMessagesRefresher));
			threadPrivateMessages.Start();
			Thread.Sleep(1);
			threadChatterbox = new Thread(new ThreadStart(this.ChatterboxRefresher));
			threadChatterbox.Start();
		}
		///////////////////////////////////
		// Declare Global Variables      //
		///////////////////////////////////
		System.Net.WebClient webClient;
		/// <summary>
		/// Number passed in by whoever creates the form; in this class it is only stored.
		/// </summary>
		int ID;
		/// <summary>
		/// Room sent as for_node on chatterbox polls. It is "0" at load and is later taken from the
		/// digits inside the parentheses of the selected "name (id)" entry.
		/// </summary>
		string roomID;
		/// <summary>
		/// Last topic read by ParseChatterbox; a response without a topic element reuses the
		/// previous value.
		/// </summary>
		string topic;
		UserPreferences userPreferences;
		Thread threadChatterbox;
		Thread threadSingleChatterbox;
		Thread threadPrivateMessages;
		Thread threadSinglePrivateMessages;
		Thread threadOtherUsers;
		Thread threadSingleOtherUsers;
		Thread threadAvailableRooms;
		/// <summary>
		/// Highest msg_id seen so far. Newer messages are drawn in black, and the value taken
		/// before each poll becomes the page anchor that the browser jumps to.
		/// </summary>
		int lastMessageID;
		/// <summary>
		/// Handoff buffer: RefreshOtherUsers writes it on a worker thread and ParseOtherUsers reads
		/// it on the UI thread.
		/// </summary>
		StringBuilder otherUsersContent;

		/// <summary>
		/// Sets the per-session state before any polling thread starts. The cookie header is set
		/// once here and is reused by every later request on this client.
		/// </summary>
		private void frmChatterbox_Load(object sender, System.EventArgs e)
		{
			roomID = "0";
			topic = "";
			lastMessageID = 0;
			webClient = new WebClient();
			webClient.Headers["Cookie"] = this.userPreferences.Cookie;
			// StartThreads gets its own thread so its sleeps do not delay the form's load.
			Thread thread = new Thread(new ThreadStart(this.StartThreads));
			thread.Start();
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			linkLabel1.LinkVisited = true;
			System.Diagnostics.Process.Start("http://chat-archive.example/archive/");
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmChatterbox));
			this.panelOtherUsers = new System.Windows.Forms.Panel();
			this.lblRoom = new System.Windows.Forms.LinkLabel();
			this.lblPrivateMessage = new System.Windows.Forms.LinkLabel();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.gridOtherUsers = new System.Windows.Forms.DataGrid();
			this.lblOtherUsers = new System.Windows.Forms.Label();
			this.splitterVertical = new System.Windows.Forms.Splitter();
			this.panelAvailableRooms = new System.Windows.Forms.Panel();
			this.lblRoomsRefresh = new System.Windows.Forms.LinkLabel();
			this.cboAvailableRooms = new System.Windows.Forms.ComboBox();
			this.lblAvailableRooms = new System.Windows.Forms.Label();
			this.panelPrivateMessages = new System.Windows.Forms.Panel();
			this.linkLabel3 = new System.Windows.Forms.LinkLabel();
			this.axBrowserPrivateMessages = new AxSHDocVw.AxWebBrowser();
			this.lblMessageInbox = new System.Windows.Forms.LinkLabel();
			this.lblPrivateMessages = new System.Windows.Forms.Label();
			this.splitterHorizontal = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.axBrowserChatterbox = new AxSHDocVw.AxWebBrowser();
			this.lblChatterbox = new System.Windows.Forms.Label();
			this.cmdTalk = new System.Windows.Forms.Button();
			this.txtTalk = new System.Windows.Forms.TextBox();
			this.panelOtherUsers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridOtherUsers)).BeginInit();
			this.panelAvailableRooms.SuspendLayout();
			this.panelPrivateMessages.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelOtherUsers
			// 
			this.panelOtherUsers.Controls.AddRange(new System.Windows.Forms.Control[] {
																																									 this.lblRoom,
																																									 this.lblPrivateMessage,
																																									 this.linkLabel2,
																																									 this.gridOtherUsers,
																																									 this.lblOtherUsers});
			this.panelOtherUsers.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelOtherUsers.Location = new System.Drawing.Point(392, 0);
			this.panelOtherUsers.Name = "panelOtherUsers";
			this.panelOtherUsers.Size = new System.Drawing.Size(120, 398);
			this.panelOtherUsers.TabIndex = 4;
			// 
			// lblRoom
			// 
			this.lblRoom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblRoom.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblRoom.Location = new System.Drawing.Point(8, 344);
			this.lblRoom.Name = "lblRoom";
			this.lblRoom.Size = new System.Drawing.Size(104, 24);
			this.lblRoom.TabIndex = 3;
			this.lblRoom.TabStop = true;
			this.lblRoom.Text = "Select Row Above";
			this.lblRoom.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lblRoom.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblRoom_LinkClicked);
			// 
			// lblPrivateMessage
			// 
			this.lblPrivateMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblPrivateMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPrivateMessage.Location = new System.Drawing.Point(8, 320);
			this.lblPrivateMessage.Name = "lblPrivateMessage";
			this.lblPrivateMessage.Size = new System.Drawing.Size(104, 24);
			this.lblPrivateMessage.TabIndex = 2;
			this.lblPrivateMessage.TabStop = true;
			this.lblPrivateMessage.Text = "Select Row Above";
			this.lblPrivateMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lblPrivateMessage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblPrivateMessage_LinkClicked);
			// 
			// linkLabel2
			// 
			this.linkLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabel2.Location = new System.Drawing.Point(8, 376);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(104, 16);
			this.linkLabel2.TabIndex = 4;
			this.linkLabel2.TabStop = true;
			this.linkLabel2.Text = "Refresh";
			this.linkLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			// 
			// gridOtherUsers
			// 
			this.gridOtherUsers.AlternatingBackColor = System.Drawing.SystemColors.ControlLight;
			this.gridOtherUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gridOtherUsers.CausesValidation = false;
			this.gridOtherUsers.DataMember = "";
			this.gridOtherUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridOtherUsers.Location = new System.Drawing.Point(8, 24);
			this.gridOtherUsers.Name = "gridOtherUsers";
			this.gridOtherUsers.PreferredColumnWidth = 100;
			this.gridOtherUsers.ReadOnly = true;
			this.gridOtherUsers.RowHeadersVisible = false;
			this.gridOtherUsers.Size = new System.Drawing.Size(106, 296);
			this.gridOtherUsers.TabIndex = 1;
			this.gridOtherUsers.CurrentCellChanged += new System.EventHandler(this.gridOtherUsers_CurrentCellChanged);
			// 
			// lblOtherUsers
			// 
			this.lblOtherUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblOtherUsers.Location = new System.Drawing.Point(8, 8);
			this.lblOtherUsers.Name = "lblOtherUsers";
			this.lblOtherUsers.Size = new System.Drawing.Size(100, 16);
			this.lblOtherUsers.TabIndex = 0;
			this.lblOtherUsers.Text = "Other Users";
			// 
			// splitterVertical
			// 
			this.splitterVertical.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitterVertical.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitterVertical.Location = new System.Drawing.Point(389, 0);
			this.splitterVertical.Name = "splitterVertical";
			this.splitterVertical.Size = new System.Drawing.Size(3, 398);
			this.splitterVertical.TabIndex = 3;
			this.splitterVertical.TabStop = false;
			// 
			// panelAvailableRooms
			// 
			this.panelAvailableRooms.Controls.AddRange(new System.Windows.Forms.Control[] {
																																											 this.lblRoomsRefresh,
																																											 this.cboAvailableRooms,
																																											 this.lblAvailableRooms});
			this.panelAvailableRooms.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelAvailableRooms.Name = "panelAvailableRooms";
			this.panelAvailableRooms.Size = new System.Drawing.Size(389, 48);
			this.panelAvailableRooms.TabIndex = 0;
			// 
			// lblRoomsRefresh
			// 
			this.lblRoomsRefresh.Location = new System.Drawing.Point(112, 8);
			this.lblRoomsRefresh.Name = "lblRoomsRefresh";
			this.lblRoomsRefresh.Size = new System.Drawing.Size(48, 16);
			this.lblRoomsRefresh.TabIndex = 1;
			this.lblRoomsRefresh.TabStop = true;
			this.lblRoomsRefresh.Text = "Get List";
			this.lblRoomsRefresh.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblRoomsRefresh_LinkClicked);
			// 
			// cboAvailableRooms
			// 
			this.cboAvailableRooms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cboAvailableRooms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboAvailableRooms.Items.AddRange(new object[] {
																														 "outside (0)"});
			this.cboAvailableRooms.Location = new System.Drawing.Point(8, 24);
			this.cboAvailableRooms.Name = "cboAvailableRooms";
			this.cboAvailableRooms.Size = new System.Drawing.Size(376, 21);
			this.cboAvailableRooms.TabIndex = 2;
			this.cboAvailableRooms.SelectedIndexChanged += new System.EventHandler(this.cboAvailableRooms_SelectedIndexChanged);
			// 
			// lblAvailableRooms
			// 
			this.lblAvailableRooms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblAvailableRooms.Location = new System.Drawing.Point(8, 8);
			this.lblAvailableRooms.Name = "lblAvailableRooms";
			this.lblAvailableRooms.Size = new System.Drawing.Size(96, 16);
			this.lblAvailableRooms.TabIndex = 0;
			this.lblAvailableRooms.Text = "Available Rooms";
			// 
			// panelPrivateMessages
			// 
			this.panelPrivateMessages.Controls.AddRange(new System.Windows.Forms.Control[] {
																																											this.linkLabel3,
																																											this.axBrowserPrivateMessages,
																																											this.lblMessageInbox,
																																											this.lblPrivateMessages});
			this.panelPrivateMessages.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelPrivateMessages.Location = new System.Drawing.Point(0, 48);
			this.panelPrivateMessages.Name = "panelPrivateMessages";
			this.panelPrivateMessages.Size = new System.Drawing.Size(389, 88);
			this.panelPrivateMessages.TabIndex = 1;
			// 
			// linkLabel3
			// 
			this.linkLabel3.Location = new System.Drawing.Point(112, 8);
			this.linkLabel3.Name = "linkLabel3";
			this.linkLabel3.Size = new System.Drawing.Size(48, 16);
			this.linkLabel3.TabIndex = 1;
			this.linkLabel3.TabStop = true;
			this.linkLabel3.Text = "Refresh";
			this.linkLabel3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);
			// 
			// axBrowserPrivateMessages
			// 
			((System.ComponentModel.ISupportInitialize)(this.axBrowserPrivateMessages)).BeginInit();
			this.axBrowserPrivateMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.axBrowserPrivateMessages.ContainingControl = this;
			this.axBrowserPrivateMessages.Enabled = true;
			this.axBrowserPrivateMessages.Location = new System.Drawing.Point(8, 24);
			this.axBrowserPrivateMessages.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axBrowserPrivateMessages.OcxState")));
			this.axBrowserPrivateMessages.Size = new System.Drawing.Size(376, 56);
			this.axBrowserPrivateMessages.TabIndex = 3;
			this.axBrowserPrivateMessages.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.axBrowserPrivateMessages_NavigateComplete2);
			this.axBrowserPrivateMessages.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axBrowserPrivateMessages_BeforeNavigate2);
			((System.ComponentModel.ISupportInitialize)(this.axBrowserPrivateMessages)).EndInit();
			// 
			// lblMessageInbox
			// 
			this.lblMessageInbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblMessageInbox.Location = new System.Drawing.Point(296, 8);
			this.lblMessageInbox.Name = "lblMessageInbox";
			this.lblMessageInbox.Size = new System.Drawing.Size(88, 16);
			this.lblMessageInbox.TabIndex = 2;
			this.lblMessageInbox.TabStop = true;
			this.lblMessageInbox.Text = "Message Inbox";
			this.lblMessageInbox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblMessageInbox.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblMessageInbox_LinkClicked);
			// 
			// lblPrivateMessages
			// 
			this.lblPrivateMessages.Location = new System.Drawing.Point(8, 8);
			this.lblPrivateMessages.Name = "lblPrivateMessages";
			this.lblPrivateMessages.Size = new System.Drawing.Size(96, 16);
			this.lblPrivateMessages.TabIndex = 0;
			this.lblPrivateMessages.Text = "Private Messages";
			this.lblPrivateMessages.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// splitterHorizontal
			// 
			this.splitterHorizontal.BackColor = System.Drawing.SystemColors.ControlDark;
			this.splitterHorizontal.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterHorizontal.Location = new System.Drawing.Point(0, 136);
			this.splitterHorizontal.Name = "splitterHorizontal";
			this.splitterHorizontal.Size = new System.Drawing.Size(389, 3);
			this.splitterHorizontal.TabIndex = 4;
			this.splitterHorizontal.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																																				 this.linkLabel1,
																																				 this.axBrowserChatterbox,
																																				 this.lblChatterbox,
																																				 this.cmdTalk,
																																				 this.txtTalk});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 139);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(389, 259);
			this.panel1.TabIndex = 2;
			// 
			// linkLabel1
			// 
			this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabel1.Location = new System.Drawing.Point(280, 8);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(104, 16);
			this.linkLabel1.TabIndex = 1;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Chatterbox Archive";
			this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// axBrowserChatterbox
			// 
			((System.ComponentModel.ISupportInitialize)(this.axBrowserChatterbox)).BeginInit();
			this.axBrowserChatterbox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.axBrowserChatterbox.ContainingControl = this;
			this.axBrowserChatterbox.Enabled = true;
			this.axBrowserChatterbox.Location = new System.Drawing.Point(8, 24);
			this.axBrowserChatterbox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axBrowserChatterbox.OcxState")));
			this.axBrowserChatterbox.Size = new System.Drawing.Size(376, 184);
			this.axBrowserChatterbox.TabIndex = 2;
			this.axBrowserChatterbox.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.axBrowserChatterbox_BeforeNavigate2);
			((System.ComponentModel.ISupportInitialize)(this.axBrowserChatterbox)).EndInit();
			// 
			// lblChatterbox
			// 
			this.lblChatterbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblChatterbox.Location = new System.Drawing.Point(8, 8);
			this.lblChatterbox.Name = "lblChatterbox";
			this.lblChatterbox.Size = new System.Drawing.Size(64, 16);
			this.lblChatterbox.TabIndex = 0;
			this.lblChatterbox.Text = "Chatterbox";
			this.lblChatterbox.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// cmdTalk
			// 
			this.cmdTalk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdTalk.Location = new System.Drawing.Point(328, 216);
			this.cmdTalk.Name = "cmdTalk";
			this.cmdTalk.Size = new System.Drawing.Size(56, 32);
			this.cmdTalk.TabIndex = 4;
			this.cmdTalk.Text = "Talk";
			this.cmdTalk.Click += new System.EventHandler(this.cmdTalk_Click);
			// 
			// txtTalk
			// 
			this.txtTalk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtTalk.Location = new System.Drawing.Point(8, 216);
			this.txtTalk.MaxLength = 255;
			this.txtTalk.Multiline = true;
			this.txtTalk.Name = "txtTalk";
			this.txtTalk.Size = new System.Drawing.Size(312, 32);
			this.txtTalk.TabIndex = 3;
			this.txtTalk.Text = "";
			// 
			// frmChatterbox
			// 
			this.AcceptButton = this.cmdTalk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 398);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.panel1,
																																	this.splitterHorizontal,
																																	this.panelPrivateMessages,
																																	this.panelAvailableRooms,
																																	this.splitterVertical,
																																	this.panelOtherUsers});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmChatterbox";
			this.Text = "Chatterbox";
			this.Load += new System.EventHandler(this.frmChatterbox_Load);
			this.Closed += new System.EventHandler(this.frmChatterbox_Closed);
			this.panelOtherUsers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridOtherUsers)).EndInit();
			this.panelAvailableRooms.ResumeLayout(false);
			this.panelPrivateMessages.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Endless loop that ends only when frmChatterbox_Closed aborts the thread. It always
		/// passes false, so a timed poll never sends the typed text.
		/// </summary>
		private void ChatterboxRefresher()
		{
			Thread.Sleep(1);
			while (true)
			{
				RefreshChatterbox(false);
				Thread.Sleep(userPreferences.ChatterboxPublicRefresh);
			}
		}
		/// <summary>
		/// Writes a static loading page into the same temp folder used by OutputHTML, creating the
		/// folder first if it is absent.
		/// </summary>
		private void CreateWaitFile()
		{
			if (!Directory.Exists(Directory.GetCurrentDirectory() + "/temp"))
				Directory.CreateDirectory(Directory.GetCurrentDirectory() + "/temp");
			StreamWriter sw = File.CreateText(Directory.GetCurrentDirectory() + "/temp/tmpChatterboxWait.htm");
			sw.Write("<P align=\"center\"><B style=\"font-family:Tahoma,Helvetica,Serif\">Loading...<BR>Please wait</B></P>");
			sw.Close();
		}
		/// <summary>
		/// Sends one request and returns the body decoded as ASCII. It issues a GET with queryStr
		/// as the query string when doPost is false or the talk box is empty. Otherwise op, message
		/// and message_send are added to queryStr and the collection is POSTed as form values. A
		/// WebException yields an empty result.
		/// </summary>
		private StringBuilder Download(string url, NameValueCollection queryStr, bool doPost)
		{
			webClient.QueryString = queryStr;
			byte[] responseArray;
			// Appending "" turns a null Text into an empty string before the comparison.
			if (txtTalk.Text+"" == "" || !doPost)
			{
				try
				{
					responseArray = webClient.DownloadData(url);
				}
				catch (WebException e)
				{
					responseArray = new byte[0];
					// Private-message polls (for_node "me") fail silently apart from logging, so
					// the timer does not keep raising dialogs.
					if (queryStr["for_node"] != "me")
						MessageBox.Show("Error: Could not download data from Everything2.com.\nCheck your internet connection.\n\nDetails: " + e.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Closed-connection errors are neither logged nor, for "me" requests, shown to
					// the user.
					if (e.Message.IndexOf("underlying connection was closed") == -1)
						frmParent.LogErrors("CB", "1", e.Message + "\r\n" + e.StackTrace);
				}
			}
			else
			{
				queryStr.Add("op", "message");
				queryStr.Add("message", txtTalk.Text);
				queryStr.Add("message_send", "talk");
				try
				{
					responseArray = webClient.UploadValues(url, "POST", queryStr);
				}
				catch (WebException e)
				{
					responseArray = new byte[0];
					if (queryStr["for_node"] != "me")
						MessageBox.Show("Error: Could not POST data to Everything2.\nCheck your internet connection.\n\nDetails: " + e.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
					if (e.Message.IndexOf("underlying connection was closed") == -1)
						frmParent.LogErrors("CB", "2", e.Message + "\r\n" + e.StackTrace);
				}
			}
			// ASCII decoding replaces any byte above 127 with '?'.
			StringBuilder response = new StringBuilder(System.Text.Encoding.ASCII.GetString(responseArray));
			// queryStr is the same object as the client's QueryString, so clearing it leaves the
			// shared client with no query for the next request. The caller's collection also comes
			// back empty.
			queryStr.Clear();
			webClient.QueryString = queryStr;
			return response;
		}
		/// <summary>
		/// Runs on its own thread from the Get List link. It appends one entry per room to whatever
		/// the combo box already holds. A failed download gives an empty response and adds nothing.
		/// </summary>
		private void GetAvailableRooms()
		{
			this.Cursor = Cursors.WaitCursor;
			lblRoomsRefresh.Text = "Refresh";
		 
			NameValueCollection queryStr = new NameValueCollection();
			queryStr.Add("node", "Available Rooms XML Ticker");

			webClient.QueryString = queryStr;
			byte[] responseArray;
			try
			{
				responseArray = webClient.DownloadData(userPreferences.Server + "index.pl");
			}
			catch (WebException e)
			{
				if (e.Message.IndexOf("underlying connection was closed") == -1)
					frmParent.LogErrors("CB", "3", e.Message + "\r\n" + e.StackTrace);
				responseArray = new byte[0];
			}
			queryStr.Clear();
			webClient.QueryString = queryStr;
			StringBuilder response = new StringBuilder(System.Text.Encoding.ASCII.GetString(responseArray));
			// Example: <e2link node_id="42">Tea &amp; Cake</e2link> becomes the entry "Tea & Cake
			// (42)". cboAvailableRooms_SelectedIndexChanged depends on this "name (id)" form.
			Regex r=new Regex("<e2link node_id=\"([0-9]+)\">([\\s\\S]+?)</e2link>",
				RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
			for (Match m = r.Match(response.ToString()); m.Success; m = m.NextMatch() )
				cboAvailableRooms.Items.Add( HTMLDecode(m.Groups[2].ToString()) + " (" + m.Groups[1].ToString() + ")");
			this.Cursor = Cursors.Default;



		}
		/// <summary>
		/// Only &amp;amp; is decoded; other entities such as &amp;lt; stay as they are.
		/// </summary>
		private string HTMLDecode(string encodedText)
		{
			string text = encodedText;
			text = text.Replace("&amp;", "&");
			return text.ToString();
		}

		/// <summary>
		/// Endless loop, stopped only by Abort in frmChatterbox_Closed.
		/// </summary>
		private void OtherUsersRefresher()
		{
			Thread.Sleep(100);
			while (true)
			{
				RefreshOtherUsers();
				Thread.Sleep(userPreferences.OtherUsersRefresh);
			}
		}
		/// <summary>
		/// When x is 1 it writes the chatterbox page; any other value writes the private-message
		/// page. The file is overwritten each time.
		/// </summary>
		private void OutputHTML(StringBuilder HTMLContent, int x)
		{
			if (!Directory.Exists(Directory.GetCurrentDirectory() + "/temp"))
				Directory.CreateDirectory(Directory.GetCurrentDirectory() + "/temp");
			StreamWriter sw;
			if (x==1)
				sw = File.CreateText(Directory.GetCurrentDirectory() + "/temp/tmpChatterbox.htm");
			else
				sw = File.CreateText(Directory.GetCurrentDirectory() + "/temp/tmpPrivateMessages.htm");
			sw.Write(HTMLContent.ToString());
			sw.Close();
		}
		/// <summary>
		/// Turns the room ticker XML into a complete HTML page. Each msg becomes a span whose inner
		/// anchor is named by msg_id, so RefreshChatterbox can scroll to "#id". Groups: 1 id, 2
		/// time, 3 sender node, 4 sender name, 5 text.
		/// </summary>
		private StringBuilder ParseChatterbox(StringBuilder XMLContent)
		{
			StringBuilder HTMLContent = new StringBuilder();
			Regex r;
			Match m;
			string message = "";
			// Starts gray and switches to black at the first message whose id exceeds
			// lastMessageID. Nothing inside the loop sets it back, so every later message in the
			// same response is black too.
			string color = "gray";
			r=new Regex("<topic[\\s\\S]*?>([\\s\\S]*?)</topic>",
				RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
			m = r.Match(XMLContent.ToString());
			if (m.Success)
				topic = m.Groups[1].ToString();
			r = new Regex("<msg[\\s\\S]+?msg_id=\"([0-9]+)\"[\\s\\S]+?msg_time=\"([0-9]+)\"[\\s\\S]+?<from[\\s\\S]*?><e2link[\\s\\S]+?node_id=\"([0-9]+)\"[\\s\\S]*?>([\\s\\S]+?)</e2link>[\\s\\S]*?</from>[\\s\\S]*?<txt[\\s\\S]*?>([\\s\\S]*?)</txt>[\\s\\S]*?</msg>",
				RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
			for (m = r.Match(XMLContent.ToString()); m.Success; m = m.NextMatch() )
			{
				message = m.Groups[5].ToString();
				// Padding to at least four characters lets the Substring(0, 4) test below run on
				// short messages.
				if (message.Length < 4)
					message += "    ";
				try
				{
					// A failed conversion is logged, and the message keeps the current color.
					if ( Convert.ToInt32(m.Groups[1].ToString()) > this.lastMessageID )
					{
						color = "#000000";
						lastMessageID = Convert.ToInt32(m.Groups[1].ToString());
					}
				}
				catch (Exception e)
				{
					frmParent.LogErrors("CB", "5", e.Message + "\r\n" + e.StackTrace);
				}
				HTMLContent.Append("<SPAN style=\"color:" + color + "\"><A name=\"" + m.Groups[1].ToString() + "\" id=\"" + m.Groups[2].ToString() + "\">\r\n");
				// A /me message is shown as an emphasised action: "/me waves" from kim renders as
				// "kim waves". All other messages render as "<kim> text".
				if (message.Substring(0, 4) == "/me ")
					HTMLContent.Append(
						"\t<EM><A href=\"" + 
						userPreferences.Server + 							
						"index.pl?node_id=" + 
						m.Groups[3].ToString() + 
						"\" target=\"_blank\">" +
						m.Groups[4].ToString() + 
						"</A>\r\n\t" +
						message.Substring(4, message.Length-4) +
						"</EM><BR>\r\n</A></SPAN>\r\n");
				else
					HTMLContent.Append(
						"\t&lt;<A href=\"" + 
						userPreferences.Server + 							
						"index.pl?node_id=" + 
						m.Groups[3].ToString() + 
						"\" target=\"_blank\">" +
						m.Groups[4].ToString() + 
						"</A>&gt;\r\n\t" +
						m.Groups[5].ToString() +
						"<BR>\r\n</A></SPAN>\r\n");
			}
			// Empty means no message matched, for example after an empty or failed download.
			if ( HTMLContent.ToString() == "" )
				HTMLContent.Append("<EM>and all is quiet... </EM>\r\n");
			HTMLContent.Insert(0, 
				"<HTML>\r\n<HEAD>\r\n" +
				"<TITLE>Chatterbox: " + this.cboAvailableRooms.Text + ": " + topic + "</TITLE>\r\n" +
				"<META name=\"Generator\" content=\"E2 Link and Logger\">\r\n" +
				"<META name=\"Author\" content=\"Alex Sample\">\r\n" +
				"<LINK rel=\"stylesheet\" type=\"text/css\" href=\"" + userPreferences.Server + "styledef.css\">\r\n" +
				"</HEAD>\r\n\r\n<BODY>\r\n\r\n" + 
				"<SMALL>" + topic + "</SMALL><HR>\r\n\r\n"
				);
			HTMLContent.Append(
				"\r\n</BODY>\r\n\r\n</HTML>");
			// Decoding runs after the page is assembled, so &amp; anywhere becomes &. The &lt; and
			// &gt; written around sender names stay encoded.
			HTMLContent = new StringBuilder(HTMLDecode(HTMLContent.ToString()));
			HTMLContent = ParseHardLinks(HTMLContent);
			return HTMLContent;
		}
		/// <summary>
		/// Converts bracket links in two passes. First "[target|shown]" becomes a link to node
		/// target displaying shown. Then any remaining "[text]" links to node text. The pipe pass
		/// must come first, or the second pattern would take "target|shown" whole as the node name.
		/// </summary>
		private StringBuilder ParseHardLinks(StringBuilder HTMLContent)
		{
			string from1 = HTMLContent.ToString();
			string regex1 = "[\\[]([^\\]]+?)[\\|]([\\s\\S]+?)[\\]]";
			HTMLContent = new StringBuilder(
				Regex.Replace(from1, regex1, 
				"<A href=\"" + userPreferences.Server + "index.pl?node=${1}&lastnode_id=" + userPreferences.GetLastNodeID() + "\" title=\"${1}\" target=\"_blank\">${2}</a>")
				);
			string from2 = HTMLContent.ToString();
			string regex2 = "[\\[]([\\s\\S]+?)[\\]]";
			HTMLContent = new StringBuilder(
				Regex.Replace(from2, regex2, 
				"<A href=\"" + userPreferences.Server + "index.pl?node=${1}&lastnode_id=" + userPreferences.GetLastNodeID() + "\" title=\"${1}\" target=\"_blank\">${1}</a>")
				);
		
			return HTMLContent;
		}

		
		/// <summary>
		/// Must run on the UI thread because it rebinds the grid; RefreshOtherUsers reaches it
		/// through BeginInvoke. Each call builds a fresh table from otherUsersContent with one row
		/// per matching user element. The flag columns hold their symbol or a space.
		/// </summary>
		private void ParseOtherUsers()
		{
			DataSet ds = new DataSet("Other Users");
			DataTable dt = new DataTable("OtherUsers");
			dt.Columns.Add("Username", typeof(string));
			dt.Columns.Add("@", typeof(string));
			dt.Columns.Add("$", typeof(string));
			dt.Columns.Add("%", typeof(string));
			dt.Columns.Add("Ø", typeof(string));
			dt.Columns.Add("Room", typeof(string));
			dt.Columns.Add("XP", typeof(Int32));
			ds.Tables.Add(dt);

			Regex r, r2;
			Match m, m2;

			DataRow newRow = null;
			int count = 0;
			r = new Regex("<user([\\s\\S]+?)</user>",
				RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
			for (m = r.Match(otherUsersContent.ToString()); m.Success; m = m.NextMatch() )
			{
				// The full pattern requires a room element. Group 3 is the optional edev
				// attribute, so a missing attribute leaves the % column blank.
				r2 = new Regex("[\\s\\S]*?e2god=\"([01])\"[\\s\\S]*?ce=\"([01])\"[\\s\\S]*?(edev=\"[01]\")* xp=\"([\\-0-9]+)\"[\\s\\S]*?borged=\"([01])\"[\\s\\S]*?<e2link[\\s\\S]*?node_id=\"[0-9]+\"[\\s\\S]*?>([\\s\\S]+?)</e2link>[\\s\\S]*?<room[\\s\\S]*?node_id=\"([0-9]+)\">([\\s\\S]+?)</room>[\\s\\S]*?",
					RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
				m2 = r2.Match(m.Groups[0].ToString());
				if (m2.Success)
				{
					newRow = dt.NewRow();
					newRow["Username"] = m2.Groups[6].ToString();
					if (m2.Groups[1].ToString() == "1") newRow["@"] = "@"; else newRow["@"] = " ";
					if (m2.Groups[2].ToString() == "1") newRow["$"] = "$"; else newRow["$"] = " ";
					if (m2.Groups[3].ToString() == "edev=\"1\"") newRow["%"] = "%"; else newRow["%"] = " ";
					if (m2.Groups[5].ToString() == "1") newRow["Ø"] = "Ø"; else newRow["Ø"] = " ";
					newRow["Room"] = m2.Groups[8].ToString() + " (" + m2.Groups[7].ToString() + ")";
					newRow["XP"] = Convert.ToInt32(m2.Groups[4].ToString());
					dt.Rows.Add(newRow);
					count++;
				}
				else
				{
					// Fallback for users with no room element. The flags are read the same way and
					// the room is fixed to "outside (0)", the combo box's default entry. Users
					// matching neither pattern are only written to the console and are not
					// counted.
					r2 = new Regex("[\\s\\S]*?e2god=\"([01])\"[\\s\\S]*?ce=\"([01])\"[\\s\\S]*?(edev=\"[01]\")* xp=\"([\\-0-9]+)\"[\\s\\S]*?borged=\"([01])\"[\\s\\S]*?<e2link node_id=\"[0-9]+\">([\\s\\S]+?)</e2link>",
						RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
					m2 = r2.Match(m.Groups[0].ToString());
					if (m2.Success)
					{
						newRow = dt.NewRow();
						newRow["Username"] = m2.Groups[6].ToString();
						if (m2.Groups[1].ToString() == "1") newRow["@"] = "@"; else newRow["@"] = " ";
						if (m2.Groups[2].ToString() == "1") newRow["$"] = "$"; else newRow["$"] = " ";
						if (m2.Groups[3].ToString() == "edev=\"1\"") newRow["%"] = "%"; else newRow["%"] = " ";
						if (m2.Groups[5].ToString() == "1") newRow["Ø"] = "Ø"; else newRow["Ø"] = " ";
						newRow["Room"] = "outside (0)";
						newRow["XP"] = Convert.ToInt32(m2.Groups[4].ToString());
						dt.Rows.Add(newRow);
						count++;
					}
					else
						Console.WriteLine("Error parsing other users");
				}
			}
			// Binding a new DataSet replaces the grid contents. The caption count equals the
			// number of rows added.
			gridOtherUsers.SetDataBinding(ds, ds.Tables["OtherUsers"].TableName);
			gridOtherUsers.CaptionText = count + " Other Users Online";
		}
		/// <summary>
		/// Builds the private-message page from the "me" ticker. Group 3 is the rest of the msg
		/// start tag, checked for archive="1", and group 6 is the text between &lt;/from&gt; and
		/// &lt;txt&gt;, searched for a grp element. Archived messages are skipped unless
		/// ChatterboxShowArchive is 1.
		/// </summary>
		private StringBuilder ParsePrivateMessages(StringBuilder XMLContent)
		{
			StringBuilder HTMLContent = new StringBuilder();
			Regex r, r2;
			Match m, m2;
			int count = 0;
			string message = "";
			r=new Regex("<msg[\\s\\S]+?msg_id=\"([0-9]+)\"[\\s\\S]+?msg_time=\"([0-9]+)\"([\\s\\S]*?)>[\\s\\S]*?<from[\\s\\S]*?><e2link[\\s\\S]+?node_id=\"([0-9]+)\"[\\s\\S]*?>([\\s\\S]+?)</e2link>[\\s\\S]*?</from>([\\s\\S]*?)<txt[\\s\\S]*?>([\\s\\S]*?)</txt>[\\s\\S]*?</msg>",
				RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
			for (m = r.Match(XMLContent.ToString()); m.Success; m = m.NextMatch() )
			{
				count++;
				message = m.Groups[7].ToString();
				bool isArchive=false;
				if (m.Groups[3].ToString().IndexOf("archive=\"1\"") >0)
					isArchive=true;
				if (!isArchive  || userPreferences.ChatterboxShowArchive == 1)
				{
					if (message.Length < 4)
						message += "    ";
					HTMLContent.Append(
						"<SPAN id=\"msg_id:" + m.Groups[1].ToString() + " msg_time:" + m.Groups[2].ToString() + "\">\r\n");
					if (isArchive) HTMLContent.Append(
									   "\t<SPAN title=\"This message is Archived\">&#91;<B>A</B>&#93;</SPAN>\r\n");

					// Reply link to tmpPrivateMessages.htm?msg=name, with spaces as underscores;
					// axBrowserPrivateMessages_NavigateComplete2 turns it into a /msg command.
					HTMLContent.Append(

						"\t(<A href=\"tmpPrivateMessages.htm?msg=" + m.Groups[5].ToString().Replace(" "  ,"_")  + "\" title=\"Reply to " + m.Groups[5].ToString() + "\">r</A>)\r\n");
					// The greedy pattern takes the last e2link inside the grp. That group gets a
					// reply-all link ("ra") and a link to its node.
					r2 = new Regex("<grp[\\s\\S]*>[\\s\\S]*<e2link[\\s\\S]+node_id=\"([0-9]+)\">([\\s\\S]+)</e2link>[\\s\\S]*</grp>",
						RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
					m2 = r2.Match(m.Groups[6].ToString());
					if (m2.Success)
						HTMLContent.Append(
							"\t(<A href=\"tmpPrivateMessages.htm?msg=" + m2.Groups[2].ToString().Replace(" " , "_") + "\" title=\"Reply to " + m2.Groups[2].ToString() + "\">ra</A>)\r\n" +
							"\t(<A href=\"" + userPreferences.Server + "index.pl?node_id=" + m2.Groups[1].ToString() + "\" target=\"_blank\">" + m2.Groups[2].ToString() + "</A>)\r\n"
							);
					HTMLContent.Append(
						"\t<EM><A href=\"" + 
						 userPreferences.Server + 
						"index.pl?node_id=" + 
						m.Groups[4].ToString() + 
						"\" target=\"_blank\">" +
						m.Groups[5].ToString() + 
						"</A> says </EM>\r\n" +
						"\t"+
						m.Groups[7].ToString() +
						 "<BR>\r\n</SPAN>\r\n"
						);
				}
			}
			HTMLContent.Insert(0, 
				"<HTML>\r\n<HEAD>\r\n" +
				"<TITLE>Private Messages</TITLE>\r\n" +
				"<META name=\"Generator\" content=\"E2 Link and Logger Client\">\r\n" +
				"<META name=\"Author\" content=\"Alex Sample\">\r\n" +
				"<LINK rel=\"stylesheet\" type=\"text/css\" href=\"" + userPreferences.Server + "styledef.css\">\r\n" +
				"</HEAD>\r\n\r\n<BODY>\r\n\r\n");
			HTMLContent.Append(
				"\r\n</BODY>\r\n\r\n</HTML>");
			HTMLContent = new StringBuilder(HTMLDecode(HTMLContent.ToString()));
			HTMLContent = ParseHardLinks(HTMLContent);
			return HTMLContent;
		}
		/// <summary>
		/// Endless loop, stopped only by Abort in frmChatterbox_Closed.
		/// </summary>
		private void PrivateMessagesRefresher()
		{
			Thread.Sleep(1000);
			while (true)
			{
				RefreshPrivateMessages(false);
				Thread.Sleep(userPreferences.ChatterboxPrivateRefresh);
			}
		}

		/// <summary>
		/// Entry point for the Talk button thread. The button is disabled while the request runs,
		/// the text is posted if the box has any, and then the box is cleared. Download reports its
		/// own failures, so the box is cleared either way.
		/// </summary>
		private void RefreshChatterbox()
		{
			cmdTalk.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
			if (txtTalk.Text + "" == "")
				RefreshChatterbox(false);
			else
				RefreshChatterbox(true);
			txtTalk.Text = "";
			cmdTalk.Enabled = true;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Polls the current room (backtime 10, links_noparse 1), rebuilds the page, writes it and
		/// shows it. Example: if lastMessageID is 500 and messages 501 and 502 arrive, the URL ends
		/// in "#500" and the view jumps to message 500. Any exception is logged, and the browser
		/// keeps its current page.
		/// </summary>
		private void RefreshChatterbox(bool doPost)
		{
			try
			{
				int oldlast = lastMessageID;
				NameValueCollection queryStr = new NameValueCollection();
				queryStr.Add("node", "Universal Message XML Ticker");
				queryStr.Add("backtime", "10");
				queryStr.Add("for_node", roomID + "");
				queryStr.Add("links_noparse", "1");
				StringBuilder HTMLContent = Download(userPreferences.Server + "index.pl", queryStr, doPost);
				HTMLContent = ParseChatterbox(HTMLContent);
				this.OutputHTML(HTMLContent, 1);
				// Placeholder passed for Navigate's optional flags, target frame, post data and
				// headers.
				Object oMissing = new Object();
				axBrowserChatterbox.Navigate("file:///" + Directory.GetCurrentDirectory() + "/temp/tmpChatterbox.htm#"+ oldlast, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
			}
			catch (Exception e)
			{
				frmParent.LogErrors("CB", "6", e.Message + "\r\n" + e.StackTrace);
			}


		}
		/// <summary>
		/// Downloads on the calling worker thread, then queues parsing and grid binding on the UI
		/// thread. BeginInvoke returns without waiting for them. Exceptions from BeginInvoke, such
		/// as when the form has no handle, are ignored.
		/// </summary>
		private void RefreshOtherUsers()
		{
			this.Cursor = Cursors.WaitCursor;
			NameValueCollection queryStr = new NameValueCollection();
			queryStr.Add("node", "Other Users XML Ticker II");
			otherUsersContent = Download(userPreferences.Server + "index.pl", queryStr, false);
			try 
			{
				MethodInvoker method=new MethodInvoker(this.ParseOtherUsers);
				this.BeginInvoke(method);
			}
			catch (Exception) 
			{
			}
			this.Cursor = Cursors.Default;
		}
		private void RefreshPrivateMessages()
		{
			this.Cursor = Cursors.WaitCursor;
			RefreshPrivateMessages(false);
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Polls messages addressed to "me", rebuilds the page and shows it. With for_node "me",
		/// Download logs failures without showing a dialog.
		/// </summary>
		private void RefreshPrivateMessages(bool doPost)
		{
			NameValueCollection queryStr = new NameValueCollection();
			queryStr.Add("node", "Universal Message XML Ticker");
			queryStr.Add("for_node", "me");
			queryStr.Add("links_noparse", "1");
			StringBuilder m = this.Download(userPreferences.Server + "index.pl", queryStr, false);
			m = this.ParsePrivateMessages(m);
			this.OutputHTML(m, 0);
			Object oMissing = new Object();
			axBrowserPrivateMessages.Navigate("file:///" + Directory.GetCurrentDirectory() + "/temp/tmpPrivateMessages.htm", ref oMissing, ref oMissing, ref oMissing, ref oMissing);
		}

		/// <summary>
		/// Decodes a fixed, case-sensitive set of percent escapes; %26, %3C, %3E and %22 become
		/// HTML entities. Order matters: %25 is handled after %20, so "%2520" becomes "%20", not a
		/// space.
		/// </summary>
		private string URLDecode(string str)
		{
			str = str.Replace("%20", " ");
			str = str.Replace("%26", "&amp;");
			str = str.Replace("%3C", "&lt;");
			str = str.Replace("%3E", "&gt;");
			str = str.Replace("%22", "&quot;");
			str = str.Replace("%23", "#");
			str = str.Replace("%24", "$");
			str = str.Replace("%25", "%");
			str = str.Replace("%27", "'");
			str = str.Replace("%2B", "+");
			str = str.Replace("%2C", ",");
			str = str.Replace("%2F", "/");
			str = str.Replace("%3A", ":");
			str = str.Replace("%3D", "=");
			str = str.Replace("%3F", "?");
			str = str.Replace("%40", "@");
			str = str.Replace("%5B", "[");
			str = str.Replace("%5C", "\\");
			str = str.Replace("%5D", "]");
			str = str.Replace("%5E", "^");
			str = str.Replace("%60", "`");
			str = str.Replace("%7B", "{");
			str = str.Replace("%7C", "|");
			str = str.Replace("%7D", "}");
			str = str.Replace("%7E", "~");
			return str;
		}

		private void cmdTalk_Click(object sender, System.EventArgs e)
		{
			// The post runs on its own thread so the form stays responsive while it waits.
			threadSingleChatterbox = new Thread(new ThreadStart(this.RefreshChatterbox));
			threadSingleChatterbox.Start();
		}

		/// <summary>
		/// Runs on the UI thread and blocks it for the room-change post and the refresh. Example:
		/// "outside (0)" has length 11 and '(' at index 8, so roomID = Substring(9, 11-2-8) = "0".
		/// </summary>
		private void cboAvailableRooms_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			string selectedRoom = cboAvailableRooms.Text;
			string selectedRoomTitle = "";
			int dashIndex = selectedRoom.LastIndexOf("(");
			roomID = selectedRoom.Substring(dashIndex + 1, selectedRoom.Length - 2 - dashIndex);
			// This one id is replaced by "0", so both the change request and later polls use room
			// 0.
			if (roomID == "1102338")
				roomID = "0";
			selectedRoomTitle = selectedRoom.Substring(0, dashIndex-2);
			NameValueCollection queryStr = new NameValueCollection();
			queryStr.Add("node_id", roomID);
			queryStr.Add("sexiscool", "go");
			queryStr.Add("changeroom", roomID);

			// A failed change request is logged, and the chatterbox is refreshed with the new
			// roomID regardless.
			try
			{
				webClient.UploadValues(userPreferences.Server + "index.pl", "POST", queryStr);
			}
			catch (WebException df)
			{
				frmParent.LogErrors("CB", "7", df.Message + "\r\n" + df.StackTrace);
			}
			RefreshChatterbox(false);
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Opens the inbox page in the system's default handler, outside the form.
		/// </summary>
		private void lblMessageInbox_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblMessageInbox.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=Message Inbox&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		/// <summary>
		/// Aborts the three polling loops. One-off threads started from the links and the Talk
		/// button are not aborted here.
		/// </summary>
		private void frmChatterbox_Closed(object sender, System.EventArgs e)
		{
			threadChatterbox.Abort();
			threadPrivateMessages.Abort();
			threadOtherUsers.Abort();
			this.Dispose();
		}

		private void lblRoomsRefresh_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			threadAvailableRooms = new Thread(new ThreadStart(this.GetAvailableRooms));
			threadAvailableRooms.Start();
		}

		/// <summary>
		/// Pages in the temp folder load inside the control. Every other navigation is cancelled,
		/// and http or https ones are handed to the shell instead.
		/// </summary>
		private void axBrowserChatterbox_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			string url = e.uRL.ToString();
			if (IsTempPage(url))
				return;
			e.cancel = true;
			if (IsWebUrl(url))
				System.Diagnostics.Process.Start(url);
		}

		/// <summary>
		/// Same rule as the chatterbox browser. Reply links point at tmpPrivateMessages.htm in the
		/// temp folder, so they load here and fire NavigateComplete2.
		/// </summary>
		private void axBrowserPrivateMessages_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			string url = e.uRL.ToString();
			if (IsTempPage(url))
				return;
			e.cancel = true;
			if (IsWebUrl(url))
				System.Diagnostics.Process.Start(url);
		}

		private bool IsTempPage(string url)
		{
			int end = url.IndexOfAny(new char[] {'?', '#'});
			if (end >= 0)
				url = url.Substring(0, end);
			try
			{
				Uri uri = new Uri(url);
				if (!uri.IsFile)
					return false;
				string folder = Path.GetFullPath(Directory.GetCurrentDirectory() + "/temp");
				string dir = Path.GetDirectoryName(Path.GetFullPath(uri.LocalPath));
				return String.Compare(dir, folder, true) == 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Any URL that cannot be parsed counts as not web, so its navigation is simply cancelled.
		/// </summary>
		private static bool IsWebUrl(string url)
		{
			try
			{
				Uri uri = new Uri(url);
				return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Column 0 is Username and column 5 is Room. The room is already in the combo box's "name
		/// (id)" form, so lblRoom_LinkClicked can match it directly.
		/// </summary>
		private void gridOtherUsers_CurrentCellChanged(object sender, System.EventArgs e)
		{
			lblPrivateMessage.Text = "/msg " + gridOtherUsers[gridOtherUsers.CurrentCell.RowNumber, 0].ToString().Replace(" " , "_");
			lblRoom.Text = "Visit Room: " + gridOtherUsers[gridOtherUsers.CurrentCell.RowNumber, 5].ToString();
		}

		private void lblPrivateMessage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The placeholder "Select Row Above" fails this prefix check, so nothing happens until
			// a row has been chosen.
			if (lblPrivateMessage.Text.Substring(0, 5) == "/msg ")
				txtTalk.Text = lblPrivateMessage.Text + " ";
		}

		/// <summary>
		/// Removes the 12-character "Visit Room: " prefix to get a "name (id)" entry and adds it to
		/// the box if it is missing. It then selects that entry and, only when the text changed,
		/// calls the room-change handler.
		/// </summary>
		private void lblRoom_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			string oldRoom = cboAvailableRooms.Text;
			if (lblRoom.Text.Substring(0, 12) == "Visit Room: ")
			{
				if (cboAvailableRooms.Items.Contains(lblRoom.Text.Substring(12, lblRoom.Text.Length-12)))
				{
					cboAvailableRooms.SelectedItem = lblRoom.Text.Substring(12, lblRoom.Text.Length-12);
					cboAvailableRooms.Text = lblRoom.Text.Substring(12, lblRoom.Text.Length-12);
				}
				else
				{
					cboAvailableRooms.Items.Add(lblRoom.Text.Substring(12, lblRoom.Text.Length-12));
					cboAvailableRooms.SelectedItem = lblRoom.Text.Substring(12, lblRoom.Text.Length-12);
					cboAvailableRooms.Text = lblRoom.Text.Substring(12, lblRoom.Text.Length-12);
				}
				if (oldRoom != cboAvailableRooms.Text)
					cboAvailableRooms_SelectedIndexChanged(sender, e);
			}
		}

		/// <summary>
		/// Turns a reply link into a /msg command in the talk box. For
		/// ...tmpPrivateMessages.htm?msg=some_user, everything after "?msg=" is taken, giving "/msg
		/// some_user ". The Console lines only trace the values used.
		/// </summary>
		private void axBrowserPrivateMessages_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			string url = e.uRL.ToString();
			if (url.IndexOf("?msg") > 0)
			{
				Console.WriteLine(url);
				Console.WriteLine(url.Length);
				Console.WriteLine(url.IndexOf("?msg="));
				Console.WriteLine(url.IndexOf("?msg=") + 5);
				txtTalk.Text = "/msg " + url.Substring(url.IndexOf("?msg=") + 5, url.Length - (url.IndexOf("?msg=") + 5)) + " ";
			}
		}
	}
}
