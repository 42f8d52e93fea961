/*
 * Runs one trial of a two-interval detection task. buttonReady shows a noise field with a central
 * patch twice, one second each with blank gaps, and exactly one of the two patches carries the
 * extra XValue level. Both answer buttons write res into the staircase that buttonReady picked, so
 * buttonReady must run first in each trial. Trial index, patch order, staircases and random
 * sources are all read from Module1. The PosX and PosY helpers map staircase indices and values
 * into pictureBox2 to pictureBox4, scaled by the Max fields.
 */
namespace ExpDetect2b
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using cmmn;
	public partial class FormPresentSt : Form
	{
		private Button buttonClose;
		private Button buttonVLngrH;
		private Button buttonVShtrH;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private PictureBox pictureBox3;
		private PictureBox pictureBox4;
		private Button buttonReady;
		private SaveFileDialog saveFileDialog1;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Divisors for the PosY helpers: a value equal to its Max lands 10% of the box height
		/// below the top edge, or 15% for the pictureBox4 helpers.
		/// </summary>
		private double Max_g;
		private double Max_a;
		private double Max_b;
		private double Mean_g;
		private double Mean_a;
		private double Mean_b;
		private unsafe double*** prx;
		private unsafe double*** ppost;
		public int CkForm;
		public FormPresentSt()
		{
			// If InitializeComponent throws, the finally disposes the partly built form before the
			// exception propagates.
			bool initialized = false;
			try
			{
				InitializeComponent();
				initialized = true;
			}
			finally {
				if (!initialized)
					base.Dispose(true);
			}
		}
		private void ReleaseComponents()
		{
			if (components != null) {
				components.Dispose();
				return;
			}
		}
		private void InitializeComponent()
		{
			buttonClose = new Button();
			buttonVLngrH = new Button();
			buttonVShtrH = new Button();
			pictureBox1 = new PictureBox();
			pictureBox2 = new PictureBox();
			pictureBox3 = new PictureBox();
			pictureBox4 = new PictureBox();
			buttonReady = new Button();
			saveFileDialog1 = new SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
			((System.ComponentModel.ISupportInitialize)pictureBox3).BeginInit();
			((System.ComponentModel.ISupportInitialize)pictureBox4).BeginInit();
			SuspendLayout();
			buttonClose.Font = new Font("MS UI Gothic", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			buttonClose.Location = new Point(253, 12);
			buttonClose.Name = "buttonClose";
			buttonClose.Size = new Size(127, 36);
			buttonClose.TabIndex = 0;
			buttonClose.Text = "閉じる";
			buttonClose.UseVisualStyleBackColor = true;
			buttonClose.Click += new EventHandler(buttonClose_Click);
			buttonVLngrH.Font = new Font("MS UI Gothic", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			buttonVLngrH.Location = new Point(208, 119);
			buttonVLngrH.Name = "buttonVLngrH";
			buttonVLngrH.Size = new Size(151, 36);
			buttonVLngrH.TabIndex = 1;
			buttonVLngrH.Text = "１番目にあり";
			buttonVLngrH.UseVisualStyleBackColor = true;
			buttonVLngrH.Click += new EventHandler(buttonVLngrH_Click);
			buttonVShtrH.Font = new Font("MS UI Gothic", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			buttonVShtrH.Location = new Point(208, 185);
			buttonVShtrH.Name = "buttonVShtrH";
			buttonVShtrH.Size = new Size(151, 36);
			buttonVShtrH.TabIndex = 2;
			buttonVShtrH.Text = "２番目にあり";
			buttonVShtrH.UseVisualStyleBackColor = true;
			buttonVShtrH.Click += new EventHandler(buttonVShtrH_Click);
			pictureBox1.Location = new Point(56, 55);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new Size(100, 50);
			pictureBox1.TabIndex = 3;
			pictureBox1.TabStop = false;
			pictureBox2.Location = new Point(53, 150);
			pictureBox2.Name = "pictureBox2";
			pictureBox2.Size = new Size(100, 50);
			pictureBox2.TabIndex = 4;
			pictureBox2.TabStop = false;
			pictureBox3.Location = new Point(56, 228);
			pictureBox3.Name = "pictureBox3";
			pictureBox3.Size = new Size(100, 50);
			pictureBox3.TabIndex = 5;
			pictureBox3.TabStop = false;
			pictureBox4.Location = new Point(200, 258);
			pictureBox4.Name = "pictureBox4";
			pictureBox4.Size = new Size(100, 50);
			pictureBox4.TabIndex = 6;
			pictureBox4.TabStop = false;
			buttonReady.Font = new Font("MS UI Gothic", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			buttonReady.Location = new Point(208, 55);
			buttonReady.Name = "buttonReady";
			buttonReady.Size = new Size(127, 36);
			buttonReady.TabIndex = 7;
			buttonReady.Text = "提　示";
			buttonReady.UseVisualStyleBackColor = true;
			buttonReady.Click += new EventHandler(buttonReady_Click);
			AutoScaleDimensions = new SizeF(6F, 12F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(392, 353);
			Controls.Add(buttonReady);
			Controls.Add(pictureBox4);
			Controls.Add(pictureBox3);
			Controls.Add(pictureBox2);
			Controls.Add(pictureBox1);
			Controls.Add(buttonVShtrH);
			Controls.Add(buttonVLngrH);
			Controls.Add(buttonClose);
			Name = "FormPresentSt";
			Text = "FormPresentSt";
			Load += new EventHandler(FormPresentSt_Load);
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureBox3).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureBox4).EndInit();
			ResumeLayout(false);
		}
		private void buttonClose_Click(object sender, EventArgs e)
		{
			// Ends the whole application, not just this dialog, so the launcher form is closed as
			// well.
			Application.Exit();
		}
		private unsafe int imate(int i)
		{
			// Scales a draw from orderRandom by i+1 and truncates toward zero. If Uniform returns
			// values in [0,1), the result lies in 0..i; for example, i=3 and a draw of 0.6 give 2.
			int result = (int)((i + 1) * Module1.Uniform(Module1.orderRandom));
			return result;
		}
		private unsafe void SerSwap(int a, int b, int* StSer)
		{
			// Swaps two entries in place through the pointer; there is no bounds check, so a and b
			// must both index inside the buffer.
			int num = StSer[a];
			StSer[a] = StSer[b];
			StSer[b] = num;
		}
		/// <summary>
		/// Maps index i onto 0..Width, dividing by the count of the staircase's grid minus one, so
		/// the last index lands on the right edge. For example, Width 100 and count 11 put i=5 at 50.
		/// </summary>
		private unsafe int PosXg1(int i)
		{
			int result = (int)((double)pictureBox2.Width * i / (Module1.firstStair->ng - 1));
			return result;
		}
		/// <summary>
		/// Zero maps to the bottom edge and Max_g to 10% of the height below the top. For example,
		/// Height 50, Max_g 2 and v=1 give 50 - 22.5 = 27.5, which truncates to 27.
		/// </summary>
		private int PosYg1(double v)
		{
			int result = (int)((double)pictureBox2.Height - 0.9 * (double)pictureBox2.Height * v / this.Max_g);
			return result;
		}
		/// <summary>
		/// Same mapping as PosXg1 but uses the na count; na and nb must exceed one, or the divisor
		/// becomes zero.
		/// </summary>
		private unsafe int PosXa1(int i)
		{
			int result = (int)((double)pictureBox2.Width * i / (Module1.firstStair->na - 1));
			return result;
		}
		private int PosYa1(double v)
		{
			int result = (int)((double)pictureBox2.Height - 0.9 * (double)pictureBox2.Height * v / this.Max_a);
			return result;
		}
		private unsafe int PosXb1(int i)
		{
			int result = (int)((double)pictureBox2.Width * i / (Module1.firstStair->nb - 1));
			return result;
		}
		private int PosYb1(double v)
		{
			int result = (int)((double)pictureBox2.Height - 0.9 * (double)pictureBox2.Height * v / this.Max_b);
			return result;
		}
		/// <summary>
		/// The second-staircase helpers draw into pictureBox3, while the first-staircase ones use
		/// pictureBox2.
		/// </summary>
		private unsafe int PosXg2(int i)
		{
			int result = (int)((double)pictureBox3.Width * i / (Module1.secondStair->ng - 1));
			return result;
		}
		private int PosYg2(double v)
		{
			int result = (int)((double)pictureBox3.Height - 0.9 * (double)pictureBox3.Height * v / this.Max_g);
			return result;
		}
		private unsafe int PosXa2(int i)
		{
			int result = (int)((double)pictureBox3.Width * i / (Module1.secondStair->na - 1));
			return result;
		}
		private int PosYa2(double v)
		{
			int result = (int)((double)pictureBox3.Height - 0.9 * (double)pictureBox3.Height * v / this.Max_a);
			return result;
		}
		private unsafe int PosXb2(int i)
		{
			int result = (int)((double)pictureBox3.Width * i / (Module1.secondStair->nb - 1));
			return result;
		}
		private int PosYb2(double v)
		{
			int result = (int)((double)pictureBox3.Height - 0.9 * (double)pictureBox3.Height * v / this.Max_b);
			return result;
		}
		private unsafe int PosXg4(int i)
		{
			int result = (int)((double)pictureBox4.Width * i / (Module1.secondStair->ng - 1));
			return result;
		}
		private int PosYg4(double v)
		{
			// Zero maps to 90% of the height and Max_g to 15%, leaving margins at both ends. For
			// example, Height 50 and v=Max_g give 45 - 37.5 = 7.5, which truncates to 7.
			int result = (int)((double)pictureBox4.Height * 0.9 - 0.75 * (double)pictureBox4.Height * v / this.Max_g);
			return result;
		}
		private unsafe int PosXa4(int i)
		{
			int result = (int)((double)pictureBox4.Width * i / (Module1.secondStair->na - 1));
			return result;
		}
		private int PosYa4(double v)
		{
			int result = (int)((double)pictureBox4.Height * 0.9 - 0.75 * (double)pictureBox4.Height * v / this.Max_a);
			return result;
		}
		private unsafe int PosXb4(int i)
		{
			int result = (int)((double)pictureBox4.Width * i / (Module1.secondStair->nb - 1));
			return result;
		}
		private int PosYb4(double v)
		{
			int result = (int)((double)pictureBox4.Height * 0.9 - 0.75 * (double)pictureBox4.Height * v / this.Max_b);
			return result;
		}
		public void MyWait(int i)
		{
			// Busy-waits for i milliseconds while DoEvents keeps pumping messages, so paints and
			// any clicks are handled during the wait.
			int tickCount = (int)Module1.GetTickCount();
			int now;
			do {
				now = (int)Module1.GetTickCount();
				Application.DoEvents();
			}
			while (now < tickCount + i);
		}
		private unsafe void buttonReady_Click(object sender, EventArgs e)
		{
			Brush brush = null;
			// Everything below reads and writes through trialStair, so it must be set first.
			if (Module1.patchShowing[Module1.trial] == 1) {
				Module1.trialStair = Module1.firstStair;
			}
			else {
				Module1.trialStair = Module1.secondStair;
			}
			// Hides the plot boxes and the Ready button so that only pictureBox1 is visible during
			// presentation.
			buttonReady.Hide();
			pictureBox2.Hide();
			pictureBox3.Hide();
			pictureBox1.BringToFront();
			pictureBox1.Image?.Dispose();
			pictureBox1.Image = new Bitmap(pictureBox1.Width, pictureBox1.Width);
			Graphics graphics = Graphics.FromImage(pictureBox1.Image);
			brush = new SolidBrush(Color.White);
			graphics.FillRectangle(brush, 0, 0, pictureBox1.Width, pictureBox1.Height);
			// Update forces the white frame to paint now rather than when the message loop next
			// runs.
			Update();
			Bitmap fieldBitmap = new Bitmap(500, 500);
			Graphics fieldGraphics = Graphics.FromImage(fieldBitmap);
			Bitmap patchBitmap = new Bitmap(100, 100);
			Graphics patchGraphics = Graphics.FromImage(patchBitmap);
			// The tick count is taken before the noise field is generated, so the 1000 ms spin
			// below includes the generation time.
			int tickCount = (int)Module1.GetTickCount();
			double centerX = pictureBox1.Width / 2.0;
			double centerY = pictureBox1.Height / 2.0;
			pictureBox1.Image = pictureBox1.Image;
			for (int i = 0;
				i < 500;
				i++) {
				for (int j = 0;
					j < 500;
					j++) {
					// Only the blue channel is set, to bas plus scaled noise. Color.FromArgb
					// throws if this falls outside 0..255, so bas and the noise must keep it in
					// that range.
					int level = (int)(Module1.trialStair->bas + Module1.Noise(Module1.noiseRandom) * 50.0);
					fieldBitmap.SetPixel(i, j, Color.FromArgb(0, 0, level));
				}
			}
			// Unlike MyWait, this spin pumps no messages, so the window cannot repaint or react
			// until it ends.
			while (Module1.GetTickCount() < (uint)(tickCount + 1000)) {
			}
			int firstPatchLevel;
			// Exactly one of the two patches gets the XValue term: this one when
			// patchShowing[trial] is 1, the second otherwise.
			if (Module1.patchShowing[Module1.trial] == 1) {
				firstPatchLevel = (int)(Module1.trialStair->bas + Module1.XValue(Module1.trialStair, Module1.trialStair->xt1));
			}
			else {
				firstPatchLevel = (int)Module1.trialStair->bas;
			}
			for (int k = 0;
				k < 100;
				k++) {
				for (int l = 0;
					l < 100;
					l++) {
					// The patch uses the same noise as the field, so it differs from the
					// background only in its mean level.
					int level = (int)(firstPatchLevel + Module1.Noise(Module1.noiseRandom) * 50.0);
					patchBitmap.SetPixel(k, l, Color.FromArgb(0, 0, level));
				}
			}
			pictureBox1.Image = pictureBox1.Image;
			// The field is drawn first and the patch over its centre, at offsets of half the field
			// size and half the patch size from the box centre.
			graphics.DrawImageUnscaled(fieldBitmap, (int)(centerX - 250.0), (int)(centerY - 250.0));
			graphics.DrawImageUnscaled(patchBitmap, (int)(centerX - 50.0), (int)(centerY - 50.0));
			Update();
			// Timeline: first interval 1000 ms, blank 1000 ms, second interval 1000 ms, blank,
			// then 500 ms before the answer buttons appear.
			MyWait(1000);
			pictureBox1.Image = pictureBox1.Image;
			graphics.FillRectangle(brush, 0, 0, pictureBox1.Width, pictureBox1.Height);
			Update();
			MyWait(1000);
			int secondPatchLevel;
			// Takes the opposite choice from the first patch, so the XValue term appears in
			// exactly one interval.
			if (Module1.patchShowing[Module1.trial] == 1) {
				secondPatchLevel = (int)Module1.trialStair->bas;
			}
			else {
				secondPatchLevel = (int)(Module1.trialStair->bas + Module1.XValue(Module1.trialStair, Module1.trialStair->xt1));
			}
			for (int m = 0;
				m < 100;
				m++) {
				for (int n = 0;
					n < 100;
					n++) {
					int level = (int)(secondPatchLevel + Module1.Noise(Module1.noiseRandom) * 50.0);
					// The reused patch bitmap is fully overwritten, because every one of its 100
					// by 100 pixels is set again.
					patchBitmap.SetPixel(m, n, Color.FromArgb(0, 0, level));
				}
			}
			pictureBox1.Image = pictureBox1.Image;
			graphics.DrawImageUnscaled(fieldBitmap, (int)(centerX - 250.0), (int)(centerY - 250.0));
			graphics.DrawImageUnscaled(patchBitmap, (int)(centerX - 50.0), (int)(centerY - 50.0));
			// The window title shows the XValue used for this trial's xt1.
			Text = "x_value(xt1) = " + Module1.XValue(Module1.trialStair, Module1.trialStair->xt1).ToString();
			Update();
			MyWait(1000);
			pictureBox1.Image = pictureBox1.Image;
			graphics.FillRectangle(brush, 0, 0, pictureBox1.Width, pictureBox1.Height);
			Update();
			// Only drawing resources are freed here; pictureBox1.Image stays assigned and still
			// shows the last white frame.
			graphics.Dispose();
			brush.Dispose();
			fieldGraphics.Dispose();
			patchGraphics.Dispose();
			fieldBitmap.Dispose();
			patchBitmap.Dispose();
			MyWait(500);
			buttonVLngrH.BringToFront();
			buttonVLngrH.Show();
			buttonVShtrH.BringToFront();
			buttonVShtrH.Show();
		}
		private unsafe void buttonVLngrH_Click(object sender, EventArgs e)
		{
			// Stores 1 in res when this choice matches patchShowing[trial], otherwise 0, before
			// CheckResponse runs.
			if (Module1.patchShowing[Module1.trial] == 1) {
				Module1.trialStair->res = 1;
			}
			else {
				Module1.trialStair->res = 0;
			}
			CheckResponse();
		}
		private unsafe void buttonVShtrH_Click(object sender, EventArgs e)
		{
			// Counterpart of the first-interval answer: res is 1 only when patchShowing[trial] is
			// 2. A value other than 1 or 2 makes both answers store 0.
			if (Module1.patchShowing[Module1.trial] == 2) {
				Module1.trialStair->res = 1;
			}
			else {
				Module1.trialStair->res = 0;
			}
			CheckResponse();
		}
		protected override void Dispose(bool disposing)
		{
			// The finally makes base.Dispose(true) run even if releasing components throws, and
			// the return keeps base.Dispose(false) from also running.
			if (disposing) {
				try {
					ReleaseComponents();
					return;
				} finally {
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}
