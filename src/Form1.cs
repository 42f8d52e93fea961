/*
 * A small launcher window with a GO button that runs one experiment session in FormPresentSt as a
 * modal dialog, and a Close button that closes this window. The constructor builds the controls,
 * and Dispose releases the component container before the base form.
 */
namespace ExpDetect2b
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	public partial class Form1 : Form
    {
        private Button buttonGO;
        private Button buttonClose;
        private System.ComponentModel.Container components;
        public Form1()
        {
            // If InitializeComponent throws, the finally block disposes the partly built form
            // before the exception propagates, so no half-created window handle is left behind.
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
            buttonGO = new Button();
            buttonClose = new Button();
            SuspendLayout();
            buttonGO.Location = new Point(49, 108);
            buttonGO.Name = "buttonGO";
            buttonGO.Size = new Size(75, 23);
            buttonGO.TabIndex = 0;
            buttonGO.Text = "GO";
            buttonGO.UseVisualStyleBackColor = true;
            buttonGO.Click += new EventHandler(buttonGO_Click);
            buttonClose.Location = new Point(171, 108);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(75, 23);
            buttonClose.TabIndex = 1;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += new EventHandler(buttonClose_Click);
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 263);
            Controls.Add(buttonClose);
            Controls.Add(buttonGO);
            Name = "Form1";
            Text = "Y. Weltalio,2012.1";
            ResumeLayout(false);
        }
        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// GO runs one session in the experiment form, modally. Under Mono, Application.Exit in
        /// that form disposes this one but leaves its message loop running, so it is ended here.
        /// </summary>
        private void buttonGO_Click(object sender, EventArgs e)
        {
            using (FormPresentSt form = new FormPresentSt()) {
                form.ShowDialog();
            }
            if (IsDisposed) {
                Environment.Exit(0);
            }
        }
        protected override void Dispose(bool disposing)
        {
            // The finally makes base.Dispose(true) run even if releasing components throws, and
            // the return keeps the base.Dispose(false) below from also running on that path.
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
