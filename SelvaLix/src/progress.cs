/*
 * Shows a small centred window with a label and a progress bar; callers set text and range through
 * Init, then advance with Increment or SetLevel, and each call repaints at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelvaLix
{
    public class Progress : System.Windows.Forms.Form 
    {
        public System.Windows.Forms.ProgressBar progressBar1;
        public System.Windows.Forms.Label lblProgress;
        private System.ComponentModel.Container components = null;

        public Progress() 
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing ) 
        {
            if( disposing ) 
            {
                if(components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() 
        {
            progressBar1 = new System.Windows.Forms.ProgressBar();
            lblProgress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // progressBar1
            progressBar1.Location = new System.Drawing.Point(8, 40);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(272, 23);
            progressBar1.TabIndex = 0;
            // lblProgress
            lblProgress.Location = new System.Drawing.Point(8, 8);
            lblProgress.Name = "lblProgress";
            lblProgress.Size = new System.Drawing.Size(272, 23);
            lblProgress.TabIndex = 1;
            lblProgress.Text = "Copying Gel File";
            // Progress
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(292, 85);
            Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                     lblProgress,
                                                                     progressBar1});
            Name = "Progress";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Progress";
            ResumeLayout(false);
        }


        public void Init( string strLabel, int nMax, int nMin, int nValue )
        {
            lblProgress.Text = strLabel;
            progressBar1.Maximum = nMax;
            progressBar1.Minimum = nMin;
            progressBar1.Value = nValue;
            // Update paints the form synchronously, so changes appear even while the caller's loop
            // keeps the UI thread busy.
            Update();
        }

        public void Increment()
        {
            // At Maximum the bar wraps to 0, not to Minimum; for example, with Maximum 10, a call
            // at 10 sets 0.
            if( progressBar1.Value < progressBar1.Maximum )
                progressBar1.Value += 1;
            else
                progressBar1.Value = 0;
            Update();
        }

        public void SetLevel( int n )
        {
            // Only values below Maximum are applied; n equal to Maximum leaves the bar unchanged.
            if( progressBar1.Maximum > n )
                progressBar1.Value = n;
            Update();
        }

        public void SetLabel( string str )
        {
            lblProgress.Text = str;
            Update();
        }


    }
}
