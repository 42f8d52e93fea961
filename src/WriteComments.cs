/*
 * A free-text comment window. Prepare appends a "Comments:" header and focuses the text box. Close
 * copies the whole text into msg, the line array into amsg and its length into n_lines, then
 * closes the form, so callers read these public fields after it closes.
 */
namespace ExpDetect2b
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	public class WriteComments : Form
	{
		private RichTextBox richTextBox1;
		private Button buttonClose;
		private System.ComponentModel.Container components;
		public string msg;
		public string[] amsg;
		public int n_lines;
		public WriteComments()
		{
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
			richTextBox1 = new RichTextBox();
			buttonClose = new Button();
			SuspendLayout();
			richTextBox1.Location = new Point(27, 25);
			richTextBox1.Name = "richTextBox1";
			richTextBox1.Size = new Size(232, 181);
			richTextBox1.TabIndex = 0;
			richTextBox1.Text = "";
			buttonClose.Location = new Point(105, 223);
			buttonClose.Name = "buttonClose";
			buttonClose.Size = new Size(75, 23);
			buttonClose.TabIndex = 1;
			buttonClose.Text = "Close";
			buttonClose.UseVisualStyleBackColor = true;
			buttonClose.Click += new EventHandler(buttonClose_Click);
			AutoScaleDimensions = new SizeF(6F, 12F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(284, 262);
			Controls.Add(buttonClose);
			Controls.Add(richTextBox1);
			Name = "WriteComments";
			Text = "WriteComments";
			ResumeLayout(false);
		}
		public void Prepare()
		{
			richTextBox1.AppendText("Comments:\n");
			richTextBox1.Focus();
		}
		private void buttonClose_Click(object sender, EventArgs e)
		{
			msg = richTextBox1.Text;
			n_lines = richTextBox1.Lines.Length;
			// The new array is replaced at once by the Lines array, so amsg and n_lines always
			// describe the same lines.
			amsg = new string[n_lines];
			amsg = richTextBox1.Lines;
			Close();
		}
		protected override void Dispose(bool disposing)
		{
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
