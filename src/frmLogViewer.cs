/*
 * Lets the user pick a date and open one of four dated log pages from the configured server, each
 * through Process.Start. Changing the date relabels the four links. The day and dream log titles
 * carry the full date, while the editor and root log titles carry only the month and year. Each
 * click handler reads the picker's value again and builds its URL from userPreferences.Server, a
 * node title and GetLastNodeID. GetMonthAsString supplies the month names for both the labels and
 * the URLs, so the two always agree.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace E2LinkAndLogger
{
	public class frmLogViewer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DateTimePicker dateTimePicker1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel lblDayLog;
		private System.Windows.Forms.LinkLabel lblDreamLog;
		private System.Windows.Forms.LinkLabel lblEditorLog;
		private System.Windows.Forms.LinkLabel lblRootLog;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Source of the server prefix and the last node ID that go into every URL this form opens.
		/// </summary>
		private UserPreferences userPreferences;
		private int ID;			
		
		/// <summary>
		/// InitializeComponent runs first so the controls exist. i is stored in ID and p in
		/// userPreferences.
		/// </summary>
		public frmLogViewer( int i, ref UserPreferences p )
		{			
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmLogViewer));
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDayLog = new System.Windows.Forms.LinkLabel();
            this.lblDreamLog = new System.Windows.Forms.LinkLabel();
            this.lblEditorLog = new System.Windows.Forms.LinkLabel();
            this.lblRootLog = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Location = new System.Drawing.Point(8, 24);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.TabIndex = 1;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Choose a Date:";
            // 
            // lblDayLog
            // 
            this.lblDayLog.Location = new System.Drawing.Point(8, 56);
            this.lblDayLog.Name = "lblDayLog";
            this.lblDayLog.Size = new System.Drawing.Size(200, 24);
            this.lblDayLog.TabIndex = 2;
            this.lblDayLog.TabStop = true;
            this.lblDayLog.Text = "Day Log";
            this.lblDayLog.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblDayLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblDayLog_LinkClicked);
            // 
            // lblDreamLog
            // 
            this.lblDreamLog.Location = new System.Drawing.Point(8, 88);
            this.lblDreamLog.Name = "lblDreamLog";
            this.lblDreamLog.Size = new System.Drawing.Size(200, 24);
            this.lblDreamLog.TabIndex = 3;
            this.lblDreamLog.TabStop = true;
            this.lblDreamLog.Text = "Dream Log";
            this.lblDreamLog.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblDreamLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblDreamLog_LinkClicked);
            // 
            // lblEditorLog
            // 
            this.lblEditorLog.Location = new System.Drawing.Point(8, 120);
            this.lblEditorLog.Name = "lblEditorLog";
            this.lblEditorLog.Size = new System.Drawing.Size(200, 23);
            this.lblEditorLog.TabIndex = 4;
            this.lblEditorLog.TabStop = true;
            this.lblEditorLog.Text = "Editor Log";
            this.lblEditorLog.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblEditorLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblEditorLog_LinkClicked);
            // 
            // lblRootLog
            // 
            this.lblRootLog.Location = new System.Drawing.Point(8, 152);
            this.lblRootLog.Name = "lblRootLog";
            this.lblRootLog.Size = new System.Drawing.Size(200, 23);
            this.lblRootLog.TabIndex = 5;
            this.lblRootLog.TabStop = true;
            this.lblRootLog.Text = "Root Log";
            this.lblRootLog.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblRootLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblRootLog_LinkClicked);
            // 
            // frmLogViewer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(216, 182);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.lblRootLog,
                                                                          this.lblEditorLog,
                                                                          this.lblDreamLog,
                                                                          this.lblDayLog,
                                                                          this.label1,
                                                                          this.dateTimePicker1});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(224, 216);
            this.MinimumSize = new System.Drawing.Size(224, 216);
            this.Name = "frmLogViewer";
            this.Text = "Log Viewer";
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// The labels change only here, so until the first date change they show their designer
		/// text. For example, 5 March 2004 gives "Day Log: March 5, 2004" and "Editor Log: March
		/// 2004".
		/// </summary>
		private void dateTimePicker1_ValueChanged(object sender, System.EventArgs e)
		{
			System.DateTime dt = dateTimePicker1.Value;
			lblDayLog.Text = "Day Log: " + GetMonthAsString(dt.Month) + " " + dt.Day + ", " + dt.Year;
			lblDreamLog.Text = "Dream Log: " + GetMonthAsString(dt.Month) + " " + dt.Day + ", " + dt.Year;
			lblEditorLog.Text = "Editor Log: " + GetMonthAsString(dt.Month) + " " + dt.Year;
			lblRootLog.Text = "Root Log: " + GetMonthAsString(dt.Month) + " " + dt.Year;
		}

		/// <summary>
		/// Maps 1 to 12 onto English month names, and any other value yields "Date Error!". Every
		/// caller here passes DateTime.Month, which is always between 1 and 12.
		/// </summary>
		private string GetMonthAsString(int m)
		{
			switch( m )
			{
				case 1:
					return "January";
				case 2:
					return "February";
				case 3:
					return "March";
				case 4:
					return "April";
				case 5:
					return "May";
				case 6:
					return "June";
				case 7:
					return "July";
				case 8:
					return "August";
				case 9:
					return "September";
				case 10:
					return "October";
				case 11:
					return "November";
				case 12:
					return "December";
				default:
					return "Date Error!";
			}
		}

		/// <summary>
		/// The node title is the bare date, such as "March 5, 2004", and it is appended to
		/// "index.pl?node=" with its spaces and comma as typed. Reading the picker rather than the
		/// label makes the click work even before any date change.
		/// </summary>
		private void lblDayLog_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.DateTime dt = dateTimePicker1.Value;
			System.Diagnostics.Process.Start( userPreferences.Server + "index.pl?node=" + GetMonthAsString(dt.Month) + " " + dt.Day + ", " + dt.Year + "&lastnode_id=" + userPreferences.GetLastNodeID() + "" );				
		}

		private void lblDreamLog_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.DateTime dt = dateTimePicker1.Value;
			System.Diagnostics.Process.Start( userPreferences.Server + "index.pl?node=Dream Log: " + GetMonthAsString(dt.Month) + " " + dt.Day + ", " + dt.Year + "&lastnode_id=" + userPreferences.GetLastNodeID() + "" );					
		}

		/// <summary>
		/// Editor and root logs are monthly: the title omits the day, so every date within the same
		/// month opens the same page.
		/// </summary>
		private void lblEditorLog_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.DateTime dt = dateTimePicker1.Value;
			System.Diagnostics.Process.Start( userPreferences.Server + "index.pl?node=Editor Log: " + GetMonthAsString(dt.Month) + " " + dt.Year + "&lastnode_id=" + userPreferences.GetLastNodeID() + "" );					
		}

		private void lblRootLog_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.DateTime dt = dateTimePicker1.Value;
			System.Diagnostics.Process.Start( userPreferences.Server + "index.pl?node=Root Log: " + GetMonthAsString(dt.Month) + " " + dt.Year + "&lastnode_id=" + userPreferences.GetLastNodeID() + "" );					
		}
	}
}
