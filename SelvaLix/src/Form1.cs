/*
 * The program's main window collects subject details, picks a test definition file and an optional
 * frequency-shaping file, holds the calibration, and starts the test, calibration, graph and
 * editor windows. ReadDefinitions turns each Key=Value line into the public Definitions field of
 * that name through reflection. Stimulus and button records are split on '|' and ':'. ReadInitFile
 * parses into a fresh Definitions, swaps it into def only when the parse succeeds, and then reads
 * the frequency-shaping file over it. Started windows get this form through their mainmenu field,
 * and the menu hides while they run.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using WaveLib;
using StarGame;

namespace SelvaLix
{
	/// <summary>
	/// The main menu: subject details, the test definition, result and frequency-shaping files,
	/// the calibration, and the windows started from here.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox txtName;
		public System.Windows.Forms.TextBox txtBirth;
		public System.Windows.Forms.ComboBox cmbGender;
		public System.Windows.Forms.TextBox txtGroup;
		public System.Windows.Forms.TextBox txtId;
		public System.Windows.Forms.TextBox txtResultFile;
		public System.Windows.Forms.CheckBox chkAppend;
		public System.Windows.Forms.TextBox txtFreqShape;
		public System.Windows.Forms.MenuItem OptSingleScreen;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuOpenDef;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuTools;
		private System.Windows.Forms.MenuItem menuGraphWav;
		private System.Windows.Forms.MenuItem menuCalibrate;
		private System.Windows.Forms.MenuItem menuEditDef;
		private System.Windows.Forms.GroupBox groupSubject;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblBirth;
		private System.Windows.Forms.Label lblGender;
		private System.Windows.Forms.Label lblGroup;
		private System.Windows.Forms.Label lblId;
		private System.Windows.Forms.GroupBox groupFiles;
		private System.Windows.Forms.Label lblDefTitle;
		private System.Windows.Forms.Label lblDef;
		private System.Windows.Forms.Label lblResultFile;
		private System.Windows.Forms.Button btnResultFile;
		private System.Windows.Forms.Label lblFreqShape;
		private System.Windows.Forms.Button btnFreqShape;
		private System.Windows.Forms.GroupBox groupCal;
		private System.Windows.Forms.Label lblCalDb;
		private System.Windows.Forms.TextBox txtCalDb;
		private System.Windows.Forms.Label lblLCal;
		private System.Windows.Forms.Label lblRCal;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnAudiogram;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Replaced as a whole by each successful ReadInitFile, so anything holding an earlier
		/// reference keeps the old definitions.
		/// </summary>
		public Definitions def;
		/// <summary>
		/// When the ear's calibration is non-null, GetV2 uses it in place of CalDb and
		/// MaxAmplitude.
		/// </summary>
		public ChirpCal LeftCal;
		public ChirpCal RightCal;
		/// <summary>
		/// dB SPL produced at MaxAmplitude.
		/// </summary>
		public double CalDb = 100;
		/// <summary>
		/// 8388607, the largest positive 24-bit signed value; the sample amplitude that GetV2 takes
		/// to produce CalDb.
		/// </summary>
		public int MaxAmplitude = 0x7FFFFF;
		/// <summary>
		/// Shown in the calibration labels and GetCal; stays "None" until SetLeftCalibration or
		/// SetRightCalibration is called.
		/// </summary>
		private string strLCal = "None";
		private string strRCal = "None";

		public Form1()
		{
			InitializeComponent();
			def = new Definitions();
		}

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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuOpenDef = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.OptSingleScreen = new System.Windows.Forms.MenuItem();
			this.menuTools = new System.Windows.Forms.MenuItem();
			this.menuGraphWav = new System.Windows.Forms.MenuItem();
			this.menuCalibrate = new System.Windows.Forms.MenuItem();
			this.menuEditDef = new System.Windows.Forms.MenuItem();
			this.groupSubject = new System.Windows.Forms.GroupBox();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblBirth = new System.Windows.Forms.Label();
			this.txtBirth = new System.Windows.Forms.TextBox();
			this.lblGender = new System.Windows.Forms.Label();
			this.cmbGender = new System.Windows.Forms.ComboBox();
			this.lblGroup = new System.Windows.Forms.Label();
			this.txtGroup = new System.Windows.Forms.TextBox();
			this.lblId = new System.Windows.Forms.Label();
			this.txtId = new System.Windows.Forms.TextBox();
			this.groupFiles = new System.Windows.Forms.GroupBox();
			this.lblDefTitle = new System.Windows.Forms.Label();
			this.lblDef = new System.Windows.Forms.Label();
			this.lblResultFile = new System.Windows.Forms.Label();
			this.txtResultFile = new System.Windows.Forms.TextBox();
			this.btnResultFile = new System.Windows.Forms.Button();
			this.chkAppend = new System.Windows.Forms.CheckBox();
			this.lblFreqShape = new System.Windows.Forms.Label();
			this.txtFreqShape = new System.Windows.Forms.TextBox();
			this.btnFreqShape = new System.Windows.Forms.Button();
			this.groupCal = new System.Windows.Forms.GroupBox();
			this.lblCalDb = new System.Windows.Forms.Label();
			this.txtCalDb = new System.Windows.Forms.TextBox();
			this.lblLCal = new System.Windows.Forms.Label();
			this.lblRCal = new System.Windows.Forms.Label();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnAudiogram = new System.Windows.Forms.Button();
			this.groupSubject.SuspendLayout();
			this.groupFiles.SuspendLayout();
			this.groupCal.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuFile,
																					  this.menuOptions,
																					  this.menuTools});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuOpenDef,
																					 this.menuExit});
			this.menuFile.Text = "&File";
			// 
			// menuOpenDef
			// 
			this.menuOpenDef.Index = 0;
			this.menuOpenDef.Text = "&Open Definition...";
			this.menuOpenDef.Click += new System.EventHandler(this.menuOpenDef_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 1;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 1;
			this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.OptSingleScreen});
			this.menuOptions.Text = "&Options";
			// 
			// OptSingleScreen
			// 
			this.OptSingleScreen.Index = 0;
			this.OptSingleScreen.Text = "&Single Screen";
			this.OptSingleScreen.Click += new System.EventHandler(this.OptSingleScreen_Click);
			// 
			// menuTools
			// 
			this.menuTools.Index = 2;
			this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuGraphWav,
																					  this.menuEditDef,
																					  this.menuCalibrate});
			this.menuTools.Text = "&Tools";
			// 
			// menuGraphWav
			// 
			this.menuGraphWav.Index = 0;
			this.menuGraphWav.Text = "&Graph Wave File...";
			this.menuGraphWav.Click += new System.EventHandler(this.menuGraphWav_Click);
			// 
			// menuEditDef
			// 
			this.menuEditDef.Index = 1;
			this.menuEditDef.Text = "&Edit Definitions...";
			this.menuEditDef.Click += new System.EventHandler(this.menuEditDef_Click);
			// 
			// menuCalibrate
			// 
			this.menuCalibrate.Index = 2;
			this.menuCalibrate.Text = "&Calibrate...";
			this.menuCalibrate.Click += new System.EventHandler(this.menuCalibrate_Click);
			// 
			// groupSubject
			// 
			this.groupSubject.Controls.Add(this.lblName);
			this.groupSubject.Controls.Add(this.txtName);
			this.groupSubject.Controls.Add(this.lblBirth);
			this.groupSubject.Controls.Add(this.txtBirth);
			this.groupSubject.Controls.Add(this.lblGender);
			this.groupSubject.Controls.Add(this.cmbGender);
			this.groupSubject.Controls.Add(this.lblGroup);
			this.groupSubject.Controls.Add(this.txtGroup);
			this.groupSubject.Controls.Add(this.lblId);
			this.groupSubject.Controls.Add(this.txtId);
			this.groupSubject.Location = new System.Drawing.Point(8, 8);
			this.groupSubject.Name = "groupSubject";
			this.groupSubject.Size = new System.Drawing.Size(456, 112);
			this.groupSubject.TabIndex = 0;
			this.groupSubject.TabStop = false;
			this.groupSubject.Text = "Subject";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 24);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(80, 20);
			this.lblName.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(88, 22);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(136, 20);
			this.txtName.TabIndex = 1;
			// 
			// lblBirth
			// 
			this.lblBirth.Location = new System.Drawing.Point(232, 24);
			this.lblBirth.Name = "lblBirth";
			this.lblBirth.Size = new System.Drawing.Size(80, 20);
			this.lblBirth.Text = "Birth Date:";
			// 
			// txtBirth
			// 
			this.txtBirth.Location = new System.Drawing.Point(312, 22);
			this.txtBirth.Name = "txtBirth";
			this.txtBirth.Size = new System.Drawing.Size(136, 20);
			this.txtBirth.TabIndex = 2;
			// 
			// lblGender
			// 
			this.lblGender.Location = new System.Drawing.Point(8, 52);
			this.lblGender.Name = "lblGender";
			this.lblGender.Size = new System.Drawing.Size(80, 20);
			this.lblGender.Text = "Gender:";
			// 
			// cmbGender
			// 
			this.cmbGender.Items.AddRange(new object[] {
														   "Female",
														   "Male"});
			this.cmbGender.Location = new System.Drawing.Point(88, 50);
			this.cmbGender.Name = "cmbGender";
			this.cmbGender.Size = new System.Drawing.Size(136, 21);
			this.cmbGender.TabIndex = 3;
			// 
			// lblGroup
			// 
			this.lblGroup.Location = new System.Drawing.Point(232, 52);
			this.lblGroup.Name = "lblGroup";
			this.lblGroup.Size = new System.Drawing.Size(80, 20);
			this.lblGroup.Text = "Group:";
			// 
			// txtGroup
			// 
			this.txtGroup.Location = new System.Drawing.Point(312, 50);
			this.txtGroup.Name = "txtGroup";
			this.txtGroup.Size = new System.Drawing.Size(136, 20);
			this.txtGroup.TabIndex = 4;
			// 
			// lblId
			// 
			this.lblId.Location = new System.Drawing.Point(8, 80);
			this.lblId.Name = "lblId";
			this.lblId.Size = new System.Drawing.Size(80, 20);
			this.lblId.Text = "ID:";
			// 
			// txtId
			// 
			this.txtId.Location = new System.Drawing.Point(88, 78);
			this.txtId.Name = "txtId";
			this.txtId.Size = new System.Drawing.Size(136, 20);
			this.txtId.TabIndex = 5;
			// 
			// groupFiles
			// 
			this.groupFiles.Controls.Add(this.lblDefTitle);
			this.groupFiles.Controls.Add(this.lblDef);
			this.groupFiles.Controls.Add(this.lblResultFile);
			this.groupFiles.Controls.Add(this.txtResultFile);
			this.groupFiles.Controls.Add(this.btnResultFile);
			this.groupFiles.Controls.Add(this.chkAppend);
			this.groupFiles.Controls.Add(this.lblFreqShape);
			this.groupFiles.Controls.Add(this.txtFreqShape);
			this.groupFiles.Controls.Add(this.btnFreqShape);
			this.groupFiles.Location = new System.Drawing.Point(8, 128);
			this.groupFiles.Name = "groupFiles";
			this.groupFiles.Size = new System.Drawing.Size(456, 112);
			this.groupFiles.TabIndex = 1;
			this.groupFiles.TabStop = false;
			this.groupFiles.Text = "Files";
			// 
			// lblDefTitle
			// 
			this.lblDefTitle.Location = new System.Drawing.Point(8, 24);
			this.lblDefTitle.Name = "lblDefTitle";
			this.lblDefTitle.Size = new System.Drawing.Size(80, 20);
			this.lblDefTitle.Text = "Definition:";
			// 
			// lblDef
			// 
			this.lblDef.Location = new System.Drawing.Point(88, 24);
			this.lblDef.Name = "lblDef";
			this.lblDef.Size = new System.Drawing.Size(360, 20);
			this.lblDef.Text = "None (File, Open Definition)";
			// 
			// lblResultFile
			// 
			this.lblResultFile.Location = new System.Drawing.Point(8, 52);
			this.lblResultFile.Name = "lblResultFile";
			this.lblResultFile.Size = new System.Drawing.Size(80, 20);
			this.lblResultFile.Text = "Result File:";
			// 
			// txtResultFile
			// 
			this.txtResultFile.Location = new System.Drawing.Point(88, 50);
			this.txtResultFile.Name = "txtResultFile";
			this.txtResultFile.Size = new System.Drawing.Size(216, 20);
			this.txtResultFile.TabIndex = 6;
			this.txtResultFile.Text = "Result.txt";
			// 
			// btnResultFile
			// 
			this.btnResultFile.Location = new System.Drawing.Point(312, 48);
			this.btnResultFile.Name = "btnResultFile";
			this.btnResultFile.Size = new System.Drawing.Size(64, 23);
			this.btnResultFile.TabIndex = 7;
			this.btnResultFile.Text = "Browse...";
			this.btnResultFile.Click += new System.EventHandler(this.btnResultFile_Click);
			// 
			// chkAppend
			// 
			this.chkAppend.Location = new System.Drawing.Point(384, 48);
			this.chkAppend.Name = "chkAppend";
			this.chkAppend.Size = new System.Drawing.Size(64, 24);
			this.chkAppend.TabIndex = 8;
			this.chkAppend.Text = "Append";
			// 
			// lblFreqShape
			// 
			this.lblFreqShape.Location = new System.Drawing.Point(8, 80);
			this.lblFreqShape.Name = "lblFreqShape";
			this.lblFreqShape.Size = new System.Drawing.Size(80, 20);
			this.lblFreqShape.Text = "Freq. Shaping:";
			// 
			// txtFreqShape
			// 
			this.txtFreqShape.Location = new System.Drawing.Point(88, 78);
			this.txtFreqShape.Name = "txtFreqShape";
			this.txtFreqShape.Size = new System.Drawing.Size(216, 20);
			this.txtFreqShape.TabIndex = 9;
			// 
			// btnFreqShape
			// 
			this.btnFreqShape.Location = new System.Drawing.Point(312, 76);
			this.btnFreqShape.Name = "btnFreqShape";
			this.btnFreqShape.Size = new System.Drawing.Size(64, 23);
			this.btnFreqShape.TabIndex = 10;
			this.btnFreqShape.Text = "Browse...";
			this.btnFreqShape.Click += new System.EventHandler(this.btnFreqShape_Click);
			// 
			// groupCal
			// 
			this.groupCal.Controls.Add(this.lblCalDb);
			this.groupCal.Controls.Add(this.txtCalDb);
			this.groupCal.Controls.Add(this.lblLCal);
			this.groupCal.Controls.Add(this.lblRCal);
			this.groupCal.Location = new System.Drawing.Point(8, 248);
			this.groupCal.Name = "groupCal";
			this.groupCal.Size = new System.Drawing.Size(456, 104);
			this.groupCal.TabIndex = 2;
			this.groupCal.TabStop = false;
			this.groupCal.Text = "Calibration";
			// 
			// lblCalDb
			// 
			this.lblCalDb.Location = new System.Drawing.Point(8, 24);
			this.lblCalDb.Name = "lblCalDb";
			this.lblCalDb.Size = new System.Drawing.Size(216, 20);
			this.lblCalDb.Text = "dB SPL at Max Amplitude:";
			// 
			// txtCalDb
			// 
			this.txtCalDb.Location = new System.Drawing.Point(232, 22);
			this.txtCalDb.Name = "txtCalDb";
			this.txtCalDb.Size = new System.Drawing.Size(72, 20);
			this.txtCalDb.TabIndex = 11;
			this.txtCalDb.Text = "100";
			this.txtCalDb.TextChanged += new System.EventHandler(this.txtCalDb_TextChanged);
			// 
			// lblLCal
			// 
			this.lblLCal.Location = new System.Drawing.Point(8, 52);
			this.lblLCal.Name = "lblLCal";
			this.lblLCal.Size = new System.Drawing.Size(440, 20);
			this.lblLCal.Text = "Left: None";
			// 
			// lblRCal
			// 
			this.lblRCal.Location = new System.Drawing.Point(8, 76);
			this.lblRCal.Name = "lblRCal";
			this.lblRCal.Size = new System.Drawing.Size(440, 20);
			this.lblRCal.Text = "Right: None";
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(8, 360);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(75, 23);
			this.btnStart.TabIndex = 12;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// btnAudiogram
			// 
			this.btnAudiogram.Location = new System.Drawing.Point(96, 360);
			this.btnAudiogram.Name = "btnAudiogram";
			this.btnAudiogram.Size = new System.Drawing.Size(75, 23);
			this.btnAudiogram.TabIndex = 13;
			this.btnAudiogram.Text = "Audiogram";
			this.btnAudiogram.Click += new System.EventHandler(this.btnAudiogram_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 400);
			this.Controls.Add(this.groupSubject);
			this.Controls.Add(this.groupFiles);
			this.Controls.Add(this.groupCal);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.btnAudiogram);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SelvaLix";
			this.groupSubject.ResumeLayout(false);
			this.groupFiles.ResumeLayout(false);
			this.groupCal.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Windows Forms and the common file dialogs need the UI thread in a single-threaded
		/// apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		public static void ErrorMsg(string msg)
		{
			MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Reads a .def into a fresh def. Null re-reads the file already chosen. The
		/// frequency-shaping file, when one is chosen, is read over it.
		/// </summary>
		public bool ReadInitFile(string file)
		{
			// A null file re-reads the current definition file from disk, so Start and Audiogram
			// pick up edits made since it was opened.
			if(file==null)
				file=def.strInitFile;
			// Parsing into a new object means a failed read leaves the current def untouched.
			Definitions d = new Definitions();
			if(!ReadDefinitions(file,d))
				return false;
			d.strInitFile=file;
			def=d;
			// Must follow the swap, because the frequency-shaping file is written into def itself.
			ReadFreqShape();
			lblDef.Text=file;
			return true;
		}

		private void ReadFreqShape()
		{
			// An empty path short-circuits to false without reading. A failed read also gives
			// false, but any fields it set before failing stay in def.
			def.bFrequencyShaping = txtFreqShape.Text.Length>0 && ReadDefinitions(txtFreqShape.Text,def);
		}

		/// <summary>
		/// Reads a .def (or frequency-shaping) file into d: Key=Value lines whose keys are the
		/// Definitions field names; lists repeat their key, records are name:value|name:value.
		/// Shows a message and returns false for a file it can't read.
		/// </summary>
		public static bool ReadDefinitions(string file, Definitions d)
		{
			// Any exception in the parse, such as a missing file, a bad number, an unknown key, or
			// a Member line with no stim line before it, becomes one message and a false result.
			try
			{
				using(StreamReader sr = new StreamReader(file))
				{
					ComplexStim complex=null;
					string line;
					while((line=sr.ReadLine())!=null)
					{
						// Trimming first lets indented comment lines starting with % or # and
						// blank lines be skipped.
						line=line.Trim();
						int eq=line.IndexOf('=');
						if(line.Length==0 || line[0]=='%' || line[0]=='#')
							continue;
						if(eq<0)
							throw new FormatException("No '=' in: " + line);
						// Only the first '=' splits, so values may hold '='. The key is not
						// trimmed: "Masker = x" gives key "Masker ", which SetField rejects as
						// unknown.
						string key=line.Substring(0,eq);
						string val=line.Substring(eq+1);
						switch(key)
						{
							case "PrimaryStims":
							case "SecondaryStims":
							case "PairedStims":
							case "Masker":
								Stim s=ReadStim(val,d);
								// Tracks the latest stim line; the cast gives null for a plain
								// Stim, so Member lines attach only to a complex stim that is the
								// most recent stim line.
								complex=s as ComplexStim;
								if(key=="PrimaryStims")
									d.PrimaryStims.Add(s);
								else if(key=="Masker")
									d.Masker=s;
								else
									((ArrayList)typeof(Definitions).GetField(key).GetValue(d)).Add(s);
								break;
							case "Member":
								Stim m=ReadStim(val,d);
								m.bIsComplexMember=true;
								// The phase read from the record is kept as the member's starting
								// phase.
								m.nInitialPhase=m.nPhase;
								complex.listStims.Add(m);
								// Keeps the complex stim's count equal to its member list length
								// after each Member line.
								complex.nNumberOfStims=complex.listStims.Count;
								break;
							case "Buttons":
								d.Buttons.Add(ReadButton(val));
								break;
							case "Methods":
								d.Methods.Add(int.Parse(val,CultureInfo.InvariantCulture));
								break;
							case "listRes":
							case "Feedback":
								((ArrayList)typeof(Definitions).GetField(key).GetValue(d)).Add(val);
								break;
							default:
								SetField(d,key,val);
								break;
						}
					}
				}
				// Lower-cased once the whole file is read, whichever line set it.
				d.strSecondaryOrder=d.strSecondaryOrder.ToLower();
				return true;
			}
			catch(Exception e)
			{
				ErrorMsg("Unable to read " + file + ": " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Converts the text by the field's type: a string as is, an enum by name ignoring case, a
		/// Point from "x,y", a float[] from a comma list, and anything else through
		/// Convert.ChangeType. For example "10,20,30" for a Point gives (10,20), and "0.5,1" gives
		/// {0.5f, 1f}.
		/// </summary>
		public static void SetField(object o, string name, string val)
		{
			FieldInfo f=o.GetType().GetField(name);
			// Throwing here turns a mistyped key into a read error instead of a silent skip.
			if(f==null)
				throw new FormatException("Unknown key: " + name);
			Type t=f.FieldType;
			object v;
			if(t==typeof(string))
				v=val;
			else if(t.IsEnum)
				v=Enum.Parse(t,val,true);
			else if(t==typeof(Point))
			{
				string[] p=val.Split(',');
				v=new Point(int.Parse(p[0],CultureInfo.InvariantCulture),int.Parse(p[1],CultureInfo.InvariantCulture));
			}
			else if(t==typeof(float[]))
			{
				string[] p=val.Split(',');
				float[] a=new float[p.Length];
				for(int i=0;i<p.Length;i++)
					a[i]=float.Parse(p[i],CultureInfo.InvariantCulture);
				v=a;
			}
			else
				v=Convert.ChangeType(val,t,CultureInfo.InvariantCulture);
			f.SetValue(o,v);
		}

		private static Stim ReadStim(string record, Definitions d)
		{
			// The type has to be chosen before any field is set, so it is detected by searching
			// for the text anywhere in the record.
			Stim s = record.Contains("strType:complex") ? new ComplexStim() : new Stim();
			// Copied when the line is read, so strStimDirectory must come earlier in the file than
			// the stims that use it.
			s.strStimDirectory=d.strStimDirectory;
			s.strText=record;
			foreach(string pair in record.Split('|'))
			{
				// The split is at the first ':', so "strFile:C:\a.wav" sets strFile to "C:\a.wav".
				// Pairs with no key are skipped.
				int c=pair.IndexOf(':');
				if(c>0)
					SetField(s,pair.Substring(0,c),pair.Substring(c+1));
			}
			return s;
		}

		private static Button ReadButton(string record)
		{
			// Unlike stim records, an unknown field here throws. Size and font size start from a
			// new Button's defaults.
			Button b = new Button();
			ButtonTag tag = new ButtonTag();
			Point loc = new Point();
			Size size = b.Size;
			float fontSize = b.Font.Size;
			foreach(string pair in record.Split('|'))
			{
				int c=pair.IndexOf(':');
				if(c<=0)
					continue;
				string val=pair.Substring(c+1);
				switch(pair.Substring(0,c))
				{
					case "Text": b.Text=val; break;
					case "strCat": tag.strCat=val; break;
					case "strPic": tag.strPic=val; break;
					case "X": loc.X=int.Parse(val); break;
					case "Y": loc.Y=int.Parse(val); break;
					case "Width": size.Width=int.Parse(val); break;
					case "Height": size.Height=int.Parse(val); break;
					case "FontSize": fontSize=float.Parse(val,CultureInfo.InvariantCulture); break;
					default: throw new FormatException("Unknown button field: " + pair);
				}
			}
			b.Location=loc;
			b.Size=size;
			// The font is rebuilt after the loop so FontSize may appear anywhere in the record.
			b.Font=new Font(b.Font.FontFamily,fontSize);
			if(tag.strPic.Length>0)
				b.Image=Image.FromFile(tag.strPic);
			b.Tag=tag;
			return b;
		}

		/// <summary>
		/// The amplitude for a level in dB SPL: through the ear's chirp calibration when there is
		/// one, else relative to CalDb at MaxAmplitude; -1 when there is neither.
		/// </summary>
		public int GetV2(double level, int freq, string ear)
		{
			// Any ear text other than "right", in any case, uses the left calibration.
			ChirpCal cal = ear.ToLower()=="right" ? RightCal : LeftCal;
			if(cal!=null)
				return cal.CalcInt(level,freq);
			// Zero also covers unparsable text in the dB box, which txtCalDb_TextChanged turns
			// into 0.
			if(CalDb<=0)
				return -1;
			// Example: CalDb 100 and level 80 give 10^(-20/20) = 0.1, so 838860 after truncation.
			// Levels above CalDb return more than MaxAmplitude.
			return (int)(MaxAmplitude*Math.Pow(10,(level-CalDb)/20));
		}

		public string GetCal()
		{
			// Example with defaults: "Left: None  Right: None  100 dB SPL at 8388607".
			return "Left: " + strLCal + "  Right: " + strRCal + "  " + CalDb.ToString(CultureInfo.InvariantCulture) + " dB SPL at " + MaxAmplitude.ToString();
		}

		public string GetLCal()
		{
			return strLCal;
		}

		public string GetRCal()
		{
			return strRCal;
		}

		public void SetLeftCalibration(string str)
		{
			strLCal=str;
			lblLCal.Text="Left: " + str;
		}

		public void SetRightCalibration(string str)
		{
			strRCal=str;
			lblRCal.Text="Right: " + str;
		}

		/// <summary>
		/// Fills the stim's own buffer from its type, at unit gain: the caller sets the level.
		/// </summary>
		public void CreateStim(ref Stim stim)
		{
			// Writes into the stim's existing buffer; an unrecognised strType leaves the buffer as
			// it was.
			WaveBuffer b=stim.buffer;
			switch(stim.strType)
			{
				case "tone":
					b.Tone(WaveBuffer.MaxAmplitude,stim.nFreq,stim.nPhase,stim.nLength,stim.nRise,stim.nFall,stim.strEar,stim.bLoop);
					break;
				case "pulse":
					b.Pulse(WaveBuffer.MaxAmplitude,stim.nFreq,stim.nPhase,stim.nLength,stim.nRise,stim.nFall,stim.nInterval,stim.strEar,stim.bLoop);
					break;
				case "nbn":
					b.NarrowBandNoise(WaveBuffer.MaxAmplitude,stim.nFreq,stim.nOctave,stim.nLength,stim.nRise,stim.nFall,stim.strEar);
					break;
				case "pnbn":
					b.NarrowBandPulse(WaveBuffer.MaxAmplitude,stim.nFreq,stim.nOctave,stim.nLength,stim.nInterval,stim.nRise,stim.nFall,stim.strEar);
					break;
				case "wave":
					// The path is the stim directory joined to strFile with a backslash.
					b.WaveFile(new FileInfo(stim.strStimDirectory + "\\" + stim.strFile),WaveBuffer.MaxAmplitude,stim.strEar,stim.bLoop,stim.AmpType);
					break;
			}
		}

		private void menuOpenDef_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Definition files (*.def)|*.def|All files (*.*)|*.*";
			if(dlg.ShowDialog()==DialogResult.OK)
				ReadInitFile(dlg.FileName);
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void OptSingleScreen_Click(object sender, System.EventArgs e)
		{
			OptSingleScreen.Checked = !OptSingleScreen.Checked;
		}

		private void btnResultFile_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Result files (*.txt)|*.txt|All files (*.*)|*.*";
			// Turned off so picking an existing result file to append to raises no overwrite
			// prompt.
			dlg.OverwritePrompt = false;
			if(dlg.ShowDialog()==DialogResult.OK)
				txtResultFile.Text=dlg.FileName;
		}

		private void btnFreqShape_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			if(dlg.ShowDialog()==DialogResult.OK)
			{
				txtFreqShape.Text=dlg.FileName;
				// Read into the current def at once; ReadInitFile reads it again on every start.
				ReadFreqShape();
			}
		}

		private void txtCalDb_TextChanged(object sender, System.EventArgs e)
		{
			// Any unparsable text leaves CalDb at 0, which GetV2 treats as no calibration.
			if(!double.TryParse(txtCalDb.Text,NumberStyles.Float,CultureInfo.InvariantCulture,out CalDb))
				CalDb=0;
		}

		/// <summary>
		/// Runs the audiogram test with the definition re-read; the menu hides while it runs
		/// (the test shows it again when it closes) unless the sound card could not be opened.
		/// </summary>
		private void btnAudiogram_Click(object sender, System.EventArgs e)
		{
			if(!ReadInitFile(null))
				return;
			StarAudio audio = new StarAudio(OptSingleScreen.Checked);
			// When the sound card fails, the menu is left showing.
			if(audio.run==null)
				return;
			audio.mainmenu = this;
			audio.outfile = new FileInfo(txtResultFile.Text);
			audio.strInitFile = def.strInitFile;
			Hide();
			audio.Init();
		}

		/// <summary>
		/// Runs the chosen test with the .def read afresh: categorical loudness when the .def
		/// has bCL, else Star; the menu hides until it closes.
		/// </summary>
		private void btnStart_Click(object sender, System.EventArgs e)
		{
			if(!ReadInitFile(null))
				return;
			if(def.bCL)
			{
				StartCategoricalLoudness();
				return;
			}
			// Star gets no def here, only this form through mainmenu.
			Star star = new Star(OptSingleScreen.Checked);
			star.mainmenu = this;
			star.outfile = new FileInfo(txtResultFile.Text);
			Hide();
			star.Init();
		}

		private void menuGraphWav_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Wave files (*.wav)|*.wav|All files (*.*)|*.*";
			if(dlg.ShowDialog()!=DialogResult.OK)
				return;
			WaveBuffer buf = new WaveBuffer();
			// Loaded into both channels at peak amplification; if the file can't be read, no graph
			// window opens.
			if(!buf.WaveFile(new FileInfo(dlg.FileName),WaveBuffer.MaxAmplitude,"both",false,AmplificationTypes.Peak))
				return;
			GraphWav g = new GraphWav();
			g.Show();
			g.Init();
			g.Graph(buf);
		}

		private void menuCalibrate_Click(object sender, System.EventArgs e)
		{
			Chirp c = new Chirp();
			c.mainmenu = this;
			c.Show();
			c.Init();
			// The menu hides only after the calibration window is shown and set up.
			Hide();
		}

		/// <summary>
		/// Runs the categorical loudness test on the def just read. Its Init shows the window
		/// only once the stimuli are made, so the menu hides when the window comes up.
		/// </summary>
		private void StartCategoricalLoudness()
		{
			CategoricalLoudness cl = new CategoricalLoudness();
			cl.mainmenu = this;
			cl.def = def;
			cl.outfile = new FileInfo(txtResultFile.Text);
			// Subscribed before Init so the show that happens inside Init is seen.
			cl.VisibleChanged += new EventHandler(TestWindow_VisibleChanged);
			cl.Init();
		}

		private void TestWindow_VisibleChanged(object sender, System.EventArgs e)
		{
			// Reacts only when the test window becomes visible; hiding it later does not bring the
			// menu back.
			if(((Form)sender).Visible)
				Hide();
		}

		private void menuEditDef_Click(object sender, System.EventArgs e)
		{
			DefEditor ed = new DefEditor();
			ed.mainmenu = this;
			ed.ShowDialog(this);
			// A form shown with ShowDialog is not disposed when closed, so it is disposed here.
			ed.Dispose();
		}
	}
}
