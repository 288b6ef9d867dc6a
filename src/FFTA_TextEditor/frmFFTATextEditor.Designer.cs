namespace FFTA_TextEditor
{
	partial class frmFFTATextEditor
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			this.components = new System.ComponentModel.Container();
			this.btnOpenROM = new System.Windows.Forms.Button();
			this.txtSearchField = new System.Windows.Forms.TextBox();
			this.btnFind = new System.Windows.Forms.Button();
			this.lstSearchResults = new System.Windows.Forms.ListBox();
			this.chkFindStart = new System.Windows.Forms.CheckBox();
			this.chkFindAll = new System.Windows.Forms.CheckBox();
			this.grpSearch = new System.Windows.Forms.GroupBox();
			this.numStringLocation = new System.Windows.Forms.NumericUpDown();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtStringEdit = new System.Windows.Forms.TextBox();
			this.btnLoadString = new System.Windows.Forms.Button();
			this.lblCompression = new System.Windows.Forms.Label();
			this.lblStringSize = new System.Windows.Forms.Label();
			this.chkHasHeader = new System.Windows.Forms.CheckBox();
			this.lblHasHeader = new System.Windows.Forms.Label();
			this.lblNewStringSize = new System.Windows.Forms.Label();
			this.trvBookmarks = new System.Windows.Forms.TreeView();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblPointerStyle = new System.Windows.Forms.Label();
			this.btnSaveString = new System.Windows.Forms.Button();
			this.btnEditHeader = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btnPackedStrings = new System.Windows.Forms.Button();
			this.picPreviewText = new System.Windows.Forms.PictureBox();
			this.cboTextPal = new System.Windows.Forms.ComboBox();
			this.grpSearch.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numStringLocation)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picPreviewText)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOpenROM
			// 
			this.btnOpenROM.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenROM.Location = new System.Drawing.Point(917, 12);
			this.btnOpenROM.Name = "btnOpenROM";
			this.btnOpenROM.Size = new System.Drawing.Size(123, 63);
			this.btnOpenROM.TabIndex = 2;
			this.btnOpenROM.Text = "Open ROM";
			this.btnOpenROM.UseVisualStyleBackColor = true;
			this.btnOpenROM.Click += new System.EventHandler(this.btnOpenROM_Click);
			// 
			// txtSearchField
			// 
			this.txtSearchField.Enabled = false;
			this.txtSearchField.Location = new System.Drawing.Point(6, 24);
			this.txtSearchField.Name = "txtSearchField";
			this.txtSearchField.Size = new System.Drawing.Size(161, 20);
			this.txtSearchField.TabIndex = 4;
			// 
			// btnFind
			// 
			this.btnFind.Enabled = false;
			this.btnFind.Location = new System.Drawing.Point(173, 22);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new System.Drawing.Size(73, 23);
			this.btnFind.TabIndex = 5;
			this.btnFind.Text = "Find";
			this.btnFind.UseVisualStyleBackColor = true;
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// lstSearchResults
			// 
			this.lstSearchResults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lstSearchResults.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lstSearchResults.FormattingEnabled = true;
			this.lstSearchResults.IntegralHeight = false;
			this.lstSearchResults.ItemHeight = 17;
			this.lstSearchResults.Location = new System.Drawing.Point(6, 25);
			this.lstSearchResults.Name = "lstSearchResults";
			this.lstSearchResults.Size = new System.Drawing.Size(745, 105);
			this.lstSearchResults.TabIndex = 6;
			this.lstSearchResults.SelectedIndexChanged += new System.EventHandler(this.lstSearchResults_SelectedIndexChanged);
			this.lstSearchResults.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstSearchResults_MouseDoubleClick);
			// 
			// chkFindStart
			// 
			this.chkFindStart.AutoSize = true;
			this.chkFindStart.Checked = true;
			this.chkFindStart.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkFindStart.Enabled = false;
			this.chkFindStart.Location = new System.Drawing.Point(6, 51);
			this.chkFindStart.Name = "chkFindStart";
			this.chkFindStart.Size = new System.Drawing.Size(210, 19);
			this.chkFindStart.TabIndex = 7;
			this.chkFindStart.Text = "Find Start of String (Experimental)";
			this.chkFindStart.UseVisualStyleBackColor = true;
			// 
			// chkFindAll
			// 
			this.chkFindAll.AutoSize = true;
			this.chkFindAll.Checked = true;
			this.chkFindAll.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkFindAll.Enabled = false;
			this.chkFindAll.Location = new System.Drawing.Point(6, 76);
			this.chkFindAll.Name = "chkFindAll";
			this.chkFindAll.Size = new System.Drawing.Size(121, 19);
			this.chkFindAll.TabIndex = 8;
			this.chkFindAll.Text = "Find All Instances";
			this.chkFindAll.UseVisualStyleBackColor = true;
			// 
			// grpSearch
			// 
			this.grpSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.grpSearch.Controls.Add(this.btnFind);
			this.grpSearch.Controls.Add(this.chkFindAll);
			this.grpSearch.Controls.Add(this.txtSearchField);
			this.grpSearch.Controls.Add(this.chkFindStart);
			this.grpSearch.Location = new System.Drawing.Point(757, 25);
			this.grpSearch.Name = "grpSearch";
			this.grpSearch.Size = new System.Drawing.Size(263, 105);
			this.grpSearch.TabIndex = 9;
			this.grpSearch.TabStop = false;
			this.grpSearch.Text = "Search Tools";
			// 
			// numStringLocation
			// 
			this.numStringLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.numStringLocation.Enabled = false;
			this.numStringLocation.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.numStringLocation.Hexadecimal = true;
			this.numStringLocation.Location = new System.Drawing.Point(833, 214);
			this.numStringLocation.Maximum = new decimal(new int[] {
            16777215,
            0,
            0,
            0});
			this.numStringLocation.Name = "numStringLocation";
			this.numStringLocation.Size = new System.Drawing.Size(104, 24);
			this.numStringLocation.TabIndex = 10;
			this.numStringLocation.ValueChanged += new System.EventHandler(this.numStringLocation_ValueChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.lstSearchResults);
			this.groupBox1.Controls.Add(this.grpSearch);
			this.groupBox1.Location = new System.Drawing.Point(14, 407);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(1026, 136);
			this.groupBox1.TabIndex = 11;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "String Search";
			// 
			// txtStringEdit
			// 
			this.txtStringEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtStringEdit.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtStringEdit.Location = new System.Drawing.Point(18, 218);
			this.txtStringEdit.Multiline = true;
			this.txtStringEdit.Name = "txtStringEdit";
			this.txtStringEdit.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtStringEdit.Size = new System.Drawing.Size(745, 183);
			this.txtStringEdit.TabIndex = 13;
			this.txtStringEdit.TextChanged += new System.EventHandler(this.txtStringEdit_TextChanged);
			// 
			// btnLoadString
			// 
			this.btnLoadString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLoadString.Enabled = false;
			this.btnLoadString.Location = new System.Drawing.Point(786, 243);
			this.btnLoadString.Name = "btnLoadString";
			this.btnLoadString.Size = new System.Drawing.Size(121, 34);
			this.btnLoadString.TabIndex = 14;
			this.btnLoadString.Text = "Load String";
			this.btnLoadString.UseVisualStyleBackColor = true;
			this.btnLoadString.Click += new System.EventHandler(this.btnLoadString_Click);
			// 
			// lblCompression
			// 
			this.lblCompression.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblCompression.AutoSize = true;
			this.lblCompression.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCompression.Location = new System.Drawing.Point(8, 37);
			this.lblCompression.Name = "lblCompression";
			this.lblCompression.Size = new System.Drawing.Size(161, 17);
			this.lblCompression.TabIndex = 15;
			this.lblCompression.Text = "Compression: None";
			// 
			// lblStringSize
			// 
			this.lblStringSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblStringSize.AutoSize = true;
			this.lblStringSize.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblStringSize.Location = new System.Drawing.Point(8, 54);
			this.lblStringSize.Name = "lblStringSize";
			this.lblStringSize.Size = new System.Drawing.Size(188, 17);
			this.lblStringSize.TabIndex = 16;
			this.lblStringSize.Text = "String Size: 0 Bytes";
			// 
			// chkHasHeader
			// 
			this.chkHasHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.chkHasHeader.AutoSize = true;
			this.chkHasHeader.Enabled = false;
			this.chkHasHeader.Location = new System.Drawing.Point(951, 216);
			this.chkHasHeader.Name = "chkHasHeader";
			this.chkHasHeader.Size = new System.Drawing.Size(92, 19);
			this.chkHasHeader.TabIndex = 9;
			this.chkHasHeader.Text = "Has Header";
			this.chkHasHeader.UseVisualStyleBackColor = true;
			this.chkHasHeader.CheckedChanged += new System.EventHandler(this.chkHasHeader_CheckedChanged);
			// 
			// lblHasHeader
			// 
			this.lblHasHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblHasHeader.AutoSize = true;
			this.lblHasHeader.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblHasHeader.Location = new System.Drawing.Point(8, 20);
			this.lblHasHeader.Name = "lblHasHeader";
			this.lblHasHeader.Size = new System.Drawing.Size(116, 17);
			this.lblHasHeader.TabIndex = 17;
			this.lblHasHeader.Text = "Header: None";
			// 
			// lblNewStringSize
			// 
			this.lblNewStringSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblNewStringSize.AutoSize = true;
			this.lblNewStringSize.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNewStringSize.Location = new System.Drawing.Point(8, 71);
			this.lblNewStringSize.Name = "lblNewStringSize";
			this.lblNewStringSize.Size = new System.Drawing.Size(161, 17);
			this.lblNewStringSize.TabIndex = 18;
			this.lblNewStringSize.Text = "New Size: 0 Bytes";
			// 
			// trvBookmarks
			// 
			this.trvBookmarks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.trvBookmarks.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trvBookmarks.FullRowSelect = true;
			this.trvBookmarks.HideSelection = false;
			this.trvBookmarks.Location = new System.Drawing.Point(6, 19);
			this.trvBookmarks.Name = "trvBookmarks";
			this.trvBookmarks.Size = new System.Drawing.Size(739, 175);
			this.trvBookmarks.TabIndex = 19;
			this.trvBookmarks.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.trvBookmarks_NodeMouseDoubleClick);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.trvBookmarks);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(751, 200);
			this.groupBox2.TabIndex = 20;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Known String Bookmarks";
			// 
			// lblPointerStyle
			// 
			this.lblPointerStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPointerStyle.AutoSize = true;
			this.lblPointerStyle.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblPointerStyle.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPointerStyle.Location = new System.Drawing.Point(8, 88);
			this.lblPointerStyle.Name = "lblPointerStyle";
			this.lblPointerStyle.Size = new System.Drawing.Size(170, 17);
			this.lblPointerStyle.TabIndex = 21;
			this.lblPointerStyle.Text = "Pointer: Not Found";
			this.toolTip.SetToolTip(this.lblPointerStyle, "Copy Address to Clipboard");
			this.lblPointerStyle.Click += new System.EventHandler(this.lblPointerStyle_Click);
			// 
			// btnSaveString
			// 
			this.btnSaveString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSaveString.Enabled = false;
			this.btnSaveString.Location = new System.Drawing.Point(919, 243);
			this.btnSaveString.Name = "btnSaveString";
			this.btnSaveString.Size = new System.Drawing.Size(121, 34);
			this.btnSaveString.TabIndex = 22;
			this.btnSaveString.Text = "Save String";
			this.btnSaveString.UseVisualStyleBackColor = true;
			this.btnSaveString.Click += new System.EventHandler(this.btnSaveString_Click);
			// 
			// btnEditHeader
			// 
			this.btnEditHeader.Enabled = false;
			this.btnEditHeader.Location = new System.Drawing.Point(153, 17);
			this.btnEditHeader.Name = "btnEditHeader";
			this.btnEditHeader.Size = new System.Drawing.Size(104, 23);
			this.btnEditHeader.TabIndex = 23;
			this.btnEditHeader.Text = "Edit Header";
			this.btnEditHeader.UseVisualStyleBackColor = true;
			this.btnEditHeader.Click += new System.EventHandler(this.btnEditHeader_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox3.Controls.Add(this.lblHasHeader);
			this.groupBox3.Controls.Add(this.btnEditHeader);
			this.groupBox3.Controls.Add(this.lblCompression);
			this.groupBox3.Controls.Add(this.lblStringSize);
			this.groupBox3.Controls.Add(this.lblPointerStyle);
			this.groupBox3.Controls.Add(this.lblNewStringSize);
			this.groupBox3.Location = new System.Drawing.Point(775, 283);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(263, 118);
			this.groupBox3.TabIndex = 24;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "String Info";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(786, 218);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 15);
			this.label1.TabIndex = 25;
			this.label1.Text = "Offset:";
			// 
			// btnPackedStrings
			// 
			this.btnPackedStrings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPackedStrings.Enabled = false;
			this.btnPackedStrings.Location = new System.Drawing.Point(769, 12);
			this.btnPackedStrings.Name = "btnPackedStrings";
			this.btnPackedStrings.Size = new System.Drawing.Size(142, 63);
			this.btnPackedStrings.TabIndex = 26;
			this.btnPackedStrings.Text = "Packed String Manager";
			this.btnPackedStrings.UseVisualStyleBackColor = true;
			// 
			// picPreviewText
			// 
			this.picPreviewText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.picPreviewText.BackColor = System.Drawing.Color.Transparent;
			this.picPreviewText.Location = new System.Drawing.Point(777, 81);
			this.picPreviewText.Name = "picPreviewText";
			this.picPreviewText.Size = new System.Drawing.Size(194, 127);
			this.picPreviewText.TabIndex = 27;
			this.picPreviewText.TabStop = false;
			// 
			// cboTextPal
			// 
			this.cboTextPal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cboTextPal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTextPal.FormattingEnabled = true;
			this.cboTextPal.Items.AddRange(new object[] {
            "Default",
            "White",
            "Textbox"});
			this.cboTextPal.Location = new System.Drawing.Point(977, 81);
			this.cboTextPal.Name = "cboTextPal";
			this.cboTextPal.Size = new System.Drawing.Size(63, 21);
			this.cboTextPal.TabIndex = 28;
			this.cboTextPal.SelectedIndexChanged += new System.EventHandler(this.cboTextPal_SelectedIndexChanged);
			// 
			// frmFFTATextEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1050, 550);
			this.Controls.Add(this.cboTextPal);
			this.Controls.Add(this.picPreviewText);
			this.Controls.Add(this.btnPackedStrings);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.btnSaveString);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.chkHasHeader);
			this.Controls.Add(this.btnLoadString);
			this.Controls.Add(this.txtStringEdit);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.numStringLocation);
			this.Controls.Add(this.btnOpenROM);
			this.Name = "frmFFTATextEditor";
			this.Text = "FFTA Text Editor";
			this.Load += new System.EventHandler(this.frmFFTATextEditor_Load);
			this.grpSearch.ResumeLayout(false);
			this.grpSearch.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numStringLocation)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picPreviewText)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btnOpenROM;
		private System.Windows.Forms.TextBox txtSearchField;
		private System.Windows.Forms.Button btnFind;
		private System.Windows.Forms.ListBox lstSearchResults;
		private System.Windows.Forms.CheckBox chkFindStart;
		private System.Windows.Forms.CheckBox chkFindAll;
		private System.Windows.Forms.GroupBox grpSearch;
		private System.Windows.Forms.NumericUpDown numStringLocation;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtStringEdit;
		private System.Windows.Forms.Button btnLoadString;
		private System.Windows.Forms.Label lblCompression;
		private System.Windows.Forms.Label lblStringSize;
		private System.Windows.Forms.CheckBox chkHasHeader;
		private System.Windows.Forms.Label lblHasHeader;
		private System.Windows.Forms.Label lblNewStringSize;
		private System.Windows.Forms.TreeView trvBookmarks;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblPointerStyle;
		private System.Windows.Forms.Button btnSaveString;
		private System.Windows.Forms.Button btnEditHeader;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button btnPackedStrings;
		private System.Windows.Forms.PictureBox picPreviewText;
		private System.Windows.Forms.ComboBox cboTextPal;

	}
}
