namespace PrimaryContactTool
{
    partial class FindDupesForms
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
            this.pb_Progress = new System.Windows.Forms.ProgressBar();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.lbl_CountMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pb_Progress
            // 
            this.pb_Progress.Location = new System.Drawing.Point(12, 12);
            this.pb_Progress.Name = "pb_Progress";
            this.pb_Progress.Size = new System.Drawing.Size(420, 14);
            this.pb_Progress.TabIndex = 0;
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Location = new System.Drawing.Point(185, 62);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 2;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // lbl_CountMessage
            // 
            this.lbl_CountMessage.AutoSize = true;
            this.lbl_CountMessage.Location = new System.Drawing.Point(164, 29);
            this.lbl_CountMessage.Name = "lbl_CountMessage";
            this.lbl_CountMessage.Size = new System.Drawing.Size(15, 13);
            this.lbl_CountMessage.TabIndex = 3;
            this.lbl_CountMessage.Text = "0";
            // 
            // FindDupesForms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(444, 97);
            this.Controls.Add(this.lbl_CountMessage);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.pb_Progress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "FindDupesForms";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FindDupesForms";
            this.Load += new System.EventHandler(this.FindDupesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Windows Form Designer generated code

        private System.Windows.Forms.ProgressBar pb_Progress;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Label lbl_CountMessage;
    }
}
