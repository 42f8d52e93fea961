namespace ExpDetect2b
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using cmmn;
	public partial class FormPresentSt
	{
		private const int nTrials = 40;
		/// <summary>
		/// Sets up a session: the field fills the window behind the buttons, both staircases start
		/// from a uniform prior, and patchShowing holds the showings of all trials in random
		/// order.
		/// </summary>
		private unsafe void FormPresentSt_Load(object sender, EventArgs e)
		{
			ClientSize = new Size(600, 600);
			pictureBox1.Dock = DockStyle.Fill;
			pictureBox1.SendToBack();
			buttonVLngrH.Hide();
			buttonVShtrH.Hide();
			Module1.firstStair = NewStair();
			Module1.secondStair = NewStair();
			prx = NewTable(Module1.firstStair->ng, Module1.firstStair->na, Module1.firstStair->nb);
			Module1.patchShowing = (int*)Marshal.AllocHGlobal(nTrials * sizeof(int));
			for (int i = 0; i < nTrials; i++) {
				Module1.patchShowing[i] = i < nTrials / 2 ? 1 : 2;
			}
			Module1.noiseRandom = new Random();
			Module1.orderRandom = new Random(Module1.noiseRandom.Next());
			for (int i = nTrials - 1; i >= 1; i--) {
				SerSwap(i, imate(i), Module1.patchShowing);
			}
			Module1.trial = 0;
		}
		/// <summary>
		/// x_i = i + 1 blue levels (i = 0..19), g = 0.1..0.9, a = 1..20, b = 1..5, base level 100,
		/// uniform prior; the first x is the one nearest the prior mean of a.
		/// </summary>
		private unsafe StairCase* NewStair()
		{
			StairCase* p = (StairCase*)Marshal.AllocHGlobal(sizeof(StairCase));
			p->nx = 20;
			p->dx = 1.0;
			p->ng = 9;
			p->na = 20;
			p->nb = 5;
			p->bas = 100.0;
			p->res = 0;
			p->gv = (double*)Marshal.AllocHGlobal(p->ng * sizeof(double));
			p->av = (double*)Marshal.AllocHGlobal(p->na * sizeof(double));
			p->bv = (double*)Marshal.AllocHGlobal(p->nb * sizeof(double));
			for (int i = 0; i < p->ng; i++) {
				p->gv[i] = 0.1 * (i + 1);
			}
			for (int j = 0; j < p->na; j++) {
				p->av[j] = j + 1;
			}
			for (int k = 0; k < p->nb; k++) {
				p->bv[k] = k + 1;
			}
			p->post = NewTable(p->ng, p->na, p->nb);
			for (int i = 0; i < p->ng; i++) {
				for (int j = 0; j < p->na; j++) {
					for (int k = 0; k < p->nb; k++) {
						p->post[i][j][k] = 1.0 / (p->ng * p->na * p->nb);
					}
				}
			}
			double[] mg, ma, mb;
			Estimate(p, out mg, out ma, out mb);
			p->xt1 = NearestX(p, Mean_a);
			return p;
		}
		private unsafe double*** NewTable(int ng, int na, int nb)
		{
			double*** t = (double***)Marshal.AllocHGlobal(ng * sizeof(double**));
			for (int i = 0; i < ng; i++) {
				t[i] = (double**)Marshal.AllocHGlobal(na * sizeof(double*));
				for (int j = 0; j < na; j++) {
					t[i][j] = (double*)Marshal.AllocHGlobal(nb * sizeof(double));
				}
			}
			return t;
		}
		/// <summary>
		/// Marginals of g, a and b of the posterior of p; sets Mean_* to the posterior means and
		/// Max_* to the largest value of each marginal.
		/// </summary>
		private unsafe void Estimate(StairCase* p, out double[] mg, out double[] ma, out double[] mb)
		{
			mg = new double[p->ng];
			ma = new double[p->na];
			mb = new double[p->nb];
			Mean_g = Mean_a = Mean_b = 0.0;
			for (int i = 0; i < p->ng; i++) {
				for (int j = 0; j < p->na; j++) {
					for (int k = 0; k < p->nb; k++) {
						double v = p->post[i][j][k];
						mg[i] += v;
						ma[j] += v;
						mb[k] += v;
						Mean_g += v * p->gv[i];
						Mean_a += v * p->av[j];
						Mean_b += v * p->bv[k];
					}
				}
			}
			Max_g = mg.Max();
			Max_a = ma.Max();
			Max_b = mb.Max();
		}
		private unsafe int NearestX(StairCase* p, double v)
		{
			int n = 0;
			for (int i = 1; i < p->nx; i++) {
				if (Math.Abs(Module1.XValue(p, i) - v) < Math.Abs(Module1.XValue(p, n) - v)) {
					n = i;
				}
			}
			return n;
		}
		/// <summary>
		/// Bayesian update of the trial's staircase with the answer stored in res, its plot, its
		/// next x, then the next trial or, after the last, the comments and the results file.
		/// </summary>
		private unsafe void CheckResponse()
		{
			StairCase* p = Module1.trialStair;
			ppost = p->post;
			double x = Module1.XValue(p, p->xt1);
			double sum = 0.0;
			for (int i = 0; i < p->ng; i++) {
				for (int j = 0; j < p->na; j++) {
					for (int k = 0; k < p->nb; k++) {
						prx[i][j][k] = p->gv[i] + (1.0 - p->gv[i]) * (1.0 - Math.Exp(-Math.Pow(x / p->av[j], p->bv[k])));
						ppost[i][j][k] *= p->res == 1 ? prx[i][j][k] : 1.0 - prx[i][j][k];
						sum += ppost[i][j][k];
					}
				}
			}
			for (int i = 0; i < p->ng; i++) {
				for (int j = 0; j < p->na; j++) {
					for (int k = 0; k < p->nb; k++) {
						ppost[i][j][k] /= sum;
					}
				}
			}
			double[] mg, ma, mb;
			Estimate(p, out mg, out ma, out mb);
			bool first = p == Module1.firstStair;
			PictureBox box = first ? pictureBox2 : pictureBox3;
			box.Image?.Dispose();
			box.Image = new Bitmap(box.Width, box.Height);
			using (Graphics graphics = Graphics.FromImage(box.Image)) {
				graphics.Clear(Color.White);
				Plot(graphics, Pens.Red, mg, first ? (Func<int, int>)PosXg1 : PosXg2, first ? (Func<double, int>)PosYg1 : PosYg2);
				Plot(graphics, Pens.Green, ma, first ? (Func<int, int>)PosXa1 : PosXa2, first ? (Func<double, int>)PosYa1 : PosYa2);
				Plot(graphics, Pens.Blue, mb, first ? (Func<int, int>)PosXb1 : PosXb2, first ? (Func<double, int>)PosYb1 : PosYb2);
			}
			pictureBox2.Show();
			pictureBox3.Show();
			p->xt1 = NearestX(p, Mean_a);
			Module1.trial++;
			buttonVLngrH.Hide();
			buttonVShtrH.Hide();
			pictureBox1.SendToBack();
			if (Module1.trial < nTrials) {
				buttonReady.Show();
			}
			else {
				SaveResults();
			}
		}
		/// <summary>
		/// Draws one marginal as a line through its grid points.
		/// </summary>
		private void Plot(Graphics graphics, Pen pen, double[] m, Func<int, int> posX, Func<double, int> posY)
		{
			for (int i = 1; i < m.Length; i++) {
				graphics.DrawLine(pen, posX(i - 1), posY(m[i - 1]), posX(i), posY(m[i]));
			}
		}
		/// <summary>
		/// Takes the subject's comments, then writes one line per staircase (1 or 2, Mean_g, Mean_a,
		/// Mean_b) and the comment lines to the file chosen in the save dialog.
		/// </summary>
		private unsafe void SaveResults()
		{
			WriteComments comments = new WriteComments();
			comments.Prepare();
			comments.ShowDialog();
			if (saveFileDialog1.ShowDialog() != DialogResult.OK) {
				return;
			}
			using (StreamWriter writer = new StreamWriter(saveFileDialog1.FileName)) {
				double[] mg, ma, mb;
				Estimate(Module1.firstStair, out mg, out ma, out mb);
				writer.WriteLine("1\t" + Mean_g + "\t" + Mean_a + "\t" + Mean_b);
				Estimate(Module1.secondStair, out mg, out ma, out mb);
				writer.WriteLine("2\t" + Mean_g + "\t" + Mean_a + "\t" + Mean_b);
				for (int i = 0; i < comments.n_lines; i++) {
					writer.WriteLine(comments.amsg[i]);
				}
			}
		}
	}
}
