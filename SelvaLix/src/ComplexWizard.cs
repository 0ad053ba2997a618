/*
 * Builds a complex stim through a dialog whose controls are made in code. Box and Combo place each
 * labelled input in a grid cell through Place. Add Member parses the member boxes into a new Stim
 * and appends it both to complex.listStims and to the ListBox, so an index means the same member
 * in both. OK checks that there is at least one member, reads the complex-level boxes, records the
 * chosen list in bPrimary and closes with DialogResult.OK. The caller reads complex and bPrimary
 * after ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SelvaLix
{
	/// <summary>
	/// The Complex Stim Wizard of the definition editor: a complex stim's length, response and
	/// list, and its members, each a generated stim played from its start to its stop time.
	/// </summary>
	public class ComplexWizard : System.Windows.Forms.Form
	{
		/// <summary>
		/// Filled in while the dialog is open; the caller adds it to the primary or secondary list.
		/// </summary>
		public ComplexStim complex;
		/// <summary>
		/// Set only by OK: true when "Primary" (index 0) is chosen.
		/// </summary>
		public bool bPrimary;

		private ComboBox cmbList;
		private TextBox txtTotalLength;
		private TextBox txtResponse;
		private TextBox txtCategory;
		private TextBox txtEar;
		private ComboBox cmbType;
		private TextBox txtFreq;
		private TextBox txtPhase;
		private TextBox txtOctave;
		private TextBox txtInterval;
		private TextBox txtLength;
		private TextBox txtRise;
		private TextBox txtFall;
		private TextBox txtLevel;
		private TextBox txtMemberEar;
		private TextBox txtStart;
		private TextBox txtStop;
		private CheckBox chkAdapt;
		private ListBox listMembers;
		private Button btnAddMember;
		private Button btnRemoveMember;
		private Button btnOK;
		private Button btnCancel;

		public ComplexWizard()
		{
			complex = new ComplexStim();
			complex.strType = "complex";
			Text = "Complex Stim Wizard";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(552, 400);

			cmbList = Combo("Add to:", 0, 0, new string[] {"Primary","Secondary"});
			txtTotalLength = Box("Total Length (ms):", 0, 1, "1000");
			txtResponse = Box("Response:", 1, 0, "1");
			txtCategory = Box("Category:", 1, 1, "");
			txtEar = Box("Ear:", 2, 0, "both");

			cmbType = Combo("Member Type:", 0, 3, new string[] {"tone","pulse","nbn","pnbn"});
			txtFreq = Box("Frequency (Hz):", 1, 3, "1000");
			txtPhase = Box("Phase:", 2, 3, "0");
			txtOctave = Box("Octave:", 0, 4, "0");
			txtInterval = Box("Interval (ms):", 1, 4, "0");
			txtLength = Box("Length (ms):", 2, 4, "1000");
			txtRise = Box("Rise (ms):", 0, 5, "10");
			txtFall = Box("Fall (ms):", 1, 5, "10");
			txtLevel = Box("Level (dB):", 2, 5, "40");
			txtMemberEar = Box("Ear:", 0, 6, "both");
			txtStart = Box("Start (ms):", 1, 6, "0");
			txtStop = Box("Stop (ms):", 2, 6, "1000");
			chkAdapt = new CheckBox();
			chkAdapt.Text = "Adapt";
			// 7*28+8 = 204, the y of grid row 7 in Place's layout, the row below the member boxes.
			chkAdapt.Bounds = new Rectangle(8, 7*28+8, 80, 24);
			Controls.Add(chkAdapt);

			btnAddMember = MakeButton("Add Member", 96, 7*28+8, new EventHandler(btnAddMember_Click));
			btnRemoveMember = MakeButton("Remove Member", 216, 7*28+8, new EventHandler(btnRemoveMember_Click));
			listMembers = new ListBox();
			listMembers.Bounds = new Rectangle(8, 8*28+8, 536, 130);
			Controls.Add(listMembers);
			btnOK = MakeButton("OK", 336, 370, new EventHandler(btnOK_Click));
			btnCancel = MakeButton("Cancel", 440, 370, null);
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		/// <summary>
		/// A label and its input in one of three columns.
		/// </summary>
		private Control Place(string label, int col, int row, Control c)
		{
			Label l = new Label();
			l.Text = label;
			// Columns are 180 px apart and rows 28 px apart. Column 1, row 3 puts the label at x
			// 188, y 94 and the input at x 292, y 92.
			l.Bounds = new Rectangle(8+col*180, row*28+10, 100, 20);
			c.Bounds = new Rectangle(112+col*180, row*28+8, 68, 20);
			Controls.Add(l);
			Controls.Add(c);
			return c;
		}

		private TextBox Box(string label, int col, int row, string text)
		{
			TextBox t = new TextBox();
			t.Text = text;
			return (TextBox)Place(label, col, row, t);
		}

		private ComboBox Combo(string label, int col, int row, string[] items)
		{
			ComboBox c = new ComboBox();
			c.DropDownStyle = ComboBoxStyle.DropDownList;
			c.Items.AddRange(items);
			// Starting at index 0 means Text is a listed item from the start.
			c.SelectedIndex = 0;
			return (ComboBox)Place(label, col, row, c);
		}

		private Button MakeButton(string text, int x, int y, EventHandler click)
		{
			Button b = new Button();
			b.Text = text;
			b.Bounds = new Rectangle(x, y, 104, 23);
			if(click!=null)
				b.Click += click;
			Controls.Add(b);
			return b;
		}

		private static int Num(TextBox t)
		{
			// Uses the invariant culture and trims blanks; text that is not a whole number throws
			// a FormatException, which the click handlers catch and show.
			return int.Parse(t.Text.Trim(), CultureInfo.InvariantCulture);
		}

		private void btnAddMember_Click(object sender, EventArgs e)
		{
			Stim m = new Stim();
			try
			{
				m.strType = cmbType.Text;
				m.nFreq = Num(txtFreq);
				// The phase box sets both the current and the initial phase to the same value.
				m.nPhase = m.nInitialPhase = Num(txtPhase);
				m.nOctave = Num(txtOctave);
				m.nInterval = Num(txtInterval);
				m.nLength = Num(txtLength);
				m.nRise = Num(txtRise);
				m.nFall = Num(txtFall);
				m.nOrigin = Num(txtLevel);
				m.nStart = Num(txtStart);
				m.nStop = Num(txtStop);
			}
			catch(FormatException ex)
			{
				Form1.ErrorMsg(ex.Message);
				return;
			}
			// The ear is stored lower-case, as typed otherwise, and is not checked against left,
			// right or both.
			m.strEar = txtMemberEar.Text.Trim().ToLower();
			m.bAdapt = chkAdapt.Checked;
			m.bIsComplexMember = true;
			complex.listStims.Add(m);
			// nNumberOfStims is kept equal to the member count after every add or remove.
			complex.nNumberOfStims = complex.listStims.Count;
			listMembers.Items.Add(String.Format("{0} {1} Hz  {2}-{3} ms  {4} dB  {5}{6}", m.strType, m.nFreq, m.nStart, m.nStop, m.nOrigin, m.strEar, m.bAdapt ? "  adapt" : ""));
		}

		private void btnRemoveMember_Click(object sender, EventArgs e)
		{
			// The ListBox row and the listStims entry share an index because both are added and
			// removed together.
			int i = listMembers.SelectedIndex;
			if(i<0)
				return;
			complex.listStims.RemoveAt(i);
			complex.nNumberOfStims = complex.listStims.Count;
			listMembers.Items.RemoveAt(i);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// btnOK has no DialogResult of its own, so returning here keeps the dialog open for
			// correction.
			if(complex.listStims.Count==0)
			{
				Form1.ErrorMsg("Add at least one member.");
				return;
			}
			try
			{
				complex.nTotalLength = Num(txtTotalLength);
			}
			catch(FormatException ex)
			{
				Form1.ErrorMsg(ex.Message);
				return;
			}
			complex.strDesiredResponse = txtResponse.Text.Trim();
			complex.strInfo = txtCategory.Text.Trim();
			complex.strEar = txtEar.Text.Trim().ToLower();
			bPrimary = cmbList.SelectedIndex==0;
			// Setting DialogResult closes the modal dialog, and ShowDialog returns OK.
			DialogResult = DialogResult.OK;
		}
	}
}
