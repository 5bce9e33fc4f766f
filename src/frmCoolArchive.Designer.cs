using System;

namespace E2LinkAndLogger
{
    partial class frmCoolArchive
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridCoolArchive = new System.Windows.Forms.DataGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblWriteup = new System.Windows.Forms.LinkLabel();
            this.lblAuthor = new System.Windows.Forms.LinkLabel();
            this.lblCooledBy = new System.Windows.Forms.LinkLabel();
            this.cmdRefresh = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numWriteups = new System.Windows.Forms.NumericUpDown();
            this.chkListAll = new System.Windows.Forms.RadioButton();
            this.cboBy = new System.Windows.Forms.ComboBox();
            this.chkCooledBy = new System.Windows.Forms.RadioButton();
            this.chkWrittenBy = new System.Windows.Forms.RadioButton();
            this.cboSortOrder = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cmdPrev = new System.Windows.Forms.Button();
            this.cmdNext = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridCoolArchive)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWriteups)).BeginInit();
            this.SuspendLayout();
            // 
            // gridCoolArchive
            // 
            this.gridCoolArchive.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridCoolArchive.DataMember = "";
            this.gridCoolArchive.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridCoolArchive.Location = new System.Drawing.Point(8, 8);
            this.gridCoolArchive.Name = "gridCoolArchive";
            this.gridCoolArchive.ReadOnly = true;
            this.gridCoolArchive.Size = new System.Drawing.Size(376, 272);
            this.gridCoolArchive.TabIndex = 13;
            this.gridCoolArchive.CurrentCellChanged += new System.EventHandler(this.gridCoolArchive_CurrentCellChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Location = new System.Drawing.Point(8, 320);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.TabIndex = 11;
            this.label1.Text = "Cooled By:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Location = new System.Drawing.Point(8, 304);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "Author:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.Location = new System.Drawing.Point(8, 288);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 16);
            this.label3.TabIndex = 7;
            this.label3.Text = "Visit Writeup:";
            // 
            // lblWriteup
            // 
            this.lblWriteup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWriteup.Location = new System.Drawing.Point(80, 288);
            this.lblWriteup.Name = "lblWriteup";
            this.lblWriteup.Size = new System.Drawing.Size(424, 16);
            this.lblWriteup.TabIndex = 8;
            this.lblWriteup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblWriteup_LinkClicked);
            // 
            // lblAuthor
            // 
            this.lblAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAuthor.Location = new System.Drawing.Point(80, 304);
            this.lblAuthor.Name = "lblAuthor";
            this.lblAuthor.Size = new System.Drawing.Size(424, 16);
            this.lblAuthor.TabIndex = 10;
            this.lblAuthor.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblAuthor_LinkClicked);
            // 
            // lblCooledBy
            // 
            this.lblCooledBy.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCooledBy.Location = new System.Drawing.Point(80, 320);
            this.lblCooledBy.Name = "lblCooledBy";
            this.lblCooledBy.Size = new System.Drawing.Size(424, 16);
            this.lblCooledBy.TabIndex = 12;
            this.lblCooledBy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblCooledBy_LinkClicked);
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRefresh.Location = new System.Drawing.Point(392, 232);
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Size = new System.Drawing.Size(112, 23);
            this.cmdRefresh.TabIndex = 4;
            this.cmdRefresh.Text = "Refresh";
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.label5,
            this.numWriteups,
            this.chkListAll,
            this.cboBy,
            this.chkCooledBy,
            this.chkWrittenBy});
            this.groupBox1.Location = new System.Drawing.Point(392, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(112, 144);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Get";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(48, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 16);
            this.label5.TabIndex = 1;
            this.label5.Text = "wirteups";
            // 
            // numWriteups
            // 
            this.numWriteups.Location = new System.Drawing.Point(8, 24);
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
            this.numWriteups.TabIndex = 0;
            this.numWriteups.Value = new System.Decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numWriteups.ValueChanged += new System.EventHandler(this.numWriteups_ValueChanged);
            // 
            // chkListAll
            // 
            this.chkListAll.Checked = true;
            this.chkListAll.Location = new System.Drawing.Point(8, 88);
            this.chkListAll.Name = "chkListAll";
            this.chkListAll.Size = new System.Drawing.Size(88, 16);
            this.chkListAll.TabIndex = 4;
            this.chkListAll.TabStop = true;
            this.chkListAll.Text = "list all";
            this.chkListAll.CheckedChanged += new System.EventHandler(this.chkListAll_CheckedChanged);
            // 
            // cboBy
            // 
            this.cboBy.Enabled = false;
            this.cboBy.Items.AddRange(new Object[] {
            "lannolio"});
            this.cboBy.Location = new System.Drawing.Point(8, 112);
            this.cboBy.Name = "cboBy";
            this.cboBy.Size = new System.Drawing.Size(96, 21);
            this.cboBy.TabIndex = 5;
            this.cboBy.TextChanged += new System.EventHandler(this.cboBy_TextChanged);
            this.cboBy.SelectedIndexChanged += new System.EventHandler(this.cboBy_SelectedIndexChanged);
            // 
            // chkCooledBy
            // 
            this.chkCooledBy.Location = new System.Drawing.Point(8, 72);
            this.chkCooledBy.Name = "chkCooledBy";
            this.chkCooledBy.Size = new System.Drawing.Size(88, 16);
            this.chkCooledBy.TabIndex = 3;
            this.chkCooledBy.Text = "cooled by";
            this.chkCooledBy.CheckedChanged += new System.EventHandler(this.chkCooledBy_CheckedChanged);
            // 
            // chkWrittenBy
            // 
            this.chkWrittenBy.Location = new System.Drawing.Point(8, 56);
            this.chkWrittenBy.Name = "chkWrittenBy";
            this.chkWrittenBy.Size = new System.Drawing.Size(88, 16);
            this.chkWrittenBy.TabIndex = 2;
            this.chkWrittenBy.Text = "written by";
            this.chkWrittenBy.CheckedChanged += new System.EventHandler(this.chkWrittenBy_CheckedChanged);
            // 
            // cboSortOrder
            // 
            this.cboSortOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSortOrder.Items.AddRange(new Object[] {
            "Newest Cools",
            "Oldest Cools",
            "Highest Rep",
            "Lowest Rep",
            "WU Create Time"});
            this.cboSortOrder.Location = new System.Drawing.Point(392, 176);
            this.cboSortOrder.Name = "cboSortOrder";
            this.cboSortOrder.Size = new System.Drawing.Size(112, 21);
            this.cboSortOrder.TabIndex = 3;
            this.cboSortOrder.SelectedIndexChanged += new System.EventHandler(this.cboSortOrder_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Location = new System.Drawing.Point(392, 160);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 16);
            this.label4.TabIndex = 2;
            this.label4.Text = "Sort Order";
            // 
            // cmdPrev
            // 
            this.cmdPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPrev.Enabled = false;
            this.cmdPrev.Location = new System.Drawing.Point(392, 256);
            this.cmdPrev.Name = "cmdPrev";
            this.cmdPrev.Size = new System.Drawing.Size(56, 23);
            this.cmdPrev.TabIndex = 6;
            this.cmdPrev.Text = "< Prev";
            this.cmdPrev.Click += new System.EventHandler(this.cmdPrev_Click);
            // 
            // cmdNext
            // 
            this.cmdNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdNext.Enabled = false;
            this.cmdNext.Location = new System.Drawing.Point(448, 256);
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new System.Drawing.Size(56, 23);
            this.cmdNext.TabIndex = 5;
            this.cmdNext.Text = "Next >";
            this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
            // 
            // frmCoolArchive
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(512, 342);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cmdNext,
            this.cmdPrev,
            this.label4,
            this.cboSortOrder,
            this.groupBox1,
            this.cmdRefresh,
            this.lblCooledBy,
            this.lblAuthor,
            this.lblWriteup,
            this.label3,
            this.label2,
            this.label1,
            this.gridCoolArchive});
            this.MinimumSize = new System.Drawing.Size(304, 352);
            this.Name = "frmCoolArchive";
            this.Text = "Cool Archive";
            this.Load += new System.EventHandler(this.frmCoolArchive_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridCoolArchive)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numWriteups)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGrid gridCoolArchive;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.LinkLabel lblWriteup;
        private System.Windows.Forms.LinkLabel lblAuthor;
        private System.Windows.Forms.LinkLabel lblCooledBy;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cboBy;
        private System.Windows.Forms.Button cmdRefresh;
        private System.Windows.Forms.RadioButton chkWrittenBy;
        private System.Windows.Forms.RadioButton chkCooledBy;
        private System.Windows.Forms.RadioButton chkListAll;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numWriteups;
        private System.Windows.Forms.Button cmdPrev;
        private System.Windows.Forms.Button cmdNext;
        private System.Windows.Forms.ComboBox cboSortOrder;
    }
}
