/*
 * Shows a fixed-size about dialog whose text and three featured-link captions come from the shared
 * UserPreferences when the form loads. Each link click marks the link visited and hands
 * Process.Start a URL made of userPreferences.Server, "index.pl?node=", a node name and
 * "&lastnode_id=" followed by GetLastNodeID(). Double-clicking the small "." label opens a
 * frmSoftlinkASearch window inside the same MDI parent.
 */
namespace E2LinkAndLogger
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class frmAbout : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Held for the Load and click handlers, which read Server, LongVersion, Username,
		/// LowWU1..3 and GetLastNodeID, so it must be non-null before the form is shown.
		/// </summary>
		private UserPreferences userPreferences;
		private System.Windows.Forms.TextBox txtAbout;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private System.Windows.Forms.LinkLabel linkLabel3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.LinkLabel lblLink1;
		private System.Windows.Forms.LinkLabel lblLink2;
		private System.Windows.Forms.LinkLabel lblLink3;
		private System.Windows.Forms.Label txtEasterEgg1;

		public frmAbout(ref UserPreferences p)
		{
			userPreferences = p;
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAbout));
			this.txtAbout = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.linkLabel3 = new System.Windows.Forms.LinkLabel();
			this.label3 = new System.Windows.Forms.Label();
			this.lblLink1 = new System.Windows.Forms.LinkLabel();
			this.lblLink2 = new System.Windows.Forms.LinkLabel();
			this.lblLink3 = new System.Windows.Forms.LinkLabel();
			this.txtEasterEgg1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtAbout
			// 
			this.txtAbout.Location = new System.Drawing.Point(8, 56);
			this.txtAbout.Multiline = true;
			this.txtAbout.Name = "txtAbout";
			this.txtAbout.ReadOnly = true;
			this.txtAbout.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAbout.Size = new System.Drawing.Size(416, 136);
			this.txtAbout.TabIndex = 5;
			this.txtAbout.Text = "";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(8, 272);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(416, 23);
			this.button1.TabIndex = 10;
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "E2 Writeup:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Author:";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(72, 24);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(160, 16);
			this.linkLabel1.TabIndex = 3;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "E2 Link and Logger Client";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// linkLabel2
			// 
			this.linkLabel2.Location = new System.Drawing.Point(72, 8);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(48, 16);
			this.linkLabel2.TabIndex = 1;
			this.linkLabel2.TabStop = true;
			this.linkLabel2.Text = "lannolio";
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			// 
			// linkLabel3
			// 
			this.linkLabel3.Location = new System.Drawing.Point(72, 40);
			this.linkLabel3.Name = "linkLabel3";
			this.linkLabel3.Size = new System.Drawing.Size(152, 16);
			this.linkLabel3.TabIndex = 4;
			this.linkLabel3.TabStop = true;
			this.linkLabel3.Text = "Other Writeups by the Author";
			this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 200);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(416, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "This session\'s featured writeups (i.e., shameless nodevertizing by the author):";
			// 
			// lblLink1
			// 
			this.lblLink1.Location = new System.Drawing.Point(24, 216);
			this.lblLink1.Name = "lblLink1";
			this.lblLink1.Size = new System.Drawing.Size(400, 16);
			this.lblLink1.TabIndex = 7;
			this.lblLink1.TabStop = true;
			this.lblLink1.Text = "The Everything People Registry : United States : Pennsylvania ";
			this.lblLink1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLink1_LinkClicked);
			// 
			// lblLink2
			// 
			this.lblLink2.Location = new System.Drawing.Point(24, 232);
			this.lblLink2.Name = "lblLink2";
			this.lblLink2.Size = new System.Drawing.Size(400, 16);
			this.lblLink2.TabIndex = 8;
			this.lblLink2.TabStop = true;
			this.lblLink2.Text = "Holiday in Spain";
			this.lblLink2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLink2_LinkClicked);
			// 
			// lblLink3
			// 
			this.lblLink3.Location = new System.Drawing.Point(24, 248);
			this.lblLink3.Name = "lblLink3";
			this.lblLink3.Size = new System.Drawing.Size(400, 16);
			this.lblLink3.TabIndex = 9;
			this.lblLink3.TabStop = true;
			this.lblLink3.Text = "self-extracting executable";
			this.lblLink3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLink3_LinkClicked);
			// 
			// txtEasterEgg1
			// 
			this.txtEasterEgg1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.txtEasterEgg1.Location = new System.Drawing.Point(400, 8);
			this.txtEasterEgg1.Name = "txtEasterEgg1";
			this.txtEasterEgg1.Size = new System.Drawing.Size(24, 23);
			this.txtEasterEgg1.TabIndex = 11;
			this.txtEasterEgg1.Text = ".";
			this.txtEasterEgg1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.txtEasterEgg1.DoubleClick += new System.EventHandler(this.txtEasterEgg1_DoubleClick);
			// 
			// frmAbout
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 302);
			this.Controls.Add(this.txtEasterEgg1);
			this.Controls.Add(this.lblLink3);
			this.Controls.Add(this.lblLink2);
			this.Controls.Add(this.lblLink1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.linkLabel3);
			this.Controls.Add(this.linkLabel2);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.txtAbout);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(440, 336);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(440, 336);
			this.Name = "frmAbout";
			this.Text = "About E2 Link and Logger Client";
			this.Load += new System.EventHandler(this.frmAbout_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Closes the form and then disposes it explicitly, releasing its controls and the
		/// components container.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Close();
			this.Dispose();
		}

		/// <summary>
		/// Runs after InitializeComponent, so the designer captions of lblLink1..3 are always
		/// replaced by the three preference values, and the about text embeds the current version
		/// and username each time the form loads.
		/// </summary>
		private void frmAbout_Load(object sender, System.EventArgs e)
		{
			txtAbout.Text = "E2 Link and Logger Client\r\nv" + userPreferences.LongVersion + "\r\nCopyright 2002-2003 by Dana R. Hollis.  All rights reserved.\r\n\r\nDo you like the client?  Then say thank you by checking out my writeups.  All I ask is that if you choose to downvote any of them, please send me a /msg regarding what you didn't like.\r\n\r\nSend questions, comments, suggestions, and bugs to feedback@linkclient.example\r\n\r\n-----\r\nThanks go to my beta testers for their help and suggestions:\r\n[quillfox] and [marbleowl].\r\n\r\nMost of all, I would like to thank [" + userPreferences.Username + "] for using my E2 Client.  Happy noding!\r\n\r\n";

			lblLink1.Text = userPreferences.LowWU1;
			lblLink2.Text = userPreferences.LowWU2;
			lblLink3.Text = userPreferences.LowWU3;
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			linkLabel1.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=" + "E2 Link and Logger Client" + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		private void linkLabel2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			linkLabel2.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=" + "lannolio" + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		private void linkLabel4_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		
		}

		/// <summary>
		/// Opens a user search page sorted by creation time, newest first, for a fixed username,
		/// passing the current last node id like the other links.
		/// </summary>
		private void linkLabel3_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			linkLabel3.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=Everything User Search&orderby=createtime DESC&lastnode_id=" + userPreferences.GetLastNodeID() + "&usersearch=lannolio");
		}

		/// <summary>
		/// Uses the label's current text, taken from LowWU1 on load, as the node name, so the page
		/// opened is whatever the preferences supplied.
		/// </summary>
		private void lblLink1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblLink1.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=" + lblLink1.Text + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		private void lblLink2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblLink2.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=" + lblLink2.Text + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		private void lblLink3_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			lblLink3.LinkVisited = true;
			System.Diagnostics.Process.Start(userPreferences.Server + "index.pl?node=" + lblLink3.Text + "&lastnode_id=" + userPreferences.GetLastNodeID() + "");
		}

		/// <summary>
		/// Shows the wait cursor while the search window is built and restores it afterwards. The
		/// cast requires this form's MdiParent to be a frmParent, otherwise it throws before the
		/// new window is shown.
		/// </summary>
		private void txtEasterEgg1_DoubleClick(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			frmSoftlinkASearch softlinkASearch = new frmSoftlinkASearch(1, ref userPreferences);

			softlinkASearch.MdiParent = (frmParent)this.MdiParent;
			softlinkASearch.Show();
			softlinkASearch.BringToFront();
			this.Refresh();

			this.Cursor = Cursors.Default;
		}

	}
}
