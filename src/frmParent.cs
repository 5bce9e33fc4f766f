/*
 * The MDI main window of the client. Main registers a logger for unhandled UI exceptions and runs
 * the form. On Load, the form shows a login dialog and builds the UserPreferences object that
 * every child form receives by ref. It then starts two threads: one compares the hard-coded client
 * version with the version the server publishes, and one refreshes LowWU rows in the local Access
 * database at most once a week. Menu items, toolbar buttons and the nodelet drop-down all route to
 * the same handlers, and each handler opens a new child window with the next ID. Deleting a user
 * and closing the window write to the database directly, and failures are appended to error.log
 * through LogErrors.
 */
namespace E2LinkAndLogger
{
    #region Using Directives
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using AxSHDocVw;
    using System.IO;
    using Microsoft.Win32;
    using System.Data;
    using System.Data.OleDb;
    using System.Text.RegularExpressions;
    using System.Text;
    using System.Net;
    using System.Collections.Specialized;
    using System.Threading;
    #endregion
    #region Public classes
    /// <summary>
    /// Top-level window and owner of all child forms. IsMdiContainer is set in InitializeComponent,
    /// and menuWindow.MdiList lists the open children under the Window menu.
    /// </summary>
    public class frmParent : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared preferences for the logged-in user. It is null until the first successful login
        /// and is replaced on every later login. It is passed by ref to each child and dialog
        /// constructor, and the two background threads read Server from it.
        /// </summary>
        private UserPreferences userPreferences;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuFile;
        private System.Windows.Forms.MenuItem menuFileNew;
        private System.Windows.Forms.MenuItem menuFileClose;
        private System.Windows.Forms.MenuItem menuWindow;
        private System.Windows.Forms.MenuItem menuEdit;
        private System.Windows.Forms.MenuItem menuEditPreferences;
        private System.Windows.Forms.MenuItem menuView;
        private System.Windows.Forms.MenuItem menuViewChatterbox;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem menuWindowCascade;
        private System.Windows.Forms.MenuItem menuWindowTileHorizontal;
        private System.Windows.Forms.MenuItem menuWindowTileVertical;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        /// <summary>
        /// Counter behind NextID. frmParent_Load resets it to 0, so child IDs start again from 1
        /// after each login.
        /// </summary>
        private int childID;
        private System.Windows.Forms.MenuItem menuViewNodeTracker;
        /// <summary>
        /// These public fields hold only the most recently opened instance of each kind of window.
        /// Opening another one overwrites the reference but does not close the earlier window.
        /// </summary>
        public frmLogin login;
        public frmChatterbox chatterbox;
        private System.Windows.Forms.MenuItem mnuViewSoftLinker;
        public frmNodeTracker nodeTracker;
        public frmSoftlinker softLinker;
        public frmLogViewer logViewer;
        public frmAbout aboutBox;
        public frmViewerEditor scratchpad;
        public frmNewWriteups newWriteups;
        public frmCoolArchive coolArchive;
        public frmEditorCools editorCools;
        public frmBestUsers bestUsers;
        public frmNodeHeaven nodeHeaven;
        public frmRandomNodes randomNodes;
        public frmUserSearch userSearch;
        public frmSoftlinkASearch softlinkASearch;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ToolBarButton cmdLogin;
        private System.Windows.Forms.ToolBarButton spacer1;
        private System.Windows.Forms.ToolBarButton cmdNodeTracker;
        private System.Windows.Forms.ToolBarButton cmdSoftLinker;
        private System.Windows.Forms.ToolBarButton cmdChatterbox;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.MenuItem mnuViewScratchpad;
        private System.Windows.Forms.ToolBarButton cmdScratchpad;
        private System.Windows.Forms.ToolBarButton spacer2;
        private System.Windows.Forms.ToolBarButton cmdPreferences;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuViewCoolArchive;
        private System.Windows.Forms.ToolBarButton cmdHelp;
        private System.Windows.Forms.MenuItem menuViewEditorCools;
        private System.Windows.Forms.MenuItem menuViewBestUsers;
        private System.Windows.Forms.ComboBox cboNodelets;
        private System.Windows.Forms.MenuItem menuViewNewWritups;
        private System.Windows.Forms.MenuItem menuViewNodeHeaven;
        private System.Windows.Forms.MenuItem menuViewRandomNodes;
        private System.Windows.Forms.MenuItem menuViewUserSearch;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.ToolBarButton cmdLogViewer;

        /// <summary>
        /// Last Preferences dialog created by menuEditPreferences_Click.
        /// </summary>
        public frmPreferences userPrefs;

