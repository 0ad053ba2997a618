/*
 * Shows a running threshold test in a maximized form and prints its audiogram. The form has two
 * panels, two per-ear result lists, a stimulus list and status bar fields. The object held in Star
 * pushes data in through ShowCurrentLevel, ShowResponses, AddAudPoint and the Show* status
 * methods, and the buttons, the Closing handler and Start call back into it or ask the user.
 * Before anything is drawn, Star must be set, then Format must run (it builds the AudiogramClass
 * and sizes both panels), then CreateSurfaces, because Draw uses audio and both DirectDraw
 * surfaces. Each Draw rebuilds the audiogram from listPanel1 plus CurrentPt and blits the
 * listPanel2 response markers onto panel2.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
using Audiogram;
using Microsoft.DirectX.DirectDraw;

namespace SelvaLix
{
	public class StarResults : System.Windows.Forms.Form
	{
        public StarResults()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The two drawing panels are built here rather than in InitializeComponent; Format
            // sets their size and position later.
            panel1 = new Panel();
            panel2 = new Panel();

            // Start time for the elapsed-time field; Start resets it when the user confirms, so
            // the shown time counts from that click.
            dtStart = DateTime.Now;

            Controls.Add(panel1);
            Controls.Add(panel2);

            // The DirectDraw device is bound to panel2 at normal cooperative level, so drawing
            // stays inside a window instead of taking the screen.
            draw2 = new Device();
            draw2.SetCooperativeLevel(panel2, CooperativeLevelFlags.Normal);
                       
            font = new Font("Arial",8);
            font2 = new Font("Arial",12);
            font3 = new Font("Arial",18);

            // Printing goes through pd_PrintPage, which draws the audiogram from audio.listPts.
            m_printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.pd_PrintPage);

            Closing += new System.ComponentModel.CancelEventHandler(StarResults_Closing);

            // Create an instance of a ListView column sorter and assign it 
            // to the ListView.
            lvwColumnSorter = new ListViewColumnSorter();
            // One sorter instance is shared by both ear lists, so a column click on one list
            // changes the sort column and order used by the next sort of the other.
            lvwColumnSorter.bInteger = true;
            listRight.ListViewItemSorter = lvwColumnSorter;
            listLeft.ListViewItemSorter = lvwColumnSorter;
            listRight.ColumnClick +=new ColumnClickEventHandler(listRight_ColumnClick);
            listLeft.ColumnClick +=new ColumnClickEventHandler(listLeft_ColumnClick);
         
            // Each header is added to listLeft and a clone to listRight, because a ColumnHeader
            // object can belong to only one ListView. Width -2 sizes the column to its header
            // text.
            ColumnHeader colUserHeader = new ColumnHeader();
            colUserHeader.Text = "Method";
            colUserHeader.Width = -2;
            listLeft.Columns.Add(colUserHeader);
            ColumnHeader colUserHeader2 = (ColumnHeader)colUserHeader.Clone();
            listRight.Columns.Add(colUserHeader2);
            
            colUserHeader = new ColumnHeader();
            colUserHeader.Text = "Frequency";
            colUserHeader.Width = -2;
            listLeft.Columns.Add(colUserHeader);
            colUserHeader2 = (ColumnHeader)colUserHeader.Clone();
            listRight.Columns.Add(colUserHeader2);
            
            colUserHeader = new ColumnHeader();
            colUserHeader.Text = "Threshold";
            colUserHeader.Width = -2;
            listLeft.Columns.Add(colUserHeader);
            colUserHeader2 = (ColumnHeader)colUserHeader.Clone();
            listRight.Columns.Add(colUserHeader2);
            
            colUserHeader = new ColumnHeader();
            colUserHeader.Text = "Standard Error";
            colUserHeader.Width = -2;
            listLeft.Columns.Add(colUserHeader);
            colUserHeader2 = (ColumnHeader)colUserHeader.Clone();
            listRight.Columns.Add(colUserHeader2);
            
            colUserHeader = new ColumnHeader();
            colUserHeader.Text = "Reversals";
            colUserHeader.Width = -2;
            listLeft.Columns.Add(colUserHeader);
            colUserHeader2 = (ColumnHeader)colUserHeader.Clone();
            listRight.Columns.Add(colUserHeader2);

            // The constructor ends with the status field showing Ready.
            ShowStatus("Ready");
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released here; the DirectDraw objects, fonts and panels
			// are not disposed in this method.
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StarResults));
            this.label1 = new System.Windows.Forms.Label();
            this.list1 = new System.Windows.Forms.ListView();
            this.label3 = new System.Windows.Forms.Label();
            this.listLeft = new System.Windows.Forms.ListView();
            this.listRight = new System.Windows.Forms.ListView();
            this.btnPause = new System.Windows.Forms.Button();
            this.btnSkip = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.TestMasking = new System.Windows.Forms.Button();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.sbTime = new System.Windows.Forms.StatusBarPanel();
            this.sbCurrent = new System.Windows.Forms.StatusBarPanel();
            this.sbStdErr = new System.Windows.Forms.StatusBarPanel();
            this.sbReversals = new System.Windows.Forms.StatusBarPanel();
            this.sbStatus = new System.Windows.Forms.StatusBarPanel();
            this.lblKey = new System.Windows.Forms.Label();
            this.lblCal = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.sbTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbStdErr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbReversals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(420, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(128, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Left Ear";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // list1
            // 
            this.list1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.list1.Location = new System.Drawing.Point(424, 272);
            this.list1.Name = "list1";
            this.list1.Size = new System.Drawing.Size(296, 128);
            this.list1.TabIndex = 4;
            this.list1.View = System.Windows.Forms.View.Details;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Location = new System.Drawing.Point(420, 128);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 23);
            this.label3.TabIndex = 7;
            this.label3.Text = "Right Ear";
            this.label3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // listLeft
            // 
            this.listLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.listLeft.Location = new System.Drawing.Point(420, 32);
            this.listLeft.Name = "listLeft";
            this.listLeft.Size = new System.Drawing.Size(300, 96);
            this.listLeft.TabIndex = 8;
            this.listLeft.View = System.Windows.Forms.View.Details;
            // 
            // listRight
            // 
            this.listRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.listRight.Location = new System.Drawing.Point(420, 152);
            this.listRight.Name = "listRight";
            this.listRight.Size = new System.Drawing.Size(296, 96);
            this.listRight.TabIndex = 9;
            this.listRight.View = System.Windows.Forms.View.Details;
            // 
            // btnPause
            // 
            this.btnPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPause.Location = new System.Drawing.Point(400, 440);
            this.btnPause.Name = "btnPause";
            this.btnPause.TabIndex = 10;
            this.btnPause.Text = "Pause";
            this.btnPause.Visible = false;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnSkip
            // 
            this.btnSkip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSkip.Location = new System.Drawing.Point(432, 440);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.TabIndex = 14;
            this.btnSkip.Text = "Skip";
            this.btnSkip.Visible = false;
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // btnReset
            // 
            this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReset.Location = new System.Drawing.Point(496, 440);
            this.btnReset.Name = "btnReset";
            this.btnReset.TabIndex = 15;
            this.btnReset.Text = "Reset";
            this.btnReset.Visible = false;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.Location = new System.Drawing.Point(640, 440);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.TabIndex = 16;
            this.btnPrint.Text = "Print";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // TestMasking
            // 
            this.TestMasking.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TestMasking.Location = new System.Drawing.Point(552, 440);
            this.TestMasking.Name = "TestMasking";
            this.TestMasking.Size = new System.Drawing.Size(88, 23);
            this.TestMasking.TabIndex = 17;
            this.TestMasking.Text = "Test Masking";
            this.TestMasking.Visible = false;
            this.TestMasking.Click += new System.EventHandler(this.TestMasking_Click);
            // 
            // statusBar1
            // 
            this.statusBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusBar1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusBar1.Location = new System.Drawing.Point(0, 472);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbTime,
            this.sbCurrent,
            this.sbStdErr,
            this.sbReversals,
            this.sbStatus});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(728, 24);
            this.statusBar1.TabIndex = 18;
            this.statusBar1.Text = "statusBar1";
            // 
            // sbTime
            // 
            this.sbTime.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbTime.Text = "Elapsed Time:";
            this.sbTime.Width = 142;
            // 
            // sbCurrent
            // 
            this.sbCurrent.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbCurrent.Text = "Current Stim:";
            this.sbCurrent.Width = 142;
            // 
            // sbStdErr
            // 
            this.sbStdErr.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbStdErr.Text = "Standard Error:";
            this.sbStdErr.Width = 142;
            // 
            // sbReversals
            // 
            this.sbReversals.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbReversals.Text = "Reversals:";
            this.sbReversals.Width = 142;
            // 
            // sbStatus
            // 
            this.sbStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbStatus.Text = "Status:";
            this.sbStatus.Width = 142;
            // 
            // lblKey
            // 
            this.lblKey.Location = new System.Drawing.Point(424, 392);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(100, 72);
            this.lblKey.TabIndex = 19;
            this.lblKey.Text = "label2";
            // 
            // lblCal
            // 
            this.lblCal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblCal.Location = new System.Drawing.Point(8, 448);
            this.lblCal.Name = "lblCal";
            this.lblCal.Size = new System.Drawing.Size(384, 23);
            this.lblCal.TabIndex = 20;
            this.lblCal.Text = "label2";
            // 
            // StarResults
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(728, 494);
            this.Controls.Add(this.lblCal);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.TestMasking);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.btnSkip);
            this.Controls.Add(this.btnPause);
            this.Controls.Add(this.listRight);
            this.Controls.Add(this.listLeft);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.list1);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "StarResults";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "STAR Results";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.sbTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbStdErr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbReversals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbStatus)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.ListView list1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.ListView listLeft;
        public System.Windows.Forms.ListView listRight;
        /// <summary>
        /// Audiogram for panel1; created in Format, so it is null until Format runs.
        /// </summary>
        private AudiogramClass audio;
        /// <summary>
        /// The stimulus being presented now; ShowCurrentLevel updates it and Draw adds it to the
        /// audiogram while the test is not done.
        /// </summary>
        private AudPt CurrentPt = new AudPt();

        //direct draw stuff
        Device draw2 = null;
        /// <summary>
        /// Primary surface, clipped to panel2 through clip2; the frame is blitted onto it from
        /// offscreen2.
        /// </summary>
        Surface primary2 = null;
        /// <summary>
        /// Back buffer that holds the trial plot; its height is fixed when it is created, so a
        /// later resize keeps the old height until CreateSurfaces runs again.
        /// </summary>
        Surface offscreen2 = null;
        Clipper clip2 = null;
        Rectangle destination2 = new Rectangle();
        /// <summary>
        /// Finished thresholds as AudPt with Symbol 1 for left and 2 for right; Skip removes
        /// entries from it and Draw copies it into audio on each frame.
        /// </summary>
        ArrayList listPanel1 = new ArrayList();
        /// <summary>
        /// Response markers already converted to panel2 pixel coordinates: Freq holds x, Threshold
        /// holds y, and Symbol picks the mark.
        /// </summary>
        ArrayList listPanel2 = new ArrayList();
        /// <summary>
        /// Toggled by btnPause_Click and cleared by Continue.
        /// </summary>
        bool Paused = false;
        private System.Windows.Forms.Button btnPause;
        DateTime dtStart;
        /// <summary>
        /// True only for the length of the Draw call inside ShowCatchTrial, so a later repaint does
        /// not show the catch text.
        /// </summary>
        bool bCatch = false;

        //done test
        bool bDone = false;

        //font stuff
        Font font = null;
        Font font2 = null;
        Font font3 = null;
        private System.Windows.Forms.Button btnSkip;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Button btnPrint;
        private System.Drawing.Printing.PrintDocument m_printDocument1 = new System.Drawing.Printing.PrintDocument();
        
        private ListViewColumnSorter lvwColumnSorter;
        private System.Windows.Forms.Button TestMasking;
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.StatusBarPanel sbTime;
        private System.Windows.Forms.StatusBarPanel sbCurrent;
        private System.Windows.Forms.StatusBarPanel sbStdErr;
        private System.Windows.Forms.StatusBarPanel sbReversals;
        private System.Windows.Forms.StatusBarPanel sbStatus;
        private System.Windows.Forms.Label lblKey;
        private System.Windows.Forms.Label lblCal;
        private System.ComponentModel.Container components = null;

        public StarAudio Star;

        #region Surface and Drawing

        // On Windows, Font.ToHfont makes a GDI font that only DeleteObject frees; elsewhere the
        // handle is the Font's own, and gdi32 has no DeleteObject.
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Frees a handle from Font.ToHfont only on Windows NT platforms; on any other platform the
        /// call does nothing.
        /// </summary>
        private static void FreeHfont(IntPtr h)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DeleteObject(h);
        }

        /// <summary>
        /// Rebuilds both surfaces. It runs at startup and again from Draw after a
        /// SurfaceLostException.
        /// </summary>
        public void CreateSurfaces()
        {
            SurfaceDescription desc = new SurfaceDescription();
            IntPtr fh;

            // Old surfaces are released first. clip2 is disposed together with offscreen2 because
            // CreateSurfaces always creates them as a pair.
            if( primary2 != null ) primary2.Dispose();
            if( offscreen2 != null ) { offscreen2.Dispose(); clip2.Dispose(); }

            desc.SurfaceCaps.PrimarySurface = true;
            fh = font.ToHfont();
            
            primary2 = new Surface(desc, draw2);
            clip2 = new Clipper(draw2);
            // Binding the clipper to panel2 keeps the primary-surface blit inside that control,
            // even though the primary surface covers the whole screen.
            clip2.Window = panel2;
            primary2.Clipper = clip2;

            // The same description is reused, so its primary flag must be cleared before the
            // off-screen flags are set.
            desc.Clear();

            desc.SurfaceCaps.OffScreenPlain = true;
            desc.Width = panel2.Width;
            // The height matches panel2's height from Format, 2/5 of the form height; for example,
            // a 500-pixel form gives 200 pixels.
            desc.Height = (2*this.Height)/5;
            offscreen2 = new Surface(desc, draw2);
            // The first font handle is attached here, and Draw swaps in new handles on every
            // frame.
            offscreen2.FontHandle = fh;
            
        }

        /// <summary>
        /// Renders one frame: elapsed time, the audiogram in panel1, the trial plot in panel2, and
        /// the layout of the lists on the right.
        /// </summary>
        private void Draw()
        {
            TimeSpan span;
            AudPt pt;
            IntPtr fh;
            int x, y;
            Point loc;
            
            try 
            {
                span = DateTime.Now - dtStart;
                // The time field is updated before the early returns, so it still advances while
                // minimized or before any surface exists.
                sbTime.Text = "Elapsed Time: " + span.Hours + ":" + span.Minutes + ":" + span.Seconds;

                if(null == primary2) return;
                if (FormWindowState.Minimized == WindowState) return;

                // Keeps the form at least 50 pixels tall, since the layout below divides the
                // height into quarters.
                this.Height = this.Height < 50? 50 : this.Height;

                // The audiogram point list is rebuilt from scratch on each frame, so removing from
                // listPanel1 (as Skip does) shows on the next draw.
                audio.ClearPtList();
                foreach( AudPt point in listPanel1 ) 
                    audio.AddPoint(point);

                if( !bDone )
                {
                    pt = new AudPt();
                    pt.Freq = CurrentPt.Freq;
                    pt.Threshold = CurrentPt.Threshold;
                    // Symbol 1 or 2 becomes 3 or 4, which the print handler draws as a lone mark
                    // with no line joining it to the finished points.
                    pt.Symbol = CurrentPt.Symbol + 2;
                    audio.AddPoint(pt);
                }

                // The audiogram is given panel1's screen position, since drawing targets screen
                // coordinates.
                audio.Draw(this.PointToScreen(panel1.Location));

                // The blit target is panel2's rectangle in screen coordinates, matching the
                // primary surface.
                destination2 = new Rectangle(this.PointToScreen(panel2.Location), panel2.Size);
                offscreen2.ColorFill(Color.Black);

                fh = font.ToHfont();
                offscreen2.FontHandle = fh;
                offscreen2.ForeColor = Color.White;
                offscreen2.DrawText(panel2.Width/2, panel2.Height-20, "Trial", false);
                offscreen2.DrawText(8, panel2.Height/2, "SPL (dB)", false);
                               
                // Eight vertical lines at 1/9 to 8/9 of the width, each running from 1/9 to 8/9 of
                // the height, form the grid. The loop below adds the matching horizontal lines.
                for(x=1; x<9; x++) 
                    offscreen2.DrawLine(x*panel2.Width/9, 8*panel2.Height/9, x*panel2.Width/9, panel2.Height/9);
                
                for(x=1; x<9; x++)
                    offscreen2.DrawLine(panel2.Width/9, x*panel2.Height/9, (8*panel2.Width)/9, x*panel2.Height/9);

                // Row labels run from 120 on the first grid line down to -20 on the eighth, in
                // steps of 20.
                int level = 120;
                for(y=1; y<9; y++) 
                {
                    offscreen2.DrawText(panel2.Width/9-18, y*panel2.Height/9-6, level.ToString(), false);
                    level -= 20;
                }

                // The small font handle is freed before the large one replaces it, so each frame
                // frees both handles it creates.
                FreeHfont(fh);
                fh = font3.ToHfont();
                offscreen2.FontHandle = fh;
                if(bCatch) offscreen2.DrawText(20, 40, "Catch Trial!",false);

                // Symbol 1 draws a green plus, 0 a red minus and 3 a red C; any other symbol is
                // not drawn. Freq and Threshold are already pixel positions, set by ShowResponses.
                foreach(AudPt bpt in listPanel2)
                {
                    if(bpt.Symbol == 1)
                    {
                        offscreen2.ForeColor = Color.Green;
                        offscreen2.DrawText(bpt.Freq, bpt.Threshold, "+", false);
                    }
                    else if(bpt.Symbol == 0) 
                    {
                        offscreen2.ForeColor = Color.Red;
                        offscreen2.DrawText(bpt.Freq, bpt.Threshold, "-", false);
                    }
                    else if(bpt.Symbol == 3)
                    {
                        offscreen2.ForeColor = Color.Red;
                        offscreen2.DrawText(bpt.Freq, bpt.Threshold, "C", false);
                    }
                }

                // The Wait flag makes the blit wait until the hardware can accept it instead of
                // failing when the surface is busy.
                primary2.Draw(destination2, offscreen2, DrawFlags.Wait);
                FreeHfont(fh);
            } 
            catch (SurfaceLostException) 
            {
                // A lost surface, after a mode change or lock screen for example, is rebuilt here.
                // This frame is skipped and the next paint draws normally.
                CreateSurfaces();
            }

            // The layout code runs even when a surface was lost. Each list gets a quarter of the
            // form height minus a label. With a 600-pixel form and a 23-pixel label, each list is
            // 127 pixels tall.
            listLeft.Height = this.Height/4 - label3.Height;
            listRight.Height = listLeft.Height;
            loc = listLeft.Location;
            loc.Y += listLeft.Height + 5;
            label3.Location = loc;
            loc.Y += label3.Height;
            listRight.Location = loc;

            loc = listRight.Location;
            loc.Y += listRight.Height + 5;
            list1.Height = listLeft.Height;
            list1.Location = loc;

            // The key list is rewritten on each frame because the designer leaves placeholder text
            // in lblKey.
            lblKey.Text = "Keys:\r\nP - Pause\r\nC - Continue\r\nR - Reset\r\nS - Skip";
            loc = list1.Location;
            loc.Y += list1.Height + 5;
            lblKey.Location = loc;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);
            Draw();
        }
        #endregion

        /// <summary>
        /// Sizes both panels from the form's current height and the x position of the lists. It
        /// also creates the audiogram and reads the calibration text from Star, so Star must be set
        /// first.
        /// </summary>
        public void Format()
        {
            panel1.Location = new Point(8,10);
            // panel1 fills the space left of the lists, 10 pixels short of them, and half the form
            // height minus 20.
            panel1.Size = new Size(listLeft.Location.X - 10,this.Height/2 - 20);
            audio = new AudiogramClass();
            audio.SetPanel(panel1);
            audio.Type = GraphType.SPL;
            audio.BackgroundColor = Color.Black;
            audio.ForeColor = Color.Red;
            audio.SetSize(panel1.Size);

            panel2.Size = new Size(listLeft.Location.X - 10, (2*this.Height)/5);
            // panel2 sits 30 pixels below panel1; its height must match the off-screen surface
            // that CreateSurfaces builds.
            panel2.Location = new Point(8,panel1.Height + 30);

            lblCal.Text = Star.GetCal();
        }

        /// <summary>
        /// Replaces the stimulus list with one row per Stim: ear, method percentage and frequency.
        /// </summary>
        public void FillList(ArrayList stims)
        {
            ColumnHeader ch;
            ListViewItem item1;

            list1.Items.Clear(); 
            // Clear also removes the columns, so the three headers are added again on every call.
            list1.Clear();

            ch = new ColumnHeader();
            ch.Text = "Ear";
            ch.Width = 35;
            list1.Columns.Add(ch);

            ch = new ColumnHeader();
            ch.Text = "Method";
            ch.Width = 50;
            list1.Columns.Add(ch);

            ch = new ColumnHeader();
            ch.Text = "Freq";
            ch.Width = 40;
            list1.Columns.Add(ch);

            foreach(Stim s in stims)
            {
                item1 = new ListViewItem();
                item1.Text = s.strEar;
                // nMethod 2 shows 70% and 3 shows 30%; any other value, including 1, shows 50%.
                if(s.nMethod == 2) item1.SubItems.Add("70%");
                else if(s.nMethod == 3) item1.SubItems.Add("30%");
                else item1.SubItems.Add("50%");
                item1.SubItems.Add(s.nFreq.ToString());

                list1.Items.Add(item1);
            }
        }

        /// <summary>
        /// Records the stimulus now being played. An ear that is neither "left" nor "right" is
        /// treated as left (symbol 1). The form is redrawn and painted at once, so the new point
        /// appears before the call returns.
        /// </summary>
        public void ShowCurrentLevel(Stim stim, int nLevel)
        {
            CurrentPt.Freq = stim.nFreq;
            CurrentPt.Threshold = nLevel;
            if(stim.strEar == "left") CurrentPt.Symbol = 1;
            else if(stim.strEar == "right") CurrentPt.Symbol = 2;
            else CurrentPt.Symbol = 1;

           sbCurrent.Text = "Current Stim: " + stim.strEar + " " + stim.nFreq + " " + nLevel + "dB";
           Redraw();
           this.Update();
        }

        /// <summary>
        /// The flag is set only around one direct Draw, so the "Catch Trial!" text lasts until the
        /// next repaint.
        /// </summary>
        public void ShowCatchTrial()
        {
            bCatch = true;
            sbCurrent.Text = "CurrentStim: Catch Trial";
            Draw();
            bCatch = false;
        }

        /// <summary>
        /// Stores a finished threshold for the audiogram and adds a result row to the list for its
        /// ear. Any ear other than "right" goes to the left list.
        /// </summary>
        public void AddAudPoint(Stim stim, double StdErr, int Reversals)
        {
            AudPt pt = new AudPt();
            pt.Freq = stim.nFreq;
            // The threshold is truncated to an int for the audiogram, for example 42.7 becomes 42;
            // the list row formats it with "###" instead.
            pt.Threshold = (int)stim.fThreshold;
            if(stim.strEar == "left") pt.Symbol = 1;
            else if(stim.strEar == "right") pt.Symbol = 2;
            else pt.Symbol = 1;
            listPanel1.Add(pt);

            ListViewItem item1 = new ListViewItem();
            // Only methods 1 to 3 get a label; any other value leaves the first column empty.
            if(stim.nMethod == 1) item1.Text = "50%";
            else if(stim.nMethod == 2) item1.Text = "70%";
            else if(stim.nMethod == 3) item1.Text = "30%";
            item1.SubItems.Add(stim.nFreq.ToString());
            item1.SubItems.Add(stim.fThreshold.ToString("###"));
            item1.SubItems.Add(StdErr.ToString(".00"));
            item1.SubItems.Add(Reversals.ToString());

            // Setting the sort column to 0 first makes the simulated click on column 1 count as a
            // new column. The handler then sorts by Frequency in ascending order, not reversing a
            // previous order.
            lvwColumnSorter.SortColumn = 0;
            lvwColumnSorter.Order = SortOrder.Ascending;
            ColumnClickEventArgs c = new ColumnClickEventArgs(1);

            if(stim.strEar == "right") 
            {
                listRight.Items.Add(item1);
                listRight_ColumnClick(listRight, c);
            }
            else 
            {
                listLeft.Items.Add(item1);
                listLeft_ColumnClick(listLeft, c);
            }
        }

        /// <summary>
        /// Converts the last 15 responses into markers in panel2 coordinates. Each marker's height
        /// comes from the matching level, and its x steps by 1/15 of the plot width.
        /// </summary>
        public void ShowResponses(ArrayList response, ArrayList Levels)
        {
            listPanel2.Clear();
            AudPt pt;
            int lvlCount = 0;

            int x0 = panel2.Width/9;
            int Width = (8*panel2.Width)/9 - x0;
            double x, y;
            int startX = 0;

            int skip;
            if(response.Count > 15)
            {
                // With 20 responses, skip is 5, so indices 5 to 19 are plotted as columns 0 to 14.
                skip = response.Count - 15;
            }
            else skip = 0;
            
            for(int i = skip; i < response.Count; i++)
            {
                bool bResponse = (bool)response[i];

                // One marker is drawn for each entry in Levels at most. Once lvlCount reaches
                // Levels.Count, the method returns and leaves the remaining responses unplotted.
                if(Levels.Count > lvlCount) {
                    pt = new AudPt();
                    if(bResponse) pt.Symbol = 1;
                    else pt.Symbol = 0;
                    // An index past the end of Levels reuses the last level.
                    if(i < Levels.Count) y = 120 - (int)Levels[i];
                    else y = 120 - (int)Levels[Levels.Count-1];
                    float ymax = 8f*panel2.Height/9f;
                    float ymin = panel2.Height/9f;
                    float yValue = (ymax - ymin)/140;
                    // Example: a 270-pixel panel gives ymin 30 and ymax 240, so yValue is 210/140
                    // = 1.5. A level of 60 gives y = 60, then 60*1.5 + 16.555 = 106.555, stored as
                    // 106.
                    y = (y*yValue) + 16.555;

                    // Example: a 450-pixel panel gives x0 50 and Width 350, so column 3 sits at 50
                    // + 0.2*350 = 120.
                    x = x0 + (startX/15f)*Width;

                    pt.Freq = (int)x;
                    pt.Threshold = (int) y;
                    listPanel2.Add(pt);

                    lvlCount++;
                } else return;
                startX++;
            }
            
        }

        public void ShowStdErr(double stderr)
        {
            // A value of exactly 5.0 is shown as NA rather than as a number.
            if(stderr == 5.0) sbStdErr.Text = "Standard Error: NA";
            else sbStdErr.Text = "Standard Error: " + stderr.ToString("###.00");
        }

        public void ShowReversals(string Type, int Reversals)
        {
            sbReversals.Text = "Reversals: " + Type + ": " + Reversals.ToString();
        }

        public void ShowStatus(string status)
        {
            sbStatus.Text = "Status: " + status;
        }

        /// <summary>
        /// Removes every finished point with the skipped stimulus's frequency and ear symbol
        /// ("right" is 2, any other ear is 1). Decrementing x after a removal checks the element
        /// that moved into the freed slot.
        /// </summary>
        public void Skip(Stim s)
        {
            int nType = 0;
            if(s.strEar == "right") nType = 2;
            else nType = 1;

            for(int x = 0; x < listPanel1.Count; x++)
            {
                AudPt apt = (AudPt)listPanel1[x];
                if(apt.Freq == s.nFreq && apt.Symbol == nType)
                {
                    listPanel1.Remove(apt);
                    // Without this step, two matching points next to each other would leave the
                    // second one in place.
                    x--;
                }
            }
        }

        public void Redraw()
        {
            Draw();
        }
        public bool IsActive()
        {
            return(!bDone);
        }
        public void Done()
        {
            bDone = true;
            // The audiogram is also told the test is finished; from now on Draw stops adding the
            // current-stimulus point.
            audio.Done();
        }

        public bool Start()
        {
            DialogResult result;
            // The message box is owned by this form, so it stays in front until answered.
            result = MessageBox.Show(this, "Click 'OK' when you are ready to begin, or 'Cancel' to abort!", "Ready?", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            if(result == DialogResult.OK)
            {
                dtStart = DateTime.Now;
                return true;
            }
            else return false;
        }

        private void StarResults_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the form always calls Star.Close; the close is never cancelled here.
            Star.Close();
        }

        #region Event handlers

#region Pause/Continue
        /// <summary>
        /// The first click stops all four timers and the player and turns off Star.bButtons. The
        /// second click restarts only timer2 and turns the buttons back on.
        /// </summary>
        public void btnPause_Click(object sender, System.EventArgs e)
        {
            if(!Paused)
            {
                Star.timer.Stop();
                Star.timer2.Stop();
                Star.timer3.Stop();
                Star.timerCatch.Stop();
                Star.player.Stop();
                Star.bButtons = false;
                Paused = true;
                ShowStatus("PAUSED");
            }
            else
            {
                Star.timer2.Start();
                Star.bButtons = true;
                Paused = false;
                ShowStatus("Working");
            }
        }

        /// <summary>
        /// Brings Star to the same running state as resuming from pause: it stops every timer and
        /// the player first, then restarts timer2 alone, whether or not the test was paused.
        /// </summary>
        public void Continue()
        {
            Star.bButtons = false;
            Star.timer.Stop();
            Star.timer2.Stop();
            Star.timer3.Stop();
            Star.timerCatch.Stop();
            Star.player.Stop();
            Star.timer2.Start();
            Star.bButtons = true;
            Paused = false;
            ShowStatus("Working");
        }
#endregion

        private void btnReset_Click(object sender, System.EventArgs e)
        {
            Star.Reset();
        }

        private void btnSkip_Click(object sender, System.EventArgs e)
        {
            Star.Skip();
        }
        
        /// <summary>
        /// Printing uses portrait layout; pd_PrintPage draws the page once the user confirms the
        /// printer dialog.
        /// </summary>
        private void btnPrint_Click(object sender, System.EventArgs e) {
			PrintDialog pd =  new PrintDialog();
			pd.Document = m_printDocument1;
            m_printDocument1.DefaultPageSettings.Landscape = false;
			
			if(pd.ShowDialog() == DialogResult.OK)
			{
				m_printDocument1.Print();
			}
		}		

	
/// <summary>
/// Event for printing a page..
/// </summary>
		
/// This is the eventhandler for PrintPage event of the PrintDocument class
/// The PrintPageEventHandler event Handler delegate, comes in two parts:	
/// the object sender - the sending object
/// the PrintPageEventArgs e - the arguments for the event
/// If we set e.HasMorePages = true, the PrintPage event will be fired again.
/// This process will repeat until HasMorePages is set to false;
		
        void pd_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev) {

            // Units are set to points, so the layout uses a fixed 8-inch width (576 pt). Half of
            // an 11-inch height (396 pt) is used, putting the chart in the top half of the page.
            PrinterResolution res = ev.PageSettings.PrinterResolution;
            ev.Graphics.PageUnit = GraphicsUnit.Point;  //GraphicsUnit.Point = 1/72 Inch
            float w = 72*8.0F;
            float h = 72*11.0F;
            h /= 2;
            float top = 0;
            SolidBrush blk = new SolidBrush(Color.Black);
            Pen blackPen = new Pen(blk,1);
            Graphics gr = ev.Graphics;

            Font font = new Font("Arial", 10);
            
            // The header shows the output file name from Star and the name typed in the main menu.
            gr.DrawString(Star.outfile.Name, font, blk, 0, 0);
            gr.DrawString(Star.mainmenu.txtName.Text, font, blk, 0, 10);

            gr.DrawString("Audiogram", font, blk, w/2-40, (float)(h*.05));
            gr.DrawString("Frequency (Hz)", font, blk, w/2-50, (float)(h*.95));

            gr.DrawString("HL", font, blk, (float)(.05*w), h/2);
            gr.DrawString("(dB SPL)", font, blk, 0, (float)(h/2 + .05*h));

            for(int i=1; i<9; i++) {
                gr.DrawLine(blackPen, i*w/9, top+8*h/9, i*w/9, top+h/9);
            }

            for(int i=1; i<9; i++)
                gr.DrawLine(blackPen, w/9, top+i*h/9, 8*w/9, top+i*h/9);

            int level = 250;
            for(int i=2; i<8; i++) 
            {
                gr.DrawString(level.ToString(), font, blk, i*w/9-10, top+(8*h)/9);
                level *= 2;
            }

            // Level labels run from 140 on the top grid line to 0 on the bottom one, matching the
            // (140 - threshold) mapping below.
            level = 140;
            for(int i=1; i<9; i++) 
            {
                gr.DrawString(level.ToString(), font, blk, w/9-18, top+i*h/9-6);
                level -= 20;
            }

            AudPt last1 = null;
            AudPt last2 = null;

            // Points come from audio.listPts, filled by the last Draw, so the printout matches the
            // last frame drawn on screen.
            foreach(AudPt p in audio.listPts)
            {
                float x = 0;
                int f = p.Freq;
                float xmax = 8*w/9;
                float xmin = w/9;
                // The x scale is log2 of frequency from 125 to 16000 Hz, which is 7 octaves. 448
                // points of plot width give 64 pt per octave, so 1000 Hz (3 octaves up) lands at
                // 64 + 3*64 = 256.
                double xvalue = (xmax-xmin)/(Math.Log(16000,2)-Math.Log(125,2));
                double index = Math.Log(f,2)-Math.Log(125,2);
                x += (float)(index * xvalue + (w/9));

                float y = (float)p.Threshold;
                float ymax = 8*h/9;
                float ymin = h/9;
                float yvalue = (ymax-ymin)/140;
                // The y scale is 308 pt over 140 dB, so 2.2 pt per dB. A threshold of 40 gives
                // (140-40)*2.2 + 44 = 264 pt.
                y = (140-y)*yvalue + (h/9);

                // Symbol 1 (blue X) and symbol 2 (red dot) are each joined to the previous point
                // of the same symbol by a line. Symbols 3 and 4 are drawn alone, and other symbols
                // are skipped.
                if(p.Symbol == 1)
                {
                    SolidBrush Brush1 = new SolidBrush(Color.Blue);
                    Pen Pen1 = new Pen(Brush1,1);
                    gr.DrawString("X", font, Brush1, x, y);
                    if(last1 != null){
                        gr.DrawLine(Pen1, last1.xPos, last1.yPos, (int)x, (int)y);
                    }
                    // Only the position of the previous point is kept; xPos and yPos hold the
                    // unrounded coordinates that the next connecting line starts from.
                    last1 = new AudPt((int)x,(int)y,1);
                    last1.xPos = x;
                    last1.yPos = y;
               }
               else if(p.Symbol == 2) 
               {
                    SolidBrush Brush2 = new SolidBrush(Color.Red);
                    Pen Pen2 = new Pen(Brush2,1);
                    gr.FillEllipse(Brush2, x, (int)y,8,8);
                    if(last2 != null)
                    {
                        gr.DrawLine(Pen2, last2.xPos, last2.yPos, (int)x, (int)y);
                    }
                    last2 = new AudPt((int)x,(int)y,1);
                    last2.xPos = x;
                    last2.yPos = y;
                }
                else if(p.Symbol == 3) 
                {
                    SolidBrush Brush1 = new SolidBrush(Color.Blue);
                    Pen Pen1 = new Pen(Brush1,1);
                    gr.DrawString("X", font, Brush1, x, y);
                }
                else if(p.Symbol == 4) 
                {
                    SolidBrush Brush2 = new SolidBrush(Color.Red);
                    Pen Pen2 = new Pen(Brush2,1);
                    gr.FillEllipse(Brush2, x, (int)y,8,8);
                }
            }

        }

		/// <summary>
		/// A click on the column already sorted reverses the order; a click on any other column
		/// sorts it in ascending order. AddAudPoint calls this directly to re-sort after adding a
		/// row.
		/// </summary>
		private void listRight_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if ( e.Column == lvwColumnSorter.SortColumn )
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter.Order == SortOrder.Ascending)
				{
					lvwColumnSorter.Order = SortOrder.Descending;
				}
				else
				{
					lvwColumnSorter.Order = SortOrder.Ascending;
				}
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = SortOrder.Ascending;
			}
			
            listRight.Sort();
		}

        /// <summary>
        /// Same logic as the right list, on the sorter both lists share.
        /// </summary>
        private void listLeft_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			if ( e.Column == lvwColumnSorter.SortColumn )
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter.Order == SortOrder.Ascending)
				{
					lvwColumnSorter.Order = SortOrder.Descending;
				}
				else
				{
					lvwColumnSorter.Order = SortOrder.Ascending;
				}
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = SortOrder.Ascending;
			}
			
            listLeft.Sort();
		}

        private void TestMasking_Click(object sender, System.EventArgs e)
        {
            // Masking is handled entirely by Star; this form only forwards the click.
            Star.TestMasking();
        }
        #endregion
    }
}
