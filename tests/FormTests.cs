namespace ExpDetect2b.Tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;
	using cmmn;
	using Xunit;
	/// <summary>
	/// Drives the forms through their own buttons. Module1 is static, so the tests share one class
	/// and run one at a time.
	/// </summary>
	public class FormTests
	{
		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}
		private static void Click(Form form, string button)
		{
			Field<Button>(form, button).PerformClick();
		}
		/// <summary>
		/// Runs act once on the visible form of the class named that a modal loop has opened (Mono
		/// shows a file dialog in a DialogForm).
		/// </summary>
		private static void WhenOpen(string name, Action<Form> act)
		{
			EventHandler idle = null;
			idle = (s, e) => {
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().Name == name);
				if (form != null) {
					Application.Idle -= idle;
					act(form);
				}
			};
			Application.Idle += idle;
		}
		/// <summary>
		/// Shows a new experiment form, which runs its Load, and then one trial with 提　示.
		/// </summary>
		private static FormPresentSt StartTrial()
		{
			FormPresentSt form = new FormPresentSt();
			form.Show();
			Click(form, "buttonReady");
			return form;
		}
		[Fact]
		public void GoOpensTheExperimentForm()
		{
			using (Form1 main = new Form1()) {
				main.Show();
				FormPresentSt opened = null;
				WhenOpen("FormPresentSt", f => {
					opened = (FormPresentSt)f;
					f.Close();
				});
				Click(main, "buttonGO");
				Assert.NotNull(opened);
			}
		}
		[Fact]
		public unsafe void LoadShufflesTwentyTrialsOfEachShowingAndStartsNearThePriorMean()
		{
			using (FormPresentSt form = new FormPresentSt()) {
				form.Show();
				int[] showings = Enumerable.Range(0, 40).Select(i => Module1.patchShowing[i]).ToArray();
				Assert.Equal(20, showings.Count(v => v == 1));
				Assert.Equal(20, showings.Count(v => v == 2));
				Assert.Equal(10.0, Module1.XValue(Module1.firstStair, Module1.firstStair->xt1));
				Assert.Equal(10.0, Module1.XValue(Module1.secondStair, Module1.secondStair->xt1));
				Assert.Equal(0, Module1.trial);
				Assert.False(Field<Button>(form, "buttonVLngrH").Visible);
			}
		}
		[Fact]
		public unsafe void ReadyShowsOneTrialThenTheAnswerButtons()
		{
			using (FormPresentSt form = StartTrial()) {
				Assert.True(Module1.trialStair == (Module1.patchShowing[0] == 1 ? Module1.firstStair : Module1.secondStair));
				Assert.Equal("x_value(xt1) = " + Module1.XValue(Module1.trialStair, Module1.trialStair->xt1), form.Text);
				Assert.True(Field<Button>(form, "buttonVLngrH").Visible);
				Assert.True(Field<Button>(form, "buttonVShtrH").Visible);
			}
		}
		/// <summary>
		/// A correct answer makes a small threshold a more likely, a wrong one a large a; only the
		/// trial's staircase learns, and the next trial is offered.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public unsafe void AnswerUpdatesOnlyTheTrialsStaircase(bool correct)
		{
			using (FormPresentSt form = StartTrial()) {
				bool first = Module1.patchShowing[0] == 1;
				StairCase* other = first ? Module1.secondStair : Module1.firstStair;
				Click(form, first == correct ? "buttonVLngrH" : "buttonVShtrH");
				Assert.Equal(correct, Field<double>(form, "Mean_a") < 10.5);
				Assert.Equal(1.0 / 900.0, other->post[0][0][0], 12);
				Assert.Equal(9, other->xt1);
				Assert.NotNull(Field<PictureBox>(form, first ? "pictureBox2" : "pictureBox3").Image);
				Assert.Equal(1, Module1.trial);
				Assert.True(Field<Button>(form, "buttonReady").Visible);
				Assert.False(Field<Button>(form, "buttonVLngrH").Visible);
			}
		}
		[Fact]
		public unsafe void LastAnswerWritesBothEstimatesAndTheComments()
		{
			// An empty folder: Mono's file dialog can hang on a Save while it still lists a full one.
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
			string path = Path.Combine(folder, "results.txt");
			using (FormPresentSt form = new FormPresentSt()) {
				form.Show();
				Module1.trial = 39;
				Click(form, "buttonReady");
				Field<SaveFileDialog>(form, "saveFileDialog1").FileName = path;
				WhenOpen("WriteComments", comments => {
					Field<RichTextBox>(comments, "richTextBox1").AppendText("too dark");
					WhenOpen("DialogForm", dialog => ((Button)dialog.AcceptButton).PerformClick());
					Click(comments, "buttonClose");
				});
				int stair = Module1.patchShowing[39] - 1;
				Click(form, stair == 0 ? "buttonVLngrH" : "buttonVShtrH");
				string[] lines = File.ReadAllLines(path);
				Assert.Equal(new[] { "1", "2" }, lines.Take(2).Select(l => l.Split('\t')[0]));
				double[] meanA = lines.Take(2).Select(l => double.Parse(l.Split('\t')[2])).ToArray();
				Assert.NotEqual(10.5, meanA[stair], 6);
				Assert.Equal(10.5, meanA[1 - stair], 6);
				Assert.Equal(new[] { "Comments:", "too dark" }, lines.Skip(2));
				Assert.False(Field<Button>(form, "buttonReady").Visible);
			}
			Directory.Delete(folder, true);
		}
	}
}
