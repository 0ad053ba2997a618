/*
 * Shows a stereo wave buffer in two stacked graphs: a time plot of the left channel and a
 * magnitude spectrum. Init lays the panels out from the form's current size and sets up titles and
 * lines. Graph fills both graphs and redraws, and OnPaint redraws on every repaint.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using WaveLib;
using GenericGraph;
namespace SelvaLix
{
	public class GraphWav : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.ComponentModel.Container components = null;
		private GenericGraph.GGraph graph1;
		private GenericGraph.GGraph graph2;
		public GraphWav()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.WindowState = FormWindowState.Maximized;
			graph1=new GGraph();
			graph2=new GGraph();
			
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GraphWav));
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(8, 16);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(232, 176);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Location = new System.Drawing.Point(8, 208);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(232, 176);
			this.panel2.TabIndex = 1;
			// 
			// GraphWav
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "GraphWav";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "GraphWav";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.GraphWav_Load);
			this.ResumeLayout(false);

		}

		public void Init()
		{
			
			int wide=this.Width;
			int high=this.Height;
			int border = 50;
			// Each panel gets half of the form height minus 100. A height of 600 gives two
			// 250-pixel panels at y=30 and y=290, with a 10-pixel gap between them.
			int pos =(high-border-50)/2;
			panel1.Size=new Size(wide-50,pos);
			panel2.Size=new Size(wide-50,pos);
			panel1.Location=new Point(8,30);
			panel2.Location=new Point(8,40+pos);
			graph1.SetPanel(panel1);
			graph2.SetPanel(panel2);
			graph1.SetSize(panel1.Size);
			graph2.SetSize(panel2.Size);
			graph1.title="Time Domain";
			graph2.title="Frequency Domain";
			graph1.xlabel="Samples (Time)";
			graph2.xlabel="Frequency (Hz)";
			graph1.ylabel="Amplitude";
			graph2.ylabel="Amplitude";
			graph1.BackgroundColor=Color.White;
			graph2.BackgroundColor=Color.White;
			graph2.ForeColor=Color.Red;
			graph1.ForeColor=Color.Blue;
			graph1.AddLine(graph1.ForeColor);
			graph2.AddLine(graph2.ForeColor);
			graph2.bFFT=true;
		}

		public void Draw()
		{
			graph1.Draw(this.PointToScreen(panel1.Location));
			graph2.Draw(this.PointToScreen(panel2.Location));
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			Draw();
		}

		public unsafe void Graph(WaveBuffer buf)
		{
			MemoryStream ms=buf.ms;
			BinaryReader br=buf.reader;
			ms.Seek(0,SeekOrigin.Begin);
			// Each frame is 8 bytes, a left and a right Int32, so len counts frames. len2 doubles
			// from 32768 until it is at least len, so it stays a power of two.
			int len=(int)ms.Length/4/2;
			int len2=32768;
			
			while(len2<len)
			len2<<=1;
			float[] fft=new float[len2];
			
			int i=0,j=0;
			int pos=0;
			int val;
			// Keeps each left sample and skips the right one. Only every eighth sample is plotted,
			// and the unused tail of fft stays zero.
			for(int k=0;k<ms.Length;k+=8)
			
			{
				j++;
				val=br.ReadInt32();
				if(j==8)
				{
				graph1.AddPoint(0,val);
				j=0;
				}
				fft[i++]=(float)val;
				br.ReadInt32();
			}
		// Pins the array so its address can go to sp_rcfft, whose output is then read back from
		// fft.
		fixed(float* k=&fft[0])
			{
				SigPro.sp_rcfft(k,len2);
			}
			j=0;
			// Steps by two from index 4 and takes the squared sum of each pair as one bin's
			// magnitude. It plots every eighth one and reads only up to len, not len2.
			for(pos=4;pos<len;pos++)
			{
				double temp=fft[pos]*fft[pos]+fft[pos+1]*fft[pos+1];
				j++;
				if(j==8)
				{
				graph2.AddPoint(0,Math.Sqrt(temp));
				j=0;
				}
				pos++;
			}
		Draw();
		}

		private void GraphWav_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
