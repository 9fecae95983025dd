namespace TestInterface
{
    partial class formMain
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
            this.panelTop = new System.Windows.Forms.FlowLayoutPanel();
            this.btnOpen = new System.Windows.Forms.Button();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.btnZzsb = new System.Windows.Forms.Button();
            this.btnBzpj = new System.Windows.Forms.Button();
            this.chkViewport = new System.Windows.Forms.CheckBox();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.numSize = new System.Windows.Forms.NumericUpDown();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.AutoSize = true;
            this.panelTop.Controls.Add(this.btnOpen);
            this.panelTop.Controls.Add(this.txtServer);
            this.panelTop.Controls.Add(this.btnZzsb);
            this.panelTop.Controls.Add(this.btnBzpj);
            this.panelTop.Controls.Add(this.chkViewport);
            this.panelTop.Controls.Add(this.cmbType);
            this.panelTop.Controls.Add(this.numSize);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Name = "panelTop";
            // 
            // btnOpen
            // 
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // txtServer
            // 
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(200, 20);
            this.txtServer.Text = "http://localhost:8000/";
            // 
            // btnZzsb
            // 
            this.btnZzsb.Name = "btnZzsb";
            this.btnZzsb.Text = "zzsb";
            this.btnZzsb.Click += new System.EventHandler(this.btnZzsb_Click);
            // 
            // btnBzpj
            // 
            this.btnBzpj.Name = "btnBzpj";
            this.btnBzpj.Text = "bzpj";
            this.btnBzpj.Click += new System.EventHandler(this.btnBzpj_Click);
            // 
            // chkViewport
            // 
            this.chkViewport.Name = "chkViewport";
            this.chkViewport.Text = "Viewport";
            this.chkViewport.CheckedChanged += new System.EventHandler(this.viewport_Changed);
            // 
            // cmbType
            // 
            this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbType.Items.AddRange(new object[] { "C", "R" });
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(50, 21);
            this.cmbType.SelectedIndexChanged += new System.EventHandler(this.viewport_Changed);
            // 
            // numSize
            // 
            this.numSize.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numSize.Name = "numSize";
            this.numSize.Size = new System.Drawing.Size(70, 20);
            this.numSize.Value = new decimal(new int[] { 70, 0, 0, 0 });
            this.numSize.ValueChanged += new System.EventHandler(this.viewport_Changed);
            // 
            // txtResult
            // 
            this.txtResult.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ReadOnly = true;
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtResult.Size = new System.Drawing.Size(800, 100);
            // 
            // pictureBox
            // 
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
            this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseUp);
            this.pictureBox.Resize += new System.EventHandler(this.pictureBox_Resize);
            // 
            // formMain
            // 
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.panelTop);
            this.Name = "formMain";
            this.Text = "TestInterface";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel panelTop;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Button btnZzsb;
        private System.Windows.Forms.Button btnBzpj;
        private System.Windows.Forms.CheckBox chkViewport;
        private System.Windows.Forms.ComboBox cmbType;
        private System.Windows.Forms.NumericUpDown numSize;
        private System.Windows.Forms.TextBox txtResult;
        private System.Windows.Forms.PictureBox pictureBox;
    }
}
