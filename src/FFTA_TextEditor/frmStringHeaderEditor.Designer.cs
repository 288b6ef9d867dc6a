namespace FFTA_TextEditor
{
    partial class frmStringHeaderEditor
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
            this.chkLZSS = new System.Windows.Forms.CheckBox();
            this.btnOkay = new System.Windows.Forms.Button();
            this.lblHexHeader = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // chkLZSS
            // 
            this.chkLZSS.AutoSize = true;
            this.chkLZSS.Location = new System.Drawing.Point(12, 12);
            this.chkLZSS.Name = "chkLZSS";
            this.chkLZSS.Size = new System.Drawing.Size(132, 19);
            this.chkLZSS.TabIndex = 0;
            this.chkLZSS.Text = "LZSS Compression";
            this.chkLZSS.UseVisualStyleBackColor = true;
            this.chkLZSS.CheckedChanged += new System.EventHandler(this.chkLZSS_CheckedChanged);
            // 
            // btnOkay
            // 
            this.btnOkay.Location = new System.Drawing.Point(227, 106);
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.Size = new System.Drawing.Size(75, 23);
            this.btnOkay.TabIndex = 1;
            this.btnOkay.Text = "OK";
            this.btnOkay.UseVisualStyleBackColor = true;
            this.btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
            // 
            // lblHexHeader
            // 
            this.lblHexHeader.AutoSize = true;
            this.lblHexHeader.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHexHeader.Location = new System.Drawing.Point(12, 111);
            this.lblHexHeader.Name = "lblHexHeader";
            this.lblHexHeader.Size = new System.Drawing.Size(53, 17);
            this.lblHexHeader.TabIndex = 2;
            this.lblHexHeader.Text = "00 00";
            // 
            // frmStringHeaderEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(314, 141);
            this.Controls.Add(this.lblHexHeader);
            this.Controls.Add(this.btnOkay);
            this.Controls.Add(this.chkLZSS);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Name = "frmStringHeaderEditor";
            this.Text = "String Header Editor";
            this.Load += new System.EventHandler(this.frmStringHeaderEditor_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkLZSS;
        private System.Windows.Forms.Button btnOkay;
        private System.Windows.Forms.Label lblHexHeader;
    }
}
