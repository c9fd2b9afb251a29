namespace CIE1976chartLib
{
    partial class CIE1976chartCtl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            vTextFont.Dispose();
            if (bmpDiagram != null)
                bmpDiagram.Dispose();
            if (bmpBaseDiagram != null)
                bmpBaseDiagram.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblCoords = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCoords
            // 
            this.lblCoords.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCoords.BackColor = System.Drawing.Color.Transparent;
            this.lblCoords.Location = new System.Drawing.Point(63, 62);
            this.lblCoords.Name = "lblCoords";
            this.lblCoords.Size = new System.Drawing.Size(27, 26);
            this.lblCoords.TabIndex = 1;
            this.lblCoords.Text = "u': 0\r\nv': 0";
            this.lblCoords.Visible = false;
            // 
            // CIE1976chartCtl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblCoords);
            this.Cursor = System.Windows.Forms.Cursors.Cross;
            this.DoubleBuffered = true;
            this.Name = "CIE1976chartCtl";
            this.Load += new System.EventHandler(this.CIE1976chartCtl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CIE1976chartCtl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CIEchartCtrl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.CIE1976chartCtl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CIEchartCtrl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CIEchartCtrl_MouseUp);
            this.Resize += new System.EventHandler(this.CIEchartCtrl_Resize);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblCoords;
    }
}