        public frmParent()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// Standard designer disposal: the components container owns imageList1, so disposing it
        /// frees the toolbar images before the base form is disposed.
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
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmParent));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuFileNew = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuFileClose = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuEdit = new System.Windows.Forms.MenuItem();
            this.menuEditPreferences = new System.Windows.Forms.MenuItem();
            this.menuView = new System.Windows.Forms.MenuItem();
            this.menuViewChatterbox = new System.Windows.Forms.MenuItem();
            this.menuViewNodeTracker = new System.Windows.Forms.MenuItem();
            this.mnuViewSoftLinker = new System.Windows.Forms.MenuItem();
            this.mnuViewScratchpad = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuViewCoolArchive = new System.Windows.Forms.MenuItem();
            this.menuViewEditorCools = new System.Windows.Forms.MenuItem();
            this.menuViewBestUsers = new System.Windows.Forms.MenuItem();
            this.menuViewNewWritups = new System.Windows.Forms.MenuItem();
            this.menuViewNodeHeaven = new System.Windows.Forms.MenuItem();
            this.menuViewRandomNodes = new System.Windows.Forms.MenuItem();
            this.menuViewUserSearch = new System.Windows.Forms.MenuItem();
            this.menuWindow = new System.Windows.Forms.MenuItem();
            this.menuWindowCascade = new System.Windows.Forms.MenuItem();
            this.menuWindowTileHorizontal = new System.Windows.Forms.MenuItem();
            this.menuWindowTileVertical = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.spacer1 = new System.Windows.Forms.ToolBarButton();
            this.cmdLogin = new System.Windows.Forms.ToolBarButton();
            this.cmdChatterbox = new System.Windows.Forms.ToolBarButton();
            this.cmdNodeTracker = new System.Windows.Forms.ToolBarButton();
            this.cmdSoftLinker = new System.Windows.Forms.ToolBarButton();
            this.cmdScratchpad = new System.Windows.Forms.ToolBarButton();
            this.cmdLogViewer = new System.Windows.Forms.ToolBarButton();
            this.spacer2 = new System.Windows.Forms.ToolBarButton();
            this.cmdPreferences = new System.Windows.Forms.ToolBarButton();
            this.cmdHelp = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.cboNodelets = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.menuFile,
                                                                                      this.menuEdit,
                                                                                      this.menuView,
                                                                                      this.menuWindow,
                                                                                      this.menuItem4});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuFileNew,
                                                                                     this.menuItem3,
                                                                                     this.menuFileClose,
                                                                                     this.menuItem1,
                                                                                     this.menuItem2});
            this.menuFile.Text = "&File";
            // 
            // menuFileNew
            // 
            this.menuFileNew.Index = 0;
            this.menuFileNew.Text = "&New User";
            this.menuFileNew.Click += new System.EventHandler(this.menuFileNew_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "&Delete User";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click_2);
            // 
            // menuFileClose
            // 
            this.menuFileClose.Index = 2;
            this.menuFileClose.Text = "&Close";
            this.menuFileClose.Click += new System.EventHandler(this.menuFileClose_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            this.menuItem2.Text = "E&xit";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuEdit
            // 
            this.menuEdit.Index = 1;
            this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuEditPreferences});
            this.menuEdit.Text = "&Edit";
            // 
            // menuEditPreferences
            // 
            this.menuEditPreferences.Index = 0;
            this.menuEditPreferences.Text = "&Preferences";
            this.menuEditPreferences.Click += new System.EventHandler(this.menuEditPreferences_Click);
            // 
            // menuView
            // 
            this.menuView.Index = 2;
            this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuViewChatterbox,
                                                                                     this.menuViewNodeTracker,
                                                                                     this.mnuViewSoftLinker,
                                                                                     this.mnuViewScratchpad,
                                                                                     this.menuItem10,
                                                                                     this.menuItem9,
                                                                                     this.menuViewCoolArchive,
                                                                                     this.menuViewEditorCools,
                                                                                     this.menuViewBestUsers,
                                                                                     this.menuViewNewWritups,
                                                                                     this.menuViewNodeHeaven,
                                                                                     this.menuViewRandomNodes,
                                                                                     this.menuViewUserSearch});
            this.menuView.Text = "&View";
            // 
            // menuViewChatterbox
            // 
            this.menuViewChatterbox.Index = 0;
            this.menuViewChatterbox.Text = "&Chatterbox";
            this.menuViewChatterbox.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuViewNodeTracker
            // 
            this.menuViewNodeTracker.Index = 1;
            this.menuViewNodeTracker.Text = "Node &Tracker";
            this.menuViewNodeTracker.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // mnuViewSoftLinker
            // 
            this.mnuViewSoftLinker.Index = 2;
            this.mnuViewSoftLinker.Text = "&Soft Linker";
            this.mnuViewSoftLinker.Click += new System.EventHandler(this.menuItem3_Click_1);
            // 
            // mnuViewScratchpad
            // 
            this.mnuViewScratchpad.Index = 3;
            this.mnuViewScratchpad.Text = "Writeup Editor/Scratch Pad";
            this.mnuViewScratchpad.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 4;
            this.menuItem10.Text = "Log Viewer";
            this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 5;
            this.menuItem9.Text = "-";
            // 
            // menuViewCoolArchive
            // 
            this.menuViewCoolArchive.Index = 6;
            this.menuViewCoolArchive.Text = "Cool Archive";
            this.menuViewCoolArchive.Click += new System.EventHandler(this.menuViewCoolArchive_Click);
            // 
            // menuViewEditorCools
            // 
            this.menuViewEditorCools.Index = 7;
            this.menuViewEditorCools.Text = "Editor Cools";
            this.menuViewEditorCools.Click += new System.EventHandler(this.menuViewEditorCools_Click);
            // 
            // menuViewBestUsers
            // 
            this.menuViewBestUsers.Index = 8;
            this.menuViewBestUsers.Text = "Everything\'s Best Users";
            this.menuViewBestUsers.Click += new System.EventHandler(this.menuViewBestUsers_Click);
            // 
            // menuViewNewWritups
            // 
            this.menuViewNewWritups.Index = 9;
            this.menuViewNewWritups.Text = "&New Writeups";
            this.menuViewNewWritups.Click += new System.EventHandler(this.menuViewNewWriteups_Click);
            // 
            // menuViewNodeHeaven
            // 
            this.menuViewNodeHeaven.Index = 10;
            this.menuViewNodeHeaven.Text = "Node Heaven";
            this.menuViewNodeHeaven.Click += new System.EventHandler(this.menuViewNodeHeaven_Click);
            // 
            // menuViewRandomNodes
            // 
            this.menuViewRandomNodes.Index = 11;
            this.menuViewRandomNodes.Text = "Random Nodes";
            this.menuViewRandomNodes.Click += new System.EventHandler(this.menuViewRandomNodes_Click);
            // 
            // menuViewUserSearch
            // 
            this.menuViewUserSearch.Index = 12;
            this.menuViewUserSearch.Text = "User Search";
            this.menuViewUserSearch.Click += new System.EventHandler(this.menuViewUserSearch_Click);
            // 
            // menuWindow
            // 
            this.menuWindow.Index = 3;
            this.menuWindow.MdiList = true;
            this.menuWindow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.menuWindowCascade,
                                                                                       this.menuWindowTileHorizontal,
                                                                                       this.menuWindowTileVertical});
            this.menuWindow.Text = "&Window";
            // 
            // menuWindowCascade
            // 
            this.menuWindowCascade.Index = 0;
            this.menuWindowCascade.Text = "&Cascade";
            this.menuWindowCascade.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuWindowTileHorizontal
            // 
            this.menuWindowTileHorizontal.Index = 1;
            this.menuWindowTileHorizontal.Text = "Tile &Horizontal";
            this.menuWindowTileHorizontal.Click += new System.EventHandler(this.menuWindowTileHorizontal_Click);
            // 
            // menuWindowTileVertical
            // 
            this.menuWindowTileVertical.Index = 2;
            this.menuWindowTileVertical.Text = "Tile &Vertical";
            this.menuWindowTileVertical.Click += new System.EventHandler(this.menuWindowTileVertical_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 4;
            this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.menuItem8,
                                                                                      this.menuItem5,
                                                                                      this.menuItem6,
                                                                                      this.menuItem7});
            this.menuItem4.Text = "&Help";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 0;
            this.menuItem8.Text = "Visit Writeup";
            this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "Contents";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 2;
            this.menuItem6.Text = "-";
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 3;
            this.menuItem7.Text = "About";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                        this.spacer1,
                                                                                        this.cmdLogin,
                                                                                        this.cmdChatterbox,
                                                                                        this.cmdNodeTracker,
                                                                                        this.cmdSoftLinker,
                                                                                        this.cmdScratchpad,
                                                                                        this.cmdLogViewer,
                                                                                        this.spacer2,
                                                                                        this.cmdPreferences,
                                                                                        this.cmdHelp});
            this.toolBar1.ButtonSize = new System.Drawing.Size(16, 16);
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(632, 25);
            this.toolBar1.TabIndex = 0;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // spacer1
            // 
            this.spacer1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // cmdLogin
            // 
            this.cmdLogin.ImageIndex = 0;
            this.cmdLogin.ToolTipText = "Login as different user";
            // 
            // cmdChatterbox
            // 
            this.cmdChatterbox.ImageIndex = 1;
            this.cmdChatterbox.ToolTipText = "Chatterbox";
            // 
            // cmdNodeTracker
            // 
            this.cmdNodeTracker.ImageIndex = 2;
            this.cmdNodeTracker.ToolTipText = "Node Tracker";
            // 
            // cmdSoftLinker
            // 
            this.cmdSoftLinker.ImageIndex = 3;
            this.cmdSoftLinker.ToolTipText = "Soft Linker";
            // 
            // cmdScratchpad
            // 
            this.cmdScratchpad.ImageIndex = 4;
            this.cmdScratchpad.ToolTipText = "Writeup Editor/Scratch Pad";
            // 
            // cmdLogViewer
            // 
            this.cmdLogViewer.ImageIndex = 7;
            this.cmdLogViewer.ToolTipText = "Log Viewer";
            // 
            // spacer2
            // 
            this.spacer2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // cmdPreferences
            // 
            this.cmdPreferences.ImageIndex = 5;
            this.cmdPreferences.ToolTipText = "Preferences";
            // 
            // cmdHelp
            // 
            this.cmdHelp.ImageIndex = 6;
            this.cmdHelp.ToolTipText = "Help";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // cboNodelets
            // 
            this.cboNodelets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboNodelets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNodelets.Items.AddRange(new object[] {
                                                             "- Select Nodelet -",
                                                             "Chatterbox",
                                                             "Cool Archive",
                                                             "Editor Cools",
                                                             "Everything\'s Best Users",
                                                             "Help",
                                                             "Log Viewer",
                                                             "New Writeups",
                                                             "Node Heaven",
                                                             "Node Tracker",
                                                             "Preferences",
                                                             "Random Nodes",
                                                             "Soft Linker",
                                                             "User Search",
                                                             "Writeup Editor/Scratchpad"});
            this.cboNodelets.Location = new System.Drawing.Point(440, 2);
            this.cboNodelets.Name = "cboNodelets";
            this.cboNodelets.Size = new System.Drawing.Size(184, 21);
            this.cboNodelets.TabIndex = 1;
            this.cboNodelets.SelectedIndexChanged += new System.EventHandler(this.cboNodelets_SelectedIndexChanged);
            // 
            // frmParent
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(632, 425);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.cboNodelets,
                                                                          this.toolBar1});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu1;
            this.Name = "frmParent";
            this.Text = "E2 Link and Logger Client";
            this.Load += new System.EventHandler(this.frmParent_Load);
            this.Closed += new System.EventHandler(this.frmParent_Closed);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Windows Forms, and the ActiveX browser control referenced through AxSHDocVw, need the UI
        /// thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The handler is attached before Application.Run, so exceptions raised in UI event
            // handlers are logged instead of ending the message loop.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.Run(new frmParent());
            // The child windows' refresher threads would keep the program running after its main window closes
            Environment.Exit(0);
        }

        /// <summary>
        /// Records the exception's message and stack trace with LogErrors. Nothing is rethrown, so
        /// the application keeps running after the failed event.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            LogErrors("PT", "50", e.Exception.Message + "\r\n" + e.Exception.StackTrace);
        }

        /// <summary>
        /// Opens a new Chatterbox child every time it is called, so repeated clicks give several
        /// independent windows. The wait cursor covers the construction and first paint, which can
        /// be slow.
        /// </summary>
        private void menuItem4_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            chatterbox = new frmChatterbox(NextID(), ref userPreferences);
            chatterbox.MdiParent = this;
            chatterbox.Show();
            chatterbox.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Pre-increments, so the first ID after a login is 1. Modal dialogs such as Preferences
        /// also take an ID.
        /// </summary>
        private int NextID()
        {
            childID++;
            return childID;
        }

        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            // The three Window-menu layouts call LayoutMdi and then repaint so the rearranged
            // children are redrawn at once.
            LayoutMdi(MdiLayout.Cascade);
            this.Refresh();
        }

        private void menuWindowTileHorizontal_Click(object sender, System.EventArgs e)
        {
            LayoutMdi(MdiLayout.TileHorizontal);
            this.Refresh();
        }

        private void menuWindowTileVertical_Click(object sender, System.EventArgs e)
        {
            LayoutMdi(MdiLayout.TileVertical);
            this.Refresh();
        }

        /// <summary>
        /// Closes only the focused child. When no child is open, nothing happens.
        /// </summary>
        private void menuFileClose_Click(object sender, System.EventArgs e)
        {
            if (ActiveMdiChild != null)
                ActiveMdiChild.Close();
        }

        /// <summary>
        /// Closing the main form raises frmParent_Closed, which may clear the stored password
        /// before disposal.
        /// </summary>
        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens a new Node Tracker child in the same way as the Chatterbox handler.
        /// </summary>
        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            nodeTracker = new frmNodeTracker(NextID(), ref userPreferences);
            nodeTracker.MdiParent = this;
            nodeTracker.Show();
            nodeTracker.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Runs at startup and again on every re-login from menuFileNew_Click. It sets up the user
        /// session and then starts the background work.
        /// </summary>
        private void frmParent_Load(object sender, System.EventArgs e)
        {
            // Resetting the counter here means window IDs are unique only within one login
            // session.
            childID = 0;
            login = new frmLogin();
            // Starting from Retry guarantees the login dialog appears at least once. Any result
            // other than OK or Cancel shows the dialog again.
            DialogResult userIntent = DialogResult.Retry;
            while (userIntent != DialogResult.OK)
            {
                userIntent = login.ShowDialog(this);
                if (userIntent == DialogResult.Cancel)
                {
                    login.Dispose();
                    // A null userPreferences means no session has ever existed, so the program has
                    // to shut down. Disposal is queued with BeginInvoke so it runs after Load
                    // returns; destroying the main form then ends Application.Run.
                    if (userPreferences == null)
                    {
                        BeginInvoke(new MethodInvoker(Dispose));
                        return;
                    }
                    break;
                }
            }
            // The preferences are built from the username and password typed in the dialog. This
            // must happen before the threads start, because both threads read
            // userPreferences.Server.
            userPreferences = new UserPreferences(login.cboUsername.Text, login.txtPassword.Text);
            login.Dispose();

            // The update check runs on its own thread so the server request does not hold up the
            // UI. These threads are not marked as background threads.
            Thread updateCheckThread = new Thread(new ThreadStart(CheckForUpdate));
            updateCheckThread.Start();

            Thread lowWUThread = new Thread(new ThreadStart(GetLowWUs));
            lowWUThread.Start();

            // Selecting the placeholder raises SelectedIndexChanged. Its text falls into the
            // handler's default case, so no window opens.
            cboNodelets.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs on a worker thread. It fetches an XML ticker, keeps the last three parent entries,
        /// and writes them into rows LowWU1 to LowWU3. It then stamps LastLowWUDate and reloads the
        /// preferences. The work is done only if the last refresh is more than seven days old.
        /// </summary>
        private void GetLowWUs()
        {
            if (userPreferences.LastLowWUDate < DateTime.Now.AddDays(-7))
            {
                try
                {
                    //// Get low WUs
                    WebClient wcLowWUs = new WebClient();
                    // The query values go in the URL query string, and DownloadData issues a GET
                    // to index.pl on the configured server.
                    wcLowWUs.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    byte[] rClientUpdateResult;
                    NameValueCollection myQueryStringCUC = new NameValueCollection();
                    myQueryStringCUC.Add("node", "User Search XML Ticker II");
                    myQueryStringCUC.Add("searchuser", "lannolio");
                    myQueryStringCUC.Add("limit", "20");
                    myQueryStringCUC.Add("sort", "rep");
                    myQueryStringCUC.Add("startat", "47");
                    wcLowWUs.QueryString = myQueryStringCUC;
                    rClientUpdateResult = wcLowWUs.DownloadData(userPreferences.Server + "index.pl");
                    // The response is decoded as ASCII, so any non-ASCII byte in a title becomes
                    // '?'.
                    StringBuilder xmlLowWUs = new StringBuilder(System.Text.Encoding.ASCII.GetString(rClientUpdateResult));

                    //// Parse them piecemeal
                    Hashtable hashTitles = new Hashtable();
                    Hashtable hashNodeIDs = new Hashtable();
                    // Starting at -1 means the first match gets key 0, so after the loop
                    // parentCount is the key of the last match, one less than the match count.
                    int parentCount = -1;
                    // Get hashtables to verify each parent element
                    Regex regexSection = new Regex("<parent[\\s\\S]*?<e2link[\\s\\S]*?node_id=\"([0-9]+)\"[\\s\\S]*?>([\\s\\S]+?)</e2link></parent>", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    // Each match captures the node_id digits in group 1 and the link text, used as
                    // the title, in group 2. The lazy quantifiers keep each match inside one
                    // parent element.
                    Match matchSection = regexSection.Match(xmlLowWUs.ToString());
                    matchSection = regexSection.Match(xmlLowWUs.ToString());
                    while (matchSection.Success)
                    {
                        parentCount++;
                        hashTitles.Add(parentCount, matchSection.Groups[2].ToString());
                        hashNodeIDs.Add(parentCount, matchSection.Groups[1].ToString());
                        matchSection = matchSection.NextMatch();
                    }
                    // Remove verification rows
                    for (int i = 0; i <= parentCount - 3; i++)
                    {
                        hashTitles.Remove(i);
                        hashNodeIDs.Remove(i);
                    }

                    // Update pref data
                    OleDbConnection accessConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" +
                        "Data Source=" + Directory.GetCurrentDirectory() + @"\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=" + "notset");
                    accessConnection.Open();
                    // Entry i maps to key parentCount-2+i and to row LowWU(i+1). With five
                    // matches, LowWU1 gets key 2, LowWU2 gets key 3 and LowWU3 gets key 4. The
                    // rows must already exist, because UPDATE inserts nothing.
                    for (int i = 0; i < hashTitles.Count; i++)
                    {
                        OleDbCommand updateCommand = new OleDbCommand
                            ("UPDATE MyPreferences SET textValue=?,numberValue='" + hashNodeIDs[(parentCount - 2 + i)] + @"' WHERE username='E2 Link and Logger Client' AND name='LowWU" + (i + 1) + "'", accessConnection);
                        // The title goes in as a positional OLE DB parameter that fills the single
                        // ? placeholder. The node ID is written directly into the SQL text.
                        updateCommand.Parameters.AddWithValue("@textValue", hashTitles[(parentCount - 2 + i)].ToString());
                        updateCommand.ExecuteNonQuery();
                    }
                    // Stamping the date makes the seven-day test fail on the next start until a
                    // week has passed.
                    OleDbCommand updateCommand2 = new OleDbCommand
                        ("UPDATE MyPreferences SET dateValue='" + DateTime.Now.ToString() + @"' WHERE username='E2 Link and Logger Client' AND name='LastLowWUDate'", accessConnection);
                    updateCommand2.ExecuteNonQuery();
                    accessConnection.Close();
                    // Reloading brings the in-memory preferences, including LastLowWUDate and the
                    // new LowWU values, into line with the rows just written.
                    userPreferences.GetDBPreferences();

                }
                catch (Exception lowWUEx)
                {
                    // Errors whose message contains "underlying connection was closed" are dropped
                    // silently. All other errors are logged.
                    if (lowWUEx.Message.IndexOf("underlying connection was closed") == -1)
                        LogErrors("PT", "10", lowWUEx.Message + "\r\n" + lowWUEx.StackTrace);
                }
            }
        }

        private void CheckForUpdate()
        {
            try
            {
                string strUpdateMessage = "";
                // These four numbers and the type string are this build's own version. They have
                // to be changed by hand for each release, or the comparison below is off.
                int intCurrentMajor = 0;
                int intCurrentMinor = 9;
                int intCurrentPatch = 9;
                int intCurrentBuild = 61;
                string strCurrentType = "beta";
                // Read version information
                WebClient wcClientUpdateCheck = new WebClient();
                wcClientUpdateCheck.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                byte[] rClientUpdateResult;
                NameValueCollection myQueryStringCUC = new NameValueCollection();
                myQueryStringCUC.Add("node", "Client Version XML Ticker");
                wcClientUpdateCheck.QueryString = myQueryStringCUC;
                rClientUpdateResult = wcClientUpdateCheck.DownloadData(userPreferences.Server + "index.pl");
                StringBuilder xmlClientUpdateResult = new StringBuilder(System.Text.Encoding.ASCII.GetString(rClientUpdateResult));

                // Load into XML object and read specific nodes
                int latestMajor = 0;
                int latestMinor = 0;
                int latestPatch = 0;
                int latestBuild = 0;
                string latestType = "beta";
                string clientURL = "No update available";
                string exeURL = "No update available";
                string maintainer = "lannolio";

                // Matches the first client element whose client_class is
                // E2LinkAndLoggerClient.NET. Major and build may have several digits, but minor
                // and patch match one digit each. Group 5 is whatever follows the numbers inside
                // version, such as a type suffix. Groups 6 to 8 are the homepage, download and
                // maintainer texts.
                Regex regexSection = new Regex("<client[\\s\\S]+?client_class=\"E2LinkAndLoggerClient.NET\">[\\s\\S]*?<version[\\s\\S]*?>([0-9]+)\\.([0-9])\\.([0-9])\\.([0-9]+)([\\s\\S]*?)</version>[\\s\\S]*?<homepage[\\s\\S]*?>([\\s\\S]*?)</homepage>[\\s\\S]*?<download[\\s\\S]*?>([\\s\\S]*?)</download>[\\s\\S]*?<maintainer[\\s\\S]*?>([\\s\\S]*?)</maintainer>[\\s\\S]*?</client>", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                Match matchSection = regexSection.Match(xmlClientUpdateResult.ToString());
                // If the regex finds nothing, no message is shown and the method returns quietly.
                if (matchSection.Success)
                {
                    latestMajor = Convert.ToInt32(matchSection.Groups[1].ToString());
                    latestMinor = Convert.ToInt32(matchSection.Groups[2].ToString());
                    latestPatch = Convert.ToInt32(matchSection.Groups[3].ToString());
                    latestBuild = Convert.ToInt32(matchSection.Groups[4].ToString());
                    latestType = matchSection.Groups[5].ToString();
                    clientURL = matchSection.Groups[6].ToString();
                    exeURL = matchSection.Groups[7].ToString();
                    maintainer = matchSection.Groups[8].ToString();

                    // The message text is built before the subtraction below overwrites the
                    // latest* variables with the difference.
                    strUpdateMessage = strUpdateMessage + "Your version of the E2 Link and Logger Client is out of date.\n\nNew version:   " + latestMajor + "." + latestMinor + "." + latestPatch + "." + latestBuild + " " + latestType + "\nYour version:  " + intCurrentMajor + "." + intCurrentMinor + "." + intCurrentPatch + "." + intCurrentBuild + " " + strCurrentType + "\n";

                    // Convert to all positive for easier readability
                    latestBuild = latestBuild + 100 - intCurrentBuild;
                    latestPatch = latestPatch + 10 - intCurrentPatch;
                    latestMinor = latestMinor + 10 - intCurrentMinor;
                    latestMajor = latestMajor + 100 - intCurrentMajor;

                    // Remove excess tens if available
                    if (latestBuild < 100)
                    {
                        latestPatch--;
                    }
                    else
                    {
                        latestBuild = latestBuild - 100;
                    }

                    // The patch decrement above happens before this test, so a borrow can push
                    // patch under 10 and carry on into minor.
                    if (latestPatch < 10)
                    {
                        latestMinor--;
                    }
                    else
                    {
                        latestPatch = latestPatch - 10;
                    }

                    if (latestMinor < 10)
                    {
                        latestMajor--;
                    }
                    else
                    {
                        latestMinor = latestMinor - 10;
                    }
                    // Remove base hundreds, which are only there because everything was out of WHACK
                    latestMajor = latestMajor - 100;

                    strUpdateMessage = strUpdateMessage + "Version Difference:  " + latestMajor + "." + latestMinor + "." + latestPatch + "." + latestBuild + "\n\nWould you like to visit the download site?";
                    if (latestBuild > 25 || latestPatch > 0 || latestMinor > 0 || latestMajor > 0)
                    {
                        // A negative field means the published version is older than this build,
                        // so no prompt is shown.
                        if (latestBuild >= 0 && latestPatch >= 0 && latestMinor >= 0 && latestMajor >= 0)
                        {
                            DialogResult doThing = MessageBox.Show(strUpdateMessage, "Version Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            Uri homepage;
                            // The homepage text is opened only when the user answers Yes and it
                            // parses as an absolute http or https URI. Other schemes and relative
                            // values are ignored.
                            if (doThing == DialogResult.Yes
                                && Uri.TryCreate(clientURL.Trim(), UriKind.Absolute, out homepage)
                                && (homepage.Scheme == Uri.UriSchemeHttp || homepage.Scheme == Uri.UriSchemeHttps))
                                System.Diagnostics.Process.Start(homepage.AbsoluteUri);
                        }
                    }
                }
            }
            catch (Exception e2)
            {
                // Ignore connection closed errors when checking for updates - actually downloaded the file anyway...bad WebClient!
                if (e2.Message.IndexOf("underlying connection was closed") == -1)
                    LogErrors("PT", "1", "Checking for update: " + e2.Message + "\r\n" + e2.StackTrace);
            }
        }

        /// <summary>
        /// Used by File &gt; New User, the Login toolbar button and the user-deletion path. It
        /// closes every child and then runs the Load logic again to show the login dialog.
        /// </summary>
        private void menuFileNew_Click(object sender, System.EventArgs e)
        {
            // MdiChildren returns a fresh array on each access and shrinks as windows close.
            // Counting down keeps index i valid on every pass.
            for (int i = MdiChildren.Length - 1; i >= 0; i--)
            {
                MdiChildren[i].Close();
            }
            // On re-login userPreferences is already set, so cancelling the dialog does not
            // dispose the main window.
            frmParent_Load(this, e);
        }

        /// <summary>
        /// Opens a new Soft Linker child in the same way as the Chatterbox handler.
        /// </summary>
        private void menuItem3_Click_1(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            softLinker = new frmSoftlinker(NextID(), ref userPreferences);
            softLinker.MdiParent = this;
            softLinker.Show();
            softLinker.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        private void menuEditPreferences_Click(object sender, System.EventArgs e)
        {
            // The Preferences window is modal rather than an MDI child. It still uses an ID from
            // the child counter and gets the shared preferences by ref.
            userPrefs = new frmPreferences(NextID(), ref userPreferences);
            userPrefs.ShowDialog();
        }

        /// <summary>
        /// After the user confirms, removes the current user's rows from four tables over one
        /// connection. It then clears the workspace and shows the login dialog again. The
        /// confirmation text uses userPreferences.Username, so a session must exist.
        /// </summary>
        private void menuItem3_Click_2(object sender, System.EventArgs e)
        {
            DialogResult doDelete = MessageBox.Show("Are you sure you want to delete the user <" + userPreferences.Username + ">?  This operation cannot be undone.\n\nDeleting a user will remove the user's preferences, session information, offline scratch pads, and node tracking information.\n\nContinue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (doDelete == DialogResult.Yes)
            {
                try
                {
                    OleDbConnection accessConnection = new OleDbConnection
                        ("Provider=Microsoft.Jet.OLEDB.4.0;" +
                        "Data Source=" + Directory.GetCurrentDirectory() + @"\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=" + "notset");

                    // The username is sent as a parameter in each of the four DELETE statements.
                    // The first command opens the connection and the rest reuse it while it is
                    // open.
                    OleDbCommand myCommand = new OleDbCommand
                        ("DELETE FROM MyPreferences WHERE username=?", accessConnection);
                    myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
                    myCommand.Connection.Open();
                    myCommand.ExecuteNonQuery();
                    myCommand = new OleDbCommand
                        ("DELETE FROM MySession WHERE username=?", accessConnection);
                    myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
                    myCommand.ExecuteNonQuery();
                    myCommand = new OleDbCommand
                        ("DELETE FROM MyNode WHERE username=?", accessConnection);
                    myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
                    myCommand.ExecuteNonQuery();
                    myCommand = new OleDbCommand
                        ("DELETE FROM MyScratchPad WHERE username=?", accessConnection);
                    myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
                    myCommand.ExecuteNonQuery();
                    myCommand.Connection.Close();
                    // Re-login happens only after all four deletes succeed. If an OleDbException
                    // occurs partway, the earlier deletes have already been carried out.
                    menuFileNew_Click(sender, e);
                }
                catch (OleDbException oleEx)
                {
                    MessageBox.Show("Error:  The delete operation did not complete successfully.\n\nDetails:  " + oleEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    LogErrors("PT", "2", oleEx.Message + "\r\n" + oleEx.StackTrace);
                }
            }
        }

        /// <summary>
        /// Runs after the main window closes. If the user chose not to remember the password, the
        /// stored password is overwritten with an empty string in the Noders table.
        /// </summary>
        private void frmParent_Closed(object sender, System.EventArgs e)
        {
            // Blank out saved password if set to not remember it
            if (userPreferences.RememberPassword == 0)
            {
                try
                {
                    OleDbConnection accessConnection = new OleDbConnection
                        ("Provider=Microsoft.Jet.OLEDB.4.0;" +
                        "Data Source=" + Directory.GetCurrentDirectory() + @"\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=" + "notset");

                    OleDbCommand myCommand = new OleDbCommand
                        ("UPDATE Noders SET e2password='' WHERE username=?", accessConnection);
                    myCommand.Parameters.AddWithValue("@username", userPreferences.Username);
                    myCommand.Connection.Open();
                    myCommand.ExecuteNonQuery();
                    myCommand.Connection.Close();
                }
                catch (Exception lErr)
                {
                    LogErrors("PT", "392", lErr.Message + "\r\n" + lErr.StackTrace);
                }
            }
            // Disposes the form and its components right after the cleanup.
            this.Dispose();
        }

        /// <summary>
        /// Shows the About box modally. The lines after ShowDialog run only once the box has been
        /// closed.
        /// </summary>
        private void menuItem7_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            aboutBox = new frmAbout(ref userPreferences);
            aboutBox.ShowDialog();
            aboutBox.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        private void menuItem8_Click(object sender, System.EventArgs e)
        {
            // The node name is added to the configured server address, and Process.Start opens it
            // with the system's default handler.
            System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=E2 Link and Logger Client");
        }

        /// <summary>
        /// Toolbar buttons are identified by position in toolBar1.Buttons. Positions 0 and 7 are
        /// separators, so the indices skip them. If buttons are reordered in InitializeComponent,
        /// these numbers must be changed to match.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (toolBar1.Buttons.IndexOf(e.Button) == 1) // Login
            {
                menuFileNew_Click(sender, e);
            }
            else if (toolBar1.Buttons.IndexOf(e.Button) == 2) // Chatterbox
            {
                menuItem4_Click(sender, e);
            }
            else if (toolBar1.Buttons.IndexOf(e.Button) == 3) // Node Tracker
            {
                menuItem3_Click(sender, e);
            }
            else if (toolBar1.Buttons.IndexOf(e.Button) == 4) // Soft Linker
            {
                menuItem3_Click_1(sender, e);
            }
            else if (toolBar1.Buttons.IndexOf(e.Button) == 5) // Scratch pad
            {
                menuItem9_Click(sender, e);
            }
            else if (toolBar1.Buttons.IndexOf(e.Button) == 6) // Log Viewer
            {
                menuItem10_Click(sender, e);
            }
            else if (toolBar1.Buttons.IndexOf(e.Button) == 8) // Preferences
            {
                menuEditPreferences_Click(sender, e);
            }
            else if (toolBar1.Buttons.IndexOf(e.Button) == 9) // Help
            {
                menuItem5_Click(sender, e);
            }
        }

        /// <summary>
        /// Opens a new Writeup Editor/Scratch Pad child in the same way as the Chatterbox handler.
        /// </summary>
        private void menuItem9_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            scratchpad = new frmViewerEditor(NextID(), ref userPreferences);
            scratchpad.MdiParent = this;
            scratchpad.Show();
            scratchpad.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Public and static, so it can be called without a form instance, including from the
        /// static exception handler and from worker threads. It appends one tab-separated record to
        /// error.log in the current directory: time, child, error number and message.
        /// </summary>
        public static void LogErrors(string child, string errorNumber, string errorMessage)
        {
            try
            {
                // Child - Errors pertaining to instantiating a specific form/object
                //                                      35 - Error reading webpage for parsing
                //                                      36 - Error parsing webpage    
                //                                      356 - Error in JavaScript on webpage
                //                                      386 - Problem downloading new form (webpage)
                //                                      391 - Error deleting items from database
                //                                      392 - Error updating items in database
                //                                      50 - Error updating UI - like if a menu item is missing
                // Child - General program errors
                //                                      1 - Error checking for udpate
                //                                      10 - Error getting low WUs
                //                                      2 - Error deleting user
                string errorLine = DateTime.Now + "\t" + child + "\t" + errorNumber + "\t" + errorMessage + "\r\n---\r\n";
                // FileMode.Append creates error.log if it does not exist and positions writes at
                // the end of the file.
                FileStream fs = File.Open(Directory.GetCurrentDirectory() + "/" + "error.log", FileMode.Append);
                StreamWriter sw = new StreamWriter(fs);
                // WriteLine adds a line break after the record's own trailing separator, so
                // records are divided by a dashed line plus a blank line.
                sw.WriteLine(errorLine);
                sw.Close();
                fs.Close();
            }
            catch (Exception err)
            {
                Console.WriteLine("Doh! An error ocurred while trying to log a different error  " +
                    "Please report this problem and any details listed below to the " +
                    "application's author (see Help->About).\n---\nDetails on logging error: " +
                    err.Message +
                    "\nDetails on error that wasn't logged:\n* Child: " +
                    child +
                    "\n* Error Number: " +
                    errorNumber +
                    "\n* Message: " +
                    errorMessage);
            }
        }

        private void menuItem5_Click(object sender, System.EventArgs e)
        {
            // The help file is opened by relative path, so it resolves against the working
            // directory, just as the database and error.log do.
            System.Diagnostics.Process.Start("E2LinkAndLoggerClientHelp.chm");
        }

        /// <summary>
        /// Opens a new New Writeups child in the same way as the Chatterbox handler.
        /// </summary>
        private void menuViewNewWriteups_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            newWriteups = new frmNewWriteups(NextID(), ref userPreferences);
            newWriteups.MdiParent = this;
            newWriteups.Show();
            newWriteups.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The Cool Archive, Editor Cools, Best Users and Random Nodes handlers follow the same
        /// pattern, each creating a fresh child.
        /// </summary>
        private void menuViewCoolArchive_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            coolArchive = new frmCoolArchive(NextID(), ref userPreferences);
            coolArchive.MdiParent = this;
            coolArchive.Show();
            coolArchive.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        private void menuViewEditorCools_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            editorCools = new frmEditorCools(NextID(), ref userPreferences);
            editorCools.MdiParent = this;
            editorCools.Show();
            editorCools.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        private void menuViewBestUsers_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            bestUsers = new frmBestUsers(NextID(), ref userPreferences);
            bestUsers.MdiParent = this;
            bestUsers.Show();
            bestUsers.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        private void menuViewRandomNodes_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            randomNodes = new frmRandomNodes(NextID(), ref userPreferences);
            randomNodes.MdiParent = this;
            randomNodes.Show();
            randomNodes.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Dispatches on the displayed item text rather than the index. Each case string must
        /// exactly match an item added in InitializeComponent, for example "Writeup
        /// Editor/Scratchpad", which differs from the menu's wording.
        /// </summary>
        private void cboNodelets_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (cboNodelets.Text)
            {
                case "Chatterbox":
                    menuItem4_Click(sender, e);
                    break;
                case "Cool Archive":
                    menuViewCoolArchive_Click(sender, e);
                    break;
                case "Editor Cools":
                    menuViewEditorCools_Click(sender, e);
                    break;
                case "Everything's Best Users":
                    menuViewBestUsers_Click(sender, e);
                    break;
                case "Help":
                    menuItem5_Click(sender, e);
                    break;
                case "Log Viewer":
                    menuItem10_Click(sender, e);
                    break;
                case "New Writeups":
                    menuViewNewWriteups_Click(sender, e);
                    break;
                case "Node Heaven":
                    menuViewNodeHeaven_Click(sender, e);
                    break;
                case "Preferences":
                    menuEditPreferences_Click(sender, e);
                    break;
                case "Node Tracker":
                    menuItem3_Click(sender, e);
                    break;
                case "Random Nodes":
                    menuViewRandomNodes_Click(sender, e);
                    break;
                case "Soft Linker":
                    menuItem3_Click_1(sender, e);
                    break;
                case "User Search":
                    menuViewUserSearch_Click(sender, e);
                    break;
                case "Writeup Editor/Scratchpad":
                    menuItem9_Click(sender, e);
                    break;
                // The placeholder "- Select Nodelet -" and any unmatched text end up here and open
                // nothing.
                default:
                    break;
            }
            // Resetting to the placeholder lets the same entry be chosen again and raise the event
            // again. The reset re-enters this handler once with the placeholder text, which hits
            // the default case.
            cboNodelets.SelectedIndex = 0;
        }

        /// <summary>
        /// Node Heaven, User Search and Log Viewer follow the same pattern, each creating a fresh
        /// child with the next ID.
        /// </summary>
        private void menuViewNodeHeaven_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            nodeHeaven = new frmNodeHeaven(NextID(), ref userPreferences);
            nodeHeaven.MdiParent = this;
            nodeHeaven.Show();
            nodeHeaven.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        private void menuViewUserSearch_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            userSearch = new frmUserSearch(NextID(), ref userPreferences);
            userSearch.MdiParent = this;
            userSearch.Show();
            userSearch.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        private void menuItem10_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            logViewer = new frmLogViewer(NextID(), ref userPreferences);
            logViewer.MdiParent = this;
            logViewer.Show();
            logViewer.BringToFront();
            this.Refresh();
            this.Cursor = Cursors.Default;
        }
    }
    #endregion
}
