/*
 * A small fixed tool window, kept on top and centered on screen, whose client area is filled
 * entirely by one progress bar set to 65 and exposed as a public field.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Forms
{
    internal class SplashForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;
        public ProgressBar progressBar;

        public SplashForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        internal void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SplashForm));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBar.Location = new System.Drawing.Point(0, 0);
            this.progressBar.Name = Allavan.RuntimeGuard.DecodeString("cAByAG8AZwByAGUAcwBzAEIAYQByADEA");
            this.progressBar.Size = new System.Drawing.Size(123, 10);
            this.progressBar.TabIndex = 0;
            this.progressBar.Value = 65;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(123, 10);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(Allavan.RuntimeGuard.DecodeString(""))));
            this.Name = Allavan.RuntimeGuard.DecodeString("TABvAGEAZABpAG4AZwBGAG8AcgBtAA==");
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Allavan.RuntimeGuard.DecodeString("");
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
