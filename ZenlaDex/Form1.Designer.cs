namespace ZenlaDex
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.button1 = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pt2DForm1 = new Pt2DClasses.Pt2DForm();
            this.pt2DForm2 = new Pt2DClasses.Pt2DForm();
            this.pt2DForm3 = new Pt2DClasses.Pt2DForm();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Silver;
            this.imageList1.Images.SetKeyName(0, "IconStop.bmp");
            this.imageList1.Images.SetKeyName(1, "IconStopA.bmp");
            this.imageList1.Images.SetKeyName(2, "IconStopD.bmp");
            // 
            // button1
            // 
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.ImageIndex = 2;
            this.button1.ImageList = this.imageList1;
            this.button1.Location = new System.Drawing.Point(1212, 948);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(40, 40);
            this.button1.TabIndex = 0;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ZenlaDex.Properties.Resources.banner;
            this.pictureBox1.Location = new System.Drawing.Point(5, 948);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(1132, 40);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            // 
            // pt2DForm1
            // 
            this.pt2DForm1.Cursor = System.Windows.Forms.Cursors.Cross;
            this.pt2DForm1.EnableServer = false;
            this.pt2DForm1.InitialInstructionSetFile = "";
            this.pt2DForm1.Location = new System.Drawing.Point(13, 69);
            this.pt2DForm1.Margin = new System.Windows.Forms.Padding(4);
            this.pt2DForm1.MultiInstance = false;
            this.pt2DForm1.Name = "pt2DForm1";
            this.pt2DForm1.ProjectName = "Default";
            this.pt2DForm1.ServerPort = "";
            this.pt2DForm1.Size = new System.Drawing.Size(648, 312);
            this.pt2DForm1.TabIndex = 2;
            this.pt2DForm1.WorkPath = "C:\\pt2Dcheck";
            this.pt2DForm1.Click += new System.EventHandler(this.pt2DForm1_Click);
            // 
            // pt2DForm2
            // 
            this.pt2DForm2.Cursor = System.Windows.Forms.Cursors.Cross;
            this.pt2DForm2.EnableServer = false;
            this.pt2DForm2.InitialInstructionSetFile = "";
            this.pt2DForm2.Location = new System.Drawing.Point(13, 513);
            this.pt2DForm2.Margin = new System.Windows.Forms.Padding(4);
            this.pt2DForm2.MultiInstance = false;
            this.pt2DForm2.Name = "pt2DForm2";
            this.pt2DForm2.ProjectName = "Default";
            this.pt2DForm2.ServerPort = "";
            this.pt2DForm2.Size = new System.Drawing.Size(301, 150);
            this.pt2DForm2.TabIndex = 3;
            this.pt2DForm2.WorkPath = "C:\\pt2Dcheck";
            this.pt2DForm2.Click += new System.EventHandler(this.pt2DForm2_Click);
            // 
            // pt2DForm3
            // 
            this.pt2DForm3.Cursor = System.Windows.Forms.Cursors.Cross;
            this.pt2DForm3.EnableServer = false;
            this.pt2DForm3.InitialInstructionSetFile = "";
            this.pt2DForm3.Location = new System.Drawing.Point(677, 513);
            this.pt2DForm3.Margin = new System.Windows.Forms.Padding(4);
            this.pt2DForm3.MultiInstance = false;
            this.pt2DForm3.Name = "pt2DForm3";
            this.pt2DForm3.ProjectName = "Default";
            this.pt2DForm3.ServerPort = "";
            this.pt2DForm3.Size = new System.Drawing.Size(301, 150);
            this.pt2DForm3.TabIndex = 4;
            this.pt2DForm3.WorkPath = "C:\\pt2Dcheck";
            this.pt2DForm3.Click += new System.EventHandler(this.pt2DForm3_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Location = new System.Drawing.Point(678, 69);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(590, 312);
            this.panel1.TabIndex = 5;
            // 
            // panel2
            // 
            this.panel2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Location = new System.Drawing.Point(331, 513);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(330, 312);
            this.panel2.TabIndex = 6;
            // 
            // panel3
            // 
            this.panel3.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Location = new System.Drawing.Point(996, 513);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(272, 312);
            this.panel3.TabIndex = 7;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 18);
            this.label1.TabIndex = 8;
            this.label1.Text = "Fügen und Ausrichten";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 461);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 18);
            this.label2.TabIndex = 9;
            this.label2.Text = "Stift holen";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(674, 461);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 18);
            this.label3.TabIndex = 10;
            this.label3.Text = "Helix";
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.LightSkyBlue;
            this.ClientSize = new System.Drawing.Size(1280, 1024);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pt2DForm3);
            this.Controls.Add(this.pt2DForm2);
            this.Controls.Add(this.pt2DForm1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Form1";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private Pt2DClasses.Pt2DForm pt2DForm1;
        private Pt2DClasses.Pt2DForm pt2DForm2;
        private Pt2DClasses.Pt2DForm pt2DForm3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
    }
}
